/*
 * Frames requests to devices addressed by serial number and takes the data out of their replies. A
 * request is a 0x02 start byte, a length byte, the serial number as four host-order bytes, four
 * zero bytes, the read code, the mask as its shortest big-endian bytes, optional parameters and an
 * ISO/IEC 3309 CRC. A reply has a 12-byte header and a 2-byte trailer. ParsePacket loads the bytes
 * after the header into the variable, starting 2 bytes further on when byte 11 of the request is
 * 0x0B. The reply's total length sits in its byte 1, which GetLastDataBlockSize reads.
 */
namespace UniversalDeviceManager.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniversalDeviceManager.Variables;

    public static class ProtocolMercuryZip
    {
        const int LENGTH_HEDER = 12;
        const int LENGTH_ENDER = 2;
        const int LENGTH_SERVICE_DATA = LENGTH_HEDER + LENGTH_ENDER;

        const int DATE_TIME_SIZE = 7;

        public static byte[] GetBody(byte[] pacet, int offset, ASlaveVariable variable)
        {
            if (variable is SlaveVarArray)
            {
                // An array must fill the reply exactly: DataSize 4 with no offset needs 12 + 4 + 2
                // = 18 bytes. Other variables need at least that many and ignore the rest.
                if (pacet.Length != LENGTH_SERVICE_DATA + offset + variable.DataSize)
                    return null;
            }
            else
            {
                if (pacet.Length - LENGTH_SERVICE_DATA - offset < variable.DataSize)
                    return null;
            }

            var body = new byte[variable.DataSize];
            Buffer.BlockCopy(pacet, LENGTH_HEDER + offset, body, 0, body.Length);

            return body;
        }

        /// <summary>
        /// Returns the mask's significant bytes, most significant first, with leading zero bytes
        /// dropped: 0x0B01 gives 0B 01, 0x0B gives 0B, and 0 gives a single 00.
        /// </summary>
        public static byte[] GetMask(uint mask)
        {
            var numArray = BitConverter.GetBytes(mask);
            if (BitConverter.IsLittleEndian)
            {
                for (int index = numArray.Length - 1; index >= 0; --index)
                {
                    if (numArray[index] != (byte) 0)
                        return numArray.Take(index + 1).Reverse().ToArray();
                }
            }
            else
            {
                for (int index = 0; index < numArray.Length; ++index)
                {
                    if (numArray[index] != (byte) 0)
                        return numArray.Skip(index).ToArray();
                }
            }

            return new byte[1] {(byte) 0};
        }

        /// <summary>
        /// Byte 11 of a request is the first mask byte, after the start byte, the length byte, the
        /// 8 address bytes and the code.
        /// </summary>
        public static byte GetCodeMask(byte[] pacet)
        {
            return pacet[11];
        }
    }

    [global::System.Serializable]
    public class ZipProtocol : AProtocol
    {
        public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            // The serial number must parse as a uint, or uint.Parse throws.
            uint num = uint.Parse(arg.Device.SerialNumber);
            List<byte> body = new List<byte>();
            body.Add((byte) 0x02);
            body.AddRange(BitConverter.GetBytes(num));
            body.AddRange(BitConverter.GetBytes(0));
            body.Add((byte) arg.Variable.FunctionCodeRead);
            body.AddRange(ProtocolMercuryZip.GetMask(arg.Variable.Mask.GetValueOrDefault()));
            if (arg.Param != null)
                body.AddRange(arg.Param);
            // The length counts the whole frame: the bytes so far, the length byte itself and the
            // 2 CRC bytes. With a one-byte mask and no parameters that is 11 + 3 = 14.
            body.Insert(1, (byte) (body.Count + 3));

            body.AddRange(BitConverter.GetBytes(CRCHash.GetCRC_ISO_IEC_3309(body.ToArray())));

            Buffer.BlockCopy(
                body.ToArray(),
                0,
                sndBuf,
                0,
                body.Count);


            return body.Count;
        }

        public override TransactionResult ParsePacket(
            ASlaveVariable variable,
            ref int trNumber,
            byte[] sndBuf,
        
            int sendedBytes,
            byte[] locRcvBuf,
        
            int readedBytes)
        {
            // Working on a copy cut to readedBytes lets GetBody's length checks see only the
            // received bytes; an empty reply fails them and ends as ProtocolError.
            var pacet = new byte[readedBytes];
            Buffer.BlockCopy(
                locRcvBuf,
                0,
                pacet,
                0,
                pacet.Length);

            int offset = 0;
            if (ProtocolMercuryZip.GetCodeMask(sndBuf) == 0x0B)
            {
                offset = 2;
            }

            pacet = ProtocolMercuryZip.GetBody(pacet, offset, variable);

            if (pacet == null)
                return TransactionResult.ProtocolError;
            
            if(!variable.LoadDataFromBuffer(pacet, 0, pacet.Length))
                return TransactionResult.ProtocolError;
            
            return TransactionResult.Done;
        }

        /// <summary>
        /// Two bytes: the start byte and the length byte that GetLastDataBlockSize reads.
        /// </summary>
        public override int GetPositionPackageSize()
        {
            return 2;
        }

        public override int GetLastDataBlockSize(byte[] sndbuf, byte[] rcvbuf, int firstReadedDataSize)
        {
            // The remaining bytes are the total length from byte 1 minus those already read; for
            // example, 20 with 2 read leaves 18.
            return rcvbuf[1] - firstReadedDataSize;
        }
    }
}
