/*
 * Builds ASCII SCPI command lines from the CommandDictionary templates and turns a text reply into
 * the four bytes of a float for the variable. Each request is written from offset 0 of the send
 * buffer and its length returned; command replies are not checked, while read replies pass through
 * SCPIProtocolUtilites.
 */
using System;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol.GPIB
{
    [Serializable]
    public class SCPIProtocol : AProtocol
    {
        public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            string cmd = string.Empty;
            // With a parameter, its ASCII text fills {0}; without one, {0} becomes empty and every
            // space is removed, so ":MEASure:CURRent:DC? {0}\r\n" becomes
            // ":MEASure:CURRent:DC?\r\n".
            if (arg.Param != null)
            {
                var range = System.Text.Encoding.ASCII.GetString(arg.Param);
                cmd = CommandDictionary.Get(arg.Variable.FunctionCodeRead);
                cmd = string.Format(cmd, range);
            }
            else
            {
                cmd = CommandDictionary.Get(arg.Variable.FunctionCodeRead);
                cmd = string.Format(cmd, "").Replace(" ", "");
            }

            var bytes = System.Text.Encoding.ASCII.GetBytes(cmd);
            System.Buffer.BlockCopy(bytes, 0, sndBuf, 0, bytes.Length);
            return bytes.Length;
        }

        public override int MakePacketCommand(SlaveDevice device, ASlaveCommand variable, byte[] param, byte[] sndBuf)
        {
            var cmdDefFormat = CommandDictionary.Get(variable.FunctionCodeCommand);
            // param must not be null here, because Encoding.GetString throws on a null array; no
            // spaces are stripped on this path.
            var parameter = System.Text.Encoding.ASCII.GetString(param);
            var bytes = System.Text.Encoding.ASCII.GetBytes(string.Format(cmdDefFormat, parameter));

            System.Buffer.BlockCopy(bytes, 0, sndBuf, 0, bytes.Length);

            return bytes.Length;
        }

        public override TransactionResult ParsePacketCommand(ASlaveCommand variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            return TransactionResult.Done;
        }

        public override TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            if (readedBytes == 0)
                return TransactionResult.NoAnswer;

            var valueString = SCPIProtocolUtilites.GetValue(locRcvBuf, readedBytes);
            var buff = SCPIProtocolUtilites.GetFloat(valueString);

            // A reply that is not a number (GetFloat gives null) or that the variable refuses is
            // reported as BadAnswer.
            if (buff == null || !variable.LoadDataFromBuffer(buff, 0, buff.Length))
                return TransactionResult.BadAnswer;

            return TransactionResult.Done;
        }
    }
}
