/*
 * Builds ASCII command lines for a metering device, each ending in a carriage return, and turns
 * its text or binary replies into variable values. Each Make* override picks a command string from
 * the function code of the variable or group. It copies that string to the start of sndBuf and
 * returns its length, or defers to AProtocol for codes it does not handle. The matching Parse*
 * override decodes the reply for the same code, passing text replies to BelnoVexUtilites for error
 * checks and for time, date and version decoding. Group reads clear every member's IsLoaded flag
 * before sending, then fill members from a reply body driven by a bitmask.
 */
using System;
using System.Text;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Devices;
using System.Linq;
using UniversalDeviceManager.Groups;

namespace UniversalDeviceManager.Protocol
{
    /// <summary>
    /// Класс протокола связи со счетчиком Гидра
    /// </summary>
    [Serializable]
    public class BelnoVexProtocol : AProtocol
    {
        public BelnoVexProtocol()
          : base()
        {
            // Turns on the base flag for reading several variables in one exchange; the /MON group
            // codes are handled by MakePacketMultiRead and ParsePacketMulti below.
            this.IsProtocolMultiReadVariable = true;
        }

        public override int MakePacketCommand(SlaveDevice device, ASlaveCommand variable, byte[] param, byte[] sndBuf)
        {
            // Parsed before the function code is examined, so a serial number that is not a whole
            // number from 0 to 255 makes byte.Parse throw for every command, not only CALL.
            byte deviceAdres = byte.Parse(device.SerialNumber);
            byte[] buff = null;
            // CALL addresses param[0] when one is given, else the device's own number: serial "17"
            // with no param sends CALL 17 and a carriage return. START, STOP and VDN send 0 when
            // no param byte is given.
            if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.CALL_CMD)
                buff = Encoding.ASCII.GetBytes(string.Format("CALL {0}\r", param == null || param.Length == 0 ? deviceAdres : param[0]));
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.START_CMD)
                buff = Encoding.ASCII.GetBytes(string.Format("START {0}\r", param != null && param.Length != 0 ? param[0] : 0));
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.STOP_CMD)
                buff = Encoding.ASCII.GetBytes(string.Format("STOP {0}\r", param != null && param.Length != 0 ? param[0] : 0));
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.END_CMD)
                buff = Encoding.ASCII.GetBytes("END\r");
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.VDN_CMD)
                buff = Encoding.ASCII.GetBytes(string.Format("VDN {0}\r", param != null && param.Length != 0 ? param[0] : 0));
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.NEXT_CHANNEL_CMD)
                buff = Encoding.ASCII.GetBytes(">\r");
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.BACK_CHANNEL_CMD)
                buff = Encoding.ASCII.GetBytes("<\r");
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.ARCHIVE_SET_CMD)
            {
                // Without parameters there is nothing to send, so 0 bytes are reported and the
                // base class is not consulted.
                if (param == null || param.Length == 0)
                    return 0;

                // Needs at least four parameter bytes, read in the machine's byte order; on a
                // little-endian host {10,0,0,0} gives /ARC/DLD SET 10 followed by a carriage
                // return.
                int count = BitConverter.ToInt32(param, 0);
                buff = Encoding.ASCII.GetBytes($"/ARC/DLD SET {count}\r");
            }
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeCommand == FunctionCodeBelnoVex.ARCHIVE_NEW_CMD)
                buff = Encoding.ASCII.GetBytes("/ARC/DLD NEW\r");

            // Every code handled above yields a command here; the copy starts at index 0 of
            // sndBuf, and Buffer.BlockCopy throws if the command does not fit.
            if (buff != null)
            {
                Buffer.BlockCopy(buff, 0, sndBuf, 0, buff.Length);
                return buff.Length;
            }
            // Function codes not handled above go to the base protocol.
            return base.MakePacketCommand(device, variable, param, sndBuf);
        }

        public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            // Read requests take no parameters; each handled code maps to a fixed command line.
            byte[] buff = null;
            if ((FunctionCodeBelnoVex)arg.Variable.FunctionCodeRead == FunctionCodeBelnoVex.VER_READ)
                buff = Encoding.ASCII.GetBytes("VER\r");
            else if ((FunctionCodeBelnoVex)arg.Variable.FunctionCodeRead == FunctionCodeBelnoVex.TIME_READ)
                buff = Encoding.ASCII.GetBytes("TIME\r");
            else if ((FunctionCodeBelnoVex)arg.Variable.FunctionCodeRead == FunctionCodeBelnoVex.DATE_READ)
                buff = Encoding.ASCII.GetBytes("DATE\r");
            else if ((FunctionCodeBelnoVex)arg.Variable.FunctionCodeRead == FunctionCodeBelnoVex.ARCHIVE_H)
                buff = Encoding.ASCII.GetBytes("/ARC/DLD H\r");

            if (buff != null)
            {
                Buffer.BlockCopy(buff, 0, sndBuf, 0, buff.Length);
                return buff.Length;
            }
            return base.MakePacketRead(in arg, sndBuf);
        }

        public override TransactionResult ParsePacketCommand(ASlaveCommand variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            // An empty reply is reported as no answer before any decoding; any other reply is
            // judged only by BelnoVexUtilites.CheckForErrors on its ASCII text.
            if (readedBytes == 0)
                return TransactionResult.NoAnswer;
            string str = Encoding.ASCII.GetString(locRcvBuf, 0, readedBytes);
            return BelnoVexUtilites.CheckForErrors(str);
        }

        public override TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            if (readedBytes == 0)
                return TransactionResult.NoAnswer;
            string str = Encoding.ASCII.GetString(locRcvBuf, 0, readedBytes);
            // buff stays null for codes not handled here and whenever a utility decoder returns
            // null; either case falls through to the base parser.
            byte[] buff = null;
            if ((FunctionCodeBelnoVex)variable.FunctionCodeRead == FunctionCodeBelnoVex.TIME_READ)
                buff = BelnoVexUtilites.GetTimeBytes(str);
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeRead == FunctionCodeBelnoVex.DATE_READ)
                buff = BelnoVexUtilites.GetDateBytes(str);
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeRead == FunctionCodeBelnoVex.VER_READ)
            {
                buff = BelnoVexUtilites.GetVersionBytes(str);
                // A variable configured with byte order BE_87654321 gets the version bytes
                // reversed before they are loaded.
                if (buff != null && variable.InitOptions.ByteOrder == ByteConvert.ByteOrderType.BE_87654321)
                    buff = buff.Reverse().ToArray();
            }
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeRead == FunctionCodeBelnoVex.ARCHIVE_H)
            {
                // Archive replies are loaded as raw bytes, exactly as many as were received.
                buff = new byte[readedBytes];
                Buffer.BlockCopy(locRcvBuf, 0, buff, 0, buff.Length);
            }
            if (buff != null)
            {
                // A variable that rejects the bytes turns the exchange into a protocol error.
                if (!variable.LoadDataFromBuffer(buff, 0, buff.Length))
                    return TransactionResult.ProtocolError;
                return TransactionResult.Done;
            }
            return base.ParsePacket(variable, ref trNumber, sndBuf, sendedBytes, locRcvBuf, readedBytes);
        }

        public override int MakePacketMultiRead(SlaveDevice device, GroupOfVariables variable, byte[] sndBuf)
        {
            // Every member is marked unloaded first, even when the code falls through to the base
            // class.
            foreach (ASlaveVariable item in variable)
                item.IsLoaded = false;
            byte[] buff = null;
            if ((FunctionCodeBelnoVex)variable.FunctionCodeRead == FunctionCodeBelnoVex.MON_C)
                buff = Encoding.ASCII.GetBytes("/MON C\r");
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeRead == FunctionCodeBelnoVex.MON_G)
                buff = Encoding.ASCII.GetBytes("/MON G\r");
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeRead == FunctionCodeBelnoVex.MON_TC)
                buff = Encoding.ASCII.GetBytes("/MON TC\r");
            else if ((FunctionCodeBelnoVex)variable.FunctionCodeRead == FunctionCodeBelnoVex.MON_TG)
                buff = Encoding.ASCII.GetBytes("/MON TG\r");

            if (buff != null)
            {
                Buffer.BlockCopy(buff, 0, sndBuf, 0, buff.Length);
                return buff.Length;
            }
            return base.MakePacketMultiRead(device, variable, sndBuf);
        }

        public override TransactionResult ParsePacketMulti(UniversalDeviceManager.Groups.GroupOfVariables group, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            if (readedBytes == 0)
                return TransactionResult.NoAnswer;
            // Replies shorter than six bytes cannot contain index 5, which the header test below
            // reads.
            if (readedBytes < 6)
                return TransactionResult.ProtocolException;
            if (((FunctionCodeBelnoVex)group.FunctionCodeRead == FunctionCodeBelnoVex.MON_C) ||
                ((FunctionCodeBelnoVex)group.FunctionCodeRead == FunctionCodeBelnoVex.MON_G) ||
                ((FunctionCodeBelnoVex)group.FunctionCodeRead == FunctionCodeBelnoVex.MON_TC) ||
                ((FunctionCodeBelnoVex)group.FunctionCodeRead == FunctionCodeBelnoVex.MON_TG))
            {
                // A sixth byte of 0x0D or 0x0C marks a header reply, which must then be at least
                // 12 bytes long.
                if (locRcvBuf[5] == 0x0D || locRcvBuf[5] == 0x0C)//заголовок
                {
                    if (readedBytes < 12)
                        return TransactionResult.ProtocolException;
                    byte[] mask = new byte[6];
                    Buffer.BlockCopy(locRcvBuf, 6, mask, 0, mask.Length);
                }
                // Each set bit i of the mask stands for the group variable keyed by 1 << i; a zero
                // mask loads nothing yet still reports Done.
                uint variableMask = BelnoVexUtilites.GetMask(locRcvBuf);
                if (variableMask != 0)
                {
                    uint checkMask = 0;
                    int offset = 0;
                    // Only the received bytes are passed to GetBody, so any data left in the
                    // receive buffer beyond readedBytes is ignored.
                    byte[] body = BelnoVexUtilites.GetBody(locRcvBuf.Take(readedBytes).ToArray());
                    // Variables are taken in ascending bit order and packed back to back: with
                    // bits 0 and 2 set and sizes 4 and 2, bit 0 reads body[0..3] and bit 2 reads
                    // body[4..5].
                    for (int i = 0; i < 32; i++)
                    {
                        checkMask = (uint)1 << i;
                        if ((variableMask & checkMask) != 0)
                        {
                            ASlaveVariable lVar = group.GetVariable(checkMask);
                            // A variable that is missing, or whose data would run past the end of
                            // the body, is skipped without moving offset, so the next set bit
                            // reads from the same place.
                            if (lVar != null && (offset + lVar.DataSize) <= body.Length)
                            {
                                byte[] buff = new byte[lVar.DataSize];
                                Buffer.BlockCopy(body, offset, buff, 0, buff.Length);
                                offset += lVar.DataSize;
                                // One rejected member aborts the whole reply; members loaded
                                // before it keep their new values.
                                if (!lVar.LoadDataFromBuffer(buff, 0, buff.Length))
                                {
                                    return TransactionResult.ProtocolException;
                                }
                                else
                                {
                                    if (lVar is SlaveVarArray)
                                    {
                                        SlaveVarArray arrVar = lVar as SlaveVarArray;
                                        // Element 1 holds a decimal exponent as text;
                                        // Convert.ToByte throws if it is not a number from 0 to
                                        // 255.
                                        byte coef = Convert.ToByte(arrVar[1].GetValueToString());
                                        //Ограничения по индексу записи
                                        //Для Гидры, где индекс записи в архиве не равен 0
                                        //коэффициент не учитывается в значениии
                                        if (coef > 0 && coef < 9)
                                        {
                                            // For exponents 1 to 8, element 0 is divided by
                                            // 10^coef, so 3 gives a divisor of 1000; any other
                                            // value leaves element 0's scaling settings as they
                                            // were.
                                            arrVar[0].MathСoefficient = Math.Pow(10, coef);
                                            arrVar[0].MathActionWithVariable = VariableMathAction.MathDiv;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return TransactionResult.Done;
            }
            return base.ParsePacketMulti(group, ref trNumber, sndBuf, sendedBytes, locRcvBuf, readedBytes);
        }
    }
}
