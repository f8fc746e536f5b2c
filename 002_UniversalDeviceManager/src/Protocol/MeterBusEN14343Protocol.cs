/*
 * Frames M-Bus requests for a meter and reads its variable-data replies into a group. Commands
 * either send a broadcast reset short frame or select one meter by serial number through secondary
 * addressing. Group reads send a short frame built from the group's function code, strip the
 * long-frame start bytes from the reply and hand the records to MeterBusUtilits.LoadVariableData.
 */
using System;
using System.IO;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
    [Serializable]
    public class MeterBusEN14343Protocol : AProtocol
    {
        public MeterBusEN14343Protocol()
          : base()
        {
            // Enables reads of several variables per exchange, which MakePacketMultiRead and
            // ParsePacketMulti serve.
            this.IsProtocolMultiReadVariable = true;
        }

        public override int MakePacketCommand(SlaveDevice device, ASlaveCommand variable, byte[] param, byte[] sndBuf)
        {
            if (variable.FunctionCodeCommand == (uint)MeterBusEN14343Function.CHANNEL_CLEAR_CMD)
            {
                return MeterBusUtilits.BufferCopy(MeterBusUtilits.PacketCmdClearSelected(), sndBuf);
            }
            else if (variable.FunctionCodeCommand == (uint)MeterBusEN14343Function.CHANNEL_SELECTED)
            {
                // The serial number must parse as a UInt32, otherwise UInt32.Parse throws before
                // anything is sent.
                return MeterBusUtilits.BufferCopy(MeterBusUtilits.PacketCmdSelectedDevice(UInt32.Parse(device.SerialNumber)), sndBuf);
            }

            return base.MakePacketCommand(device, variable, param, sndBuf);
        }

        public override TransactionResult ParsePacketCommand(ASlaveCommand variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            // The reset counts as done whatever comes back, including nothing at all.
            if (variable.FunctionCodeCommand == (uint)MeterBusEN14343Function.CHANNEL_CLEAR_CMD)
                return TransactionResult.Done;
            else if (readedBytes == 0x01 && locRcvBuf[0] == 0xE5 && variable.FunctionCodeCommand == (uint)MeterBusEN14343Function.CHANNEL_SELECTED)
                return TransactionResult.Done;
            // Success requires exactly one 0xE5 acknowledgement byte; anything else, an empty
            // reply to a select included, is a protocol exception rather than NoAnswer.
            return TransactionResult.ProtocolException;
        }

        public override int MakePacketMultiRead(SlaveDevice device, GroupOfVariables variable, byte[] sndBuf)
        {
            return MeterBusUtilits.BufferCopy(MeterBusUtilits.PacketMakeCmdGroup(variable.FunctionCodeRead), sndBuf);
        }

        public override TransactionResult ParsePacketMulti(GroupOfVariables group, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            if (readedBytes == 0)
                return TransactionResult.NoAnswer;
            if (readedBytes < 5)
                return TransactionResult.ProtocolException;
            byte[] d = new byte[readedBytes];
            // Skips the four start bytes (0x68, L, L, 0x68), so d[0] is the C field and d[1] the
            // address.
            Buffer.BlockCopy(locRcvBuf, 0x04, d, 0, d.Length - 4);

            // The low nibble of the C field must be 8, as in 0x08 or 0x18.
            if ((d[0] & 0x0F) != 0x08)
                return TransactionResult.ProtocolError;

            // Reading starts at d[2], the CI field; only CI 0x72 or 0x76 replies are decoded, and
            // other CI values end as Done with nothing loaded.
            using (MemoryStream ms = new MemoryStream(d, 2, d.Length - 2))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    byte b2 = reader.ReadByte();
                    if (b2 == 0x72 || b2 == 0x76)
                        MeterBusUtilits.LoadVariableData(reader, group);
                }
            }
            return TransactionResult.Done;
        }
    }
}
