using System;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
#if SERVER
    using Server.Core.DataBase;
#endif

    [Serializable]
    public class MercuryOnePhaseProtocol : AProtocol
    {
        public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            uint serialNumber = uint.Parse(arg.Device.SerialNumber);
            List<byte> build = new List<byte>();
            build.AddRange(BitConverter.GetBytes(serialNumber).Reverse());
            build.Add((byte)arg.Variable.Mask.Value);
            if (arg.Param != null)
            {
                build.AddRange(arg.Param);
            }
            build.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(build.ToArray())));
            Buffer.BlockCopy(build.ToArray(), 0, sndBuf, 0, build.Count);
            return build.Count;
        }

        public override TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            if (readedBytes == 0)
            {
                return TransactionResult.NoAnswer;
            }
            byte[] curAnswer = new byte[readedBytes];
            Buffer.BlockCopy(locRcvBuf, 0, curAnswer, 0, curAnswer.Length);
            if (!CRCHash.CheckCrc16Package(curAnswer))
            {
                return TransactionResult.DataError;
            }
            curAnswer = ProtocolMercuryOnePhaseUtilits.GetBody(curAnswer, variable.DataSize);
            if (curAnswer == null)
            {
                return TransactionResult.ProtocolError;
            }
            if (!variable.LoadDataFromBuffer(curAnswer, 0, curAnswer.Length))
            {
                return TransactionResult.ProtocolError;
            }
            return TransactionResult.Done;
        }
    }
}
