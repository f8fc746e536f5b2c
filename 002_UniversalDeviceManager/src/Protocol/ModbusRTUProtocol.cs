/*
 * Builds and parses Modbus RTU frames for single variables and for groups of them. Each builder
 * first resolves the device's network address and returns -1 when there is none. It then assembles
 * the address, the function code, a start address and a quantity or data, with 16-bit fields high
 * byte first, appends a CRC-16, copies the frame into sndBuf and returns its length. GetReadParts
 * splits a group into runs of consecutive addresses, and MakePacketMultiRead frames each run as a
 * request of its own. The parsers check the reply's length and CRC, map exception replies through
 * GetErrorCode and hand the payload to the variables through LoadDataFromBuffer. Writes put each
 * value's bytes in the variable's own byte order through ToVariableOrder.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UniversalDeviceManager.Extensions.Variable;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Protocol
{
    [Serializable]
    public class ModbusRTUProtocol : AProtocol
    {
        /// <summary>
        /// Bytes before the payload in a read reply: address, function code and byte count. It is
        /// also the offset the parsers copy the payload from.
        /// </summary>
        internal static int LENGTH_HEDER = 3;
        /// <summary>
        /// The two CRC bytes that close every frame.
        /// </summary>
        internal static int LENGTH_ENDER = 2;
        /// <summary>
        /// Smallest frame the parsers accept, 5 bytes; a read reply carrying N data bytes is N + 5
        /// long.
        /// </summary>
        internal static int LENGTH_SERVICE_DATA = ModbusRTUProtocol.LENGTH_HEDER + ModbusRTUProtocol.LENGTH_ENDER;

        #region ctor
        public ModbusRTUProtocol()
        {
            // Both multi-variable flags are set, matching the group overrides MakePacketMultiRead
            // and MakePacetMultiWrite below.
            IsProtocolMultiReadVariable = true;
            IsProtocolMultiWriteVariable = true;
        }
        #endregion

        #region MakePacketRead
        /// <summary>
        /// Frames a read of one variable: address, function code, start address from Mask and the
        /// variable's cell count, then the CRC. For example, address 1, code 3, Mask 0x0010 and 2
        /// cells give 01 03 00 10 00 02 followed by the CRC.
        /// </summary>
        public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            byte? network = arg.Device.GetAutoNetworkOrNull();

            if (network == null)
                return -1;

            // Throws NotSupportedException for codes outside 0–6, 15 and 16 before anything is
            // written to sndBuf.
            ModbusRTUProtocol.CheckFunctionCode((byte)arg.Variable.FunctionCodeRead);

            var body = new List<byte>();
            
            body.Add(network.Value);
            body.Add(Convert.ToByte(arg.Variable.FunctionCodeRead));
            body.Add((byte)(arg.Variable.Mask >> 8));
            body.Add((byte)(arg.Variable.Mask & 0xFF));

            var quantity = arg.Variable.GetQuantityOfCells();

            body.Add((byte)(quantity >> 8));
            body.Add((byte)(quantity & 0xFF));

            // The CRC covers every byte before it and is appended in host byte order by
            // BitConverter, which puts the low byte first on little-endian machines, the order
            // Modbus sends it in.
            body.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(body.ToArray())));
            
            // sndBuf must hold the whole frame; Buffer.BlockCopy throws when it is shorter.
            Buffer.BlockCopy(body.ToArray(), 0, sndBuf, 0, body.Count);


            return body.Count();
        }
        #endregion MakePacketRead

        #region MakePacketMultiRead
        /// <summary>
        /// Reads the whole group in one request starting at the group's Mask (or its first member);
        /// the quantity is the sum of the cells of every member, so members are expected to be
        /// contiguous and in order.
        /// </summary>
        public override int MakePacketMultiRead(
            SlaveDevice device,
            GroupOfVariables group,
 byte[] sndBuf)
        {
            byte? network = device.GetAutoNetworkOrNull();

            if (network == null)
                return -1;

            // A group without a read code (the maps' auto-update groups, AddConditional's) is read
            // from its first member with that member's code.
            uint functionCode = group.FunctionCodeRead != 0 ? group.FunctionCodeRead : group[0].FunctionCodeRead;
            // The start address follows the same choice: the group's own Mask when the group has a
            // read code, otherwise the first member's Mask, or 0 when that is null.
            uint start = group.FunctionCodeRead != 0 ? group.Mask : group[0].Mask.GetValueOrDefault();
            ModbusRTUProtocol.CheckFunctionCode((byte)functionCode);

            var body = new List<byte>();
            body.Add(network.Value);
            body.Add(Convert.ToByte(functionCode));
            body.Add((byte)(start >> 8));
            body.Add((byte)(start & 0xFF));

            // Quantity is the total cell count of all members; for example, members of 2 and 1
            // cells read 3 registers from the start address.
            var quantity = (uint)group.Sum(r => r.GetQuantityOfCells());
            body.Add((byte)(quantity >> 8));
            body.Add((byte)(quantity & 0xFF));
            body.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(body.ToArray())));

            Buffer.BlockCopy(
                body.ToArray(),
                0,
                sndBuf,
                0,
                body.Count());

            return body.Count();
        }
        #endregion MakePacketMultiRead

        /// <summary>
        /// The maps lay groups out by address, with gaps: each run of members whose addresses
        /// follow one another is read by a request of its own. A group without gaps stays whole.
        /// </summary>
        public override IList<GroupOfVariables> GetReadParts(GroupOfVariables group)
        {
            var runs = new List<List<ASlaveVariable>>();
            for (int i = 0; i < group.Count; i++)
            {
                // A new run begins at the first member and wherever a member's Mask is not the
                // previous member's Mask plus that member's cell count. For example, Masks 10 (2
                // cells), 12 (1 cell) and 20 give the runs [10, 12] and [20].
                if (i == 0 || group[i].Mask != group[i - 1].Mask + group[i - 1].GetQuantityOfCells())
                    runs.Add(new List<ASlaveVariable>());
                runs.Last().Add(group[i]);
            }
            // An empty group yields no runs and a contiguous group yields one; both cases go to
            // the base implementation.
            if (runs.Count < 2)
                return base.GetReadParts(group);

            return runs.Select(run =>
            {
                // Each part is built from its run's first Mask and the group's name and read code.
                // When that code is 0, MakePacketMultiRead falls back to the part's first member.
                var part = new GroupOfVariables(run[0].Mask.GetValueOrDefault(), group.Name) { FunctionCodeRead = group.FunctionCodeRead };
                part.NewVariableList(run);
                return part;
            }).ToList();
        }


        #region MakePacketWrite
        /// <summary>
        /// Frames a write of one variable from writeBuff, which holds the value's bytes in host
        /// order. Returns -1 without writing when the device has no network address or writeBuff is
        /// longer than 8 bytes.
        /// </summary>
        public override int MakePacketWrite(
            SlaveDevice device,
            ASlaveVariable variable,
            byte[] sndBuf,
            byte[] writeBuff)
        {
            byte? network = device.GetAutoNetworkOrNull();

            if (network == null)
                return -1;

            if (writeBuff.Length > 8)
                return -1;

            var functionCode = Convert.ToByte(variable.FunctionCodeWrite);

            var body = new List<byte>();
            body.Add(network.Value);
            body.Add(functionCode);
            body.Add((byte)(variable.Mask >> 8));
            body.Add((byte)(variable.Mask & 0xFF));

            // Codes 16 and 15 carry a quantity and a byte count before the data. For other codes,
            // such as the single writes 5 and 6, the data follows the start address directly: for
            // example, address 1, code 6, Mask 0x0001 and two data bytes give 01 06 00 01 hi lo
            // followed by the CRC.
            if (functionCode == 0x10 || functionCode == 0x0F)
            {
                var quantity = variable.GetQuantityOfCells();
                body.Add((byte)(quantity >> 8));
                body.Add((byte)(quantity & 0xFF));
                body.Add((byte)writeBuff.Length); // byte count
            }

            body.AddRange(ToVariableOrder(variable, writeBuff));
            body.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(body.ToArray())));

            Buffer.BlockCopy(
                body.ToArray(),
                0,
                sndBuf,
                0,
                body.Count);
            
            return body.Count;
        }
        #endregion

        #region MakePacetMultiWrite
        /// <summary>
        /// Frames one write for a whole group, starting at the group's Mask, after
        /// CheckFunctionCode has checked the group's write code. Only codes 16 and 15 add a
        /// quantity, a byte count and data; with any other code the frame is the address, code and
        /// start address followed by the CRC.
        /// </summary>
        public override int MakePacetMultiWrite(
            SlaveDevice device,
            GroupOfVariables group,
            byte[] sndBuf)
        {
            byte? network = device.GetAutoNetworkOrNull();

            if (network == null)
                return -1;

            ModbusRTUProtocol.CheckFunctionCode((byte)group.FunctionCodeWrite);

            byte functionCode = Convert.ToByte(group.FunctionCodeWrite);

            var body = new List<byte>();
            body.Add(network.Value);
            body.Add(functionCode);
            body.Add((byte)(group.Mask >> 8));
            body.Add((byte)(group.Mask & 0xFF));
            
            if (functionCode == 0x10 || functionCode == 0x0F)
            {
                var quantity = (uint)group.Sum(r => r.GetQuantityOfCells());
                body.Add((byte)(quantity >> 8));
                body.Add((byte)(quantity & 0xFF));
                // Register data is each member's buffer in its own byte order, concatenated in
                // group order.
                var data = group.SelectMany(s => ToVariableOrder(s, s.GetDataBuffer())).ToArray();
                // Coils go packed one per bit, least significant bit first, as fc 1 reads them.
                if (functionCode == 0x0F)
                {
                    // Each member becomes one bit, set when any byte of its buffer is nonzero. For
                    // example, 10 members pack into (10 + 7) / 8 = 2 bytes, and the unused high
                    // bits of the last byte stay 0.
                    var coils = new BitArray(group.Select(s => s.GetDataBuffer().Any(b => b != 0)).ToArray());
                    data = new byte[(coils.Length + 7) / 8];
                    coils.CopyTo(data, 0);
                }
                // The byte count is the data length after packing, not the cell quantity.
                body.Add((byte)data.Length);
                body.AddRange(data);
            }
            body.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(body.ToArray())));

            Buffer.BlockCopy(
                body.ToArray(),
                0,
                sndBuf,
                0,
                body.Count());

            return body.Count();
        }
        #endregion MakePacetMultiWrite

        /// <summary>
        /// SetValue and GetDataBuffer give a value's bytes in host order; the device takes them in
        /// the variable's byte order, the one its reads are decoded with.
        /// </summary>
        private static byte[] ToVariableOrder(ASlaveVariable variable, byte[] data)
        {
            // The data is returned unchanged when the variable has no byte-order setting or the
            // width is not 16, 32 or 64 bits.
            if (variable.InitOptions == null || (data.Length != 2 && data.Length != 4 && data.Length != 8))
                return data;
            // A copy is reordered so the caller's buffer keeps host order; for example, 4 bytes
            // ask GetMaskBytesOrder for the 32-bit order of InitOptions.ByteOrder.
            var ordered = (byte[])data.Clone();
            variable.VariableValue.ReorderBytes(ordered, 0, VariableInitOptions.GetMaskBytesOrder((uint)data.Length * 8, variable.InitOptions.ByteOrder));
            return ordered;
        }

        #region ParsePacketMulti
        /// <summary>
        /// Checks a reply to a group request and splits its payload among the members in group
        /// order. It returns NoAnswer when nothing arrived, ProtocolException for fewer than 5
        /// bytes, DataError on a bad CRC and the mapped exception code when the function code
        /// differs from the request's. A write echo gives Done, and a payload that does not fit the
        /// group gives ProtocolError.
        /// </summary>
        public override TransactionResult ParsePacketMulti(
            GroupOfVariables group,
            ref int trNumber,
            byte[] sndBuf,
           
            int sendedBytes,
            byte[] locRcvBuf,
            int readedBytes)
        {
            if (readedBytes == 0)
                return TransactionResult.NoAnswer;

            if (readedBytes < 5 || readedBytes < ModbusRTUProtocol.LENGTH_SERVICE_DATA)
                return TransactionResult.ProtocolException;

            // CRC-16/Modbus computed over a frame that includes its own CRC comes out 0 when the
            // frame is intact.
            if (CRCHash.GetCRCModbus(locRcvBuf, 0, readedBytes) != 0)
                return TransactionResult.DataError;

            // An exception reply carries a different function code and holds its exception code at
            // byte 2. A code of 0 would map to Done, so it is reported as ProtocolError instead.
            if (locRcvBuf[1] != sndBuf[1])
            {
                var errorResult = ModbusRTUProtocol.GetErrorCode(locRcvBuf[2]);
                return errorResult == TransactionResult.Done ? TransactionResult.ProtocolError : errorResult;
            }
            
            // Replies to codes 16 and 15 echo the start address and quantity without data, so
            // there is nothing to load.
            if (locRcvBuf[1] == 0x10 || locRcvBuf[1] == 0x0F)
                return TransactionResult.Done;
            
            int length = (int)locRcvBuf[2];
            // The declared byte count plus the 5 service bytes must fit within the bytes that
            // arrived.
            if (length + ModbusRTUProtocol.LENGTH_SERVICE_DATA > readedBytes)
                return TransactionResult.ProtocolError;

            byte[] numArray = new byte[length];
            Buffer.BlockCopy(
                locRcvBuf,
                ModbusRTUProtocol.LENGTH_HEDER,
                numArray,
                0,
                (int)locRcvBuf[2]);

            // Coil and discrete input replies pack one bit per item, least significant bit first;
            // each variable gets one byte, 1 or 0.
            if (locRcvBuf[1] == 0x01 || locRcvBuf[1] == 0x02)
            {
                // BitArray takes bit 0 of the first byte as item 0. For example, 10 coils arrive
                // as 2 bytes, or 16 bits; the members' total DataSize must not exceed 16, and
                // member i takes bit i.
                var signal = new BitArray(numArray);
                if (group.Sum(r => r.DataSize) > signal.Length)
                    return TransactionResult.ProtocolError;

                for (int i = 0; i < group.Count; i++)
                {
                    byte[] buffer = signal[i] ? new byte[1] { 1 } : new byte[1];
                    if (!group[i].LoadDataFromBuffer(buffer, 0, buffer.Length))
                        return TransactionResult.ProtocolError;
                }
            }
            else
            {
                var dataLength = group.Sum(r => r.DataSize);
                // A register payload must match the members' total size exactly. For example,
                // members of 2 and 4 bytes need 6 bytes: the first loads bytes 0–1 and the second
                // bytes 2–5.
                if (numArray.Length != dataLength)
                    return TransactionResult.ProtocolError;

                var startDataIndex = 0;

                foreach (var v in group)
                {
                    byte[] data = new byte[v.DataSize];
                    Buffer.BlockCopy(numArray, startDataIndex, data, 0, data.Length);
                    startDataIndex += data.Length;
                    // The first member that rejects its data stops the parse, and the members
                    // before it keep what they loaded.
                    if (!v.LoadDataFromBuffer(data, 0, data.Length))
                        return TransactionResult.ProtocolError;
                }
            }

            return TransactionResult.Done;
        }
        #endregion

        #region ParsePacket
        /// <summary>
        /// Checks a reply to a single-variable request the same way ParsePacketMulti does, except
        /// that single writes (5, 6) also count as echoes. The payload goes whole to the variable,
        /// packed coil bytes included.
        /// </summary>
        public override TransactionResult ParsePacket(
            ASlaveVariable variable,
            ref int trNumber,
            byte[] sndBuf,
             
            int sendedBytes,
      byte[] locRcvBuf,
            int readedBytes)
        {
            if (readedBytes == 0)
                return TransactionResult.NoAnswer;

            if (readedBytes < 5 || readedBytes < ModbusRTUProtocol.LENGTH_SERVICE_DATA)
                return TransactionResult.ProtocolException;

            if (CRCHash.GetCRCModbus(locRcvBuf, 0, readedBytes) != 0)
                return TransactionResult.DataError;

            if (locRcvBuf[1] != sndBuf[1])
            {
                var errorResult = ModbusRTUProtocol.GetErrorCode(locRcvBuf[2]);
                return errorResult == TransactionResult.Done ? TransactionResult.ProtocolError : errorResult;
            }
            
            if (locRcvBuf[1] == 0x06 || locRcvBuf[1] == 0x05 || locRcvBuf[1] == 0x10 || locRcvBuf[1] == 0x0F)
                return TransactionResult.Done;
            
            int length = (int)locRcvBuf[2];
            if (length + ModbusRTUProtocol.LENGTH_SERVICE_DATA > readedBytes)
                return TransactionResult.ProtocolError;

            byte[] data = new byte[length];
            Buffer.BlockCopy(
                locRcvBuf,
                ModbusRTUProtocol.LENGTH_HEDER,
                data,
                0,
                (int)locRcvBuf[2]);
            
            if (!variable.LoadDataFromBuffer(data, 0, data.Length))
                return TransactionResult.ProtocolError;
            
            return TransactionResult.Done;
        }
        #endregion

        #region GetResultByErrorCode

        /// <summary>
        /// Maps the exception code of a Modbus exception reply to a TransactionResult, and any code
        /// not listed gives Undefined. Code 0 gives Done, which both parsers turn into
        /// ProtocolError. Codes 9, 16 and 130 share InternalCounterError, and 10 and 11 share
        /// RequestLengthError.
        /// </summary>
        public static TransactionResult GetErrorCode(byte code)
        {
            switch (code)
            {
                case 0:
                    return TransactionResult.Done;
                case 1:
                    return TransactionResult.UndefinedFcodeError;
                case 2:
                    return TransactionResult.RequestBitmaskError;
                case 3:
                    return TransactionResult.InvalidValues;
                case 6:
                    return TransactionResult.TemporaryEmploymentOfResources;
                case 9:
                    return TransactionResult.InternalCounterError;
                case 10:
                case 11:
                    return TransactionResult.RequestLengthError;
                case 15:
                    return TransactionResult.WrProtectedError;
                case 16:
                case 130:
                    return TransactionResult.InternalCounterError;
                case 132:
                    return TransactionResult.ArchiveException;
                case 133:
                    return TransactionResult.ArchTypeMissingError;
                default:
                    return TransactionResult.Undefined;
            }
        }

        #endregion

        #region CheckFunctionCode

        public static void CheckFunctionCode(byte code)
        {
            // Codes 0 through 6, 15 and 16 pass; any other code, for example 23, throws
            // NotSupportedException.
            if (code > 6 && (code != 15 && code != 16))
                throw new NotSupportedException(string.Format("Код функции: {0} - не поддерживается протоколом {1}!"
                    , code
                    , nameof(ModbusRTUProtocol)));
        }

        #endregion
    }
}
