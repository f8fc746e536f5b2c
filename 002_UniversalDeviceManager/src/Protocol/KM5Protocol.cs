/*
 * Builds binary request frames and reads device replies for this protocol. A request is the serial
 * number run through BCDConverter.UInt32ToBCD32 and BitConverter, then the function code, then a
 * parameter field zero-padded to 9 bytes, then a CRCHash.GetCRC_KM5 checksum of all of that.
 * ParsePacket spots errors by comparing byte 4 of the request and the reply, then cuts out the
 * body according to the function code, using KM5ProtocolUtilites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
    [Serializable]
    public class KM5Protocol : AProtocol
    {
        public KM5Protocol()
        {
            IsProtocolMultiReadVariable = false;
        }

        public override int MakePacketCommand(SlaveDevice device, ASlaveCommand variable, byte[] param, byte[] sndBuf)
        {

            // The parameter field is 9 bytes. A shorter param is padded with zeros, while a longer
            // one is appended whole with no padding, so the frame grows. Example: a 2-byte param
            // is followed by 7 zero bytes.
            var parameterCountLen = 9;
            var bytes = new List<byte>();
            var add = BitConverter.GetBytes(BCDConverter.UInt32ToBCD32(uint.Parse(device.SerialNumber)));
            bytes.AddRange(add);
            bytes.Add((byte)variable.FunctionCodeCommand);

            if (param != null)
            {
                bytes.AddRange(param);
                parameterCountLen -= param.Length;
            }
            if (parameterCountLen > 0)
                bytes.AddRange(new byte[parameterCountLen]);

            // The CRC covers the address, the function code and the parameter field, so it is
            // computed after padding and appended last.
            var crc = CRCHash.GetCRC_KM5(bytes.ToArray());

            bytes.AddRange(crc);

            System.Buffer.BlockCopy(bytes.ToArray(), 0, sndBuf, 0, bytes.Count);

            return bytes.Count;
        }

        public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            var parameterCountLen = 9;
            var adrSlave = uint.Parse(arg.Device.SerialNumber);


            var bytes = new List<byte>();
            var add = BitConverter.GetBytes(BCDConverter.UInt32ToBCD32(adrSlave));

            bytes.AddRange(add);
            bytes.Add((byte)arg.Variable.FunctionCodeRead);
            // For function 44 the mask byte goes right after the function code and uses up one of
            // the 9 parameter bytes, so with no param 8 zero bytes follow.
            if (arg.Variable.FunctionCodeRead == 44)
            {
                bytes.Add((byte)arg.Variable.Mask.Value);
                parameterCountLen--;
            }

            if (arg.Param != null)
            {
                bytes.AddRange(arg.Param);
                parameterCountLen -= arg.Param.Length;
            }
            if (parameterCountLen > 0)
                bytes.AddRange(new byte[parameterCountLen]);

            var crc = CRCHash.GetCRC_KM5(bytes.ToArray());

            bytes.AddRange(crc);

            System.Buffer.BlockCopy(bytes.ToArray(), 0, sndBuf, 0, bytes.Count);

            return bytes.Count;
        }


        public override TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            if (readedBytes == 0) return TransactionResult.NoAnswer;

            //err status
            if (sndBuf[4] != locRcvBuf[4])
            {
                // When byte 4 of the reply differs from the request's, that byte is taken as an
                // error code. Code 241 (TemporaryEmploymentOfResources) is reported as NoAnswer,
                // and every other code as GetErrorStatus maps it.
                var result = KM5ProtocolUtilites.GetErrorStatus(locRcvBuf[4]);
                if (result == TransactionResult.TemporaryEmploymentOfResources)
                    return TransactionResult.NoAnswer;
                return result;
            }

            var rcvBuf = new byte[readedBytes];
            Buffer.BlockCopy(locRcvBuf, 0, rcvBuf, 0, rcvBuf.Length);
            var isLoadedVariable = false;
            // Function 4: sixteen bytes from offset 5 are mapped through the codeChars table and
            // re-encoded as UTF-8 before loading. The reply must hold at least 21 bytes, or
            // BlockCopy throws.
            if (rcvBuf[4] == 4)
            {
                var role = new byte[16];
                Buffer.BlockCopy(rcvBuf, 5, role, 0, role.Length);
                role = KM5ProtocolUtilites.GetEncodingUTF8ToBytes(role);
                isLoadedVariable = variable.LoadDataFromBuffer(role, 0, role.Length);
            }
            else if (rcvBuf[4] == 7)
            {
                // Function 7 loads DataSize bytes after the 5-byte header. A reply too short for
                // that gives a null body, leaves isLoadedVariable false and ends as ProtocolError.
                var body = KM5ProtocolUtilites.GetBody(rcvBuf, variable.DataSize);

                if (body != null)
                    isLoadedVariable = variable.LoadDataFromBuffer(body, 0, body.Length);
            }
            else if (rcvBuf[4] == 8)
            {
                return TransactionResult.ProtocolException;
            }
            else if (rcvBuf[4] == 9)
            {
                // Function 9 always takes 5 body bytes, whatever the variable's DataSize.
                var body = KM5ProtocolUtilites.GetBody(rcvBuf, 5);
                if (body != null)
                    isLoadedVariable = variable.LoadDataFromBuffer(body, 0, body.Length);
            }
            else if (rcvBuf[4] == 44)
            {
                // Function 44 with mask 0 reads an 8-byte device date and hands the variable the
                // 7-byte form from GetDateTimeConvertBytes.
                if (variable.Mask == 0)
                {
                    var body = KM5ProtocolUtilites.GetDateTime(rcvBuf);
                    if (body != null)
                        isLoadedVariable = variable.LoadDataFromBuffer(body, 0, body.Length);
                }
                else
                {
                    isLoadedVariable = KM5ProtocolUtilites.LoadVariable(rcvBuf, variable);
                }

            }
            else if (rcvBuf[4] == 51)
            {
                // Function 51 is accepted only when the body is 23 bytes, that is when DataSize is
                // 21. Its two 8-byte dates become 7-byte ones, so 3 + 7 + 2 + 7 + 2 = 21 bytes
                // reach the variable; any other size leaves the load false.
                var body = KM5ProtocolUtilites.GetBody(rcvBuf, variable.DataSize + 2);
                if (body != null && body.Length == 23)
                {
                    var list = new List<byte>();
                    list.AddRange(body.Skip(0).Take(3));
                    list.AddRange(KM5ProtocolUtilites.GetDateTimeConvertBytes(body.Skip(3).Take(8).ToArray()));
                    list.AddRange(body.Skip(11).Take(2));
                    list.AddRange(KM5ProtocolUtilites.GetDateTimeConvertBytes(body.Skip(13).Take(8).ToArray()));
                    list.AddRange(body.Skip(21).Take(2));

                    isLoadedVariable = variable.LoadDataFromBuffer(list.ToArray(), 0, list.Count);
                }

            }
            else
            {
                isLoadedVariable = KM5ProtocolUtilites.LoadVariable(rcvBuf, variable);
            }

            return ParseVariableResult(isLoadedVariable);
        }
        public TransactionResult ParseVariableResult(bool res)
        {
            if (!res)
                return TransactionResult.ProtocolError;

            return TransactionResult.Done;
        }
    }
}
