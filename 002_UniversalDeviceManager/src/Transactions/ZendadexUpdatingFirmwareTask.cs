/*
 * Uploads a firmware image to a device as a staged exchange. WriteCommandToSndBuf builds the
 * request for the current value of _stages, and ProcessAnswer parses the reply and picks the next
 * stage, so the two must alternate, one answer per request. They share the helper task created at
 * write time, the block index advanced at write time, and the stage field. The image is parsed
 * once in the constructor into a 10-byte header and a count of 16-byte blocks. Blocks then go out
 * up to twelve per packet, and the header's CRC closes the session.
 */
using UniversalDeviceManager.Devices;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Exceptions;
using System.IO;


namespace UniversalDeviceManager.Transactions
{
    public class ZendadexUpdatingFirmwareTask : HighPriorityTask<BasicDevice>
    {
        /// <summary>
        /// Whole image, header included; GetBlock reads block data from it starting after
        /// FILE_HEADER bytes.
        /// </summary>
        private readonly byte[] _firmwareFile;
        /// <summary>
        /// Hex string, converted only when the SET_PASSWORD request is built, so a bad string
        /// throws there and not in the constructor.
        /// </summary>
        private readonly string _password;
        private readonly FrimwareFileHeader _firmwareHeader;
        /// <summary>
        /// Field sizes follow the reads in GetFrimwareFileHeader: 4 + 1 + 1 + 2 + 2 = 10 bytes, the
        /// value of FILE_HEADER.
        /// </summary>
        private struct FrimwareFileHeader
        {
            public string Header;
            public byte FileVersion;
            public byte DeviceId;
            public short FwirmwareVersion;
            public short FwirmwareCRC;
        }
        /// <summary>
        /// Created anew for each request in WriteCommandToSndBuf and reused by ProcessAnswer for
        /// the same stage.
        /// </summary>
        private ReadHighPriorityTask _readHighPriority;
        private WriteHighPriorityTask _writeHighPriority;

        /// <summary>
        /// Bytes before and after the block data; the block count excludes both. FILE_END is also
        /// used as the size of the 2-byte position prefix in GetBlock.
        /// </summary>
        private const int FILE_HEADER = 10;
        private const int FILE_END = 2;

        private const int BLOCK_ANSWER_MS = 5500;

        /// <summary>
        /// Declaration order is not run order: ProcessAnswer can skip GET_STATUS_BOOT_LOADER and
        /// SET_PASSWORD, or skip INIT_BOOT_LOADER when the device reports a partial upload.
        /// </summary>
        private enum Stages
        {
            GET_DEVICE_TYPE,
            GET_STATUS_BOOT_LOADER,
            SET_PASSWORD,
            GET_CURRENT_BLOCK,
            INIT_BOOT_LOADER,
            SET_BLOCK,
            FINAL
        }

        /// <summary>
        /// Starts at GET_DEVICE_TYPE, the enum's default value.
        /// </summary>
        private Stages _stages;

        private short _blockCount;
        /// <summary>
        /// Index of the next block to send; it advances when a packet is built, not when its answer
        /// arrives.
        /// </summary>
        private UInt16 _indexCurrentBlock;

        public ZendadexUpdatingFirmwareTask(BasicDevice device, byte[] firmwareFile, string password, TaskProgress taskProgress = null, CancellationToken cansel = default) : base(device, taskProgress, cansel)
        {
            _firmwareFile = firmwareFile;
            _password = password;

            // An image shorter than the 10 header bytes throws EndOfStreamException from
            // BinaryReader here.
            _firmwareHeader = GetFrimwareFileHeader(firmwareFile);
            _blockCount = GetFrimwareblockCount(_firmwareFile);

            // Progress is counted in blocks; SET_BLOCK reports _indexCurrentBlock against this
            // total.
            TaskProgress?.Inizialization(_blockCount);
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            // Stages that delegate to a helper task overwrite this through the out parameter; only
            // SET_BLOCK keeps it.
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();

            trNumber = 1;
            if (_stages == Stages.GET_DEVICE_TYPE)
            {
                _readHighPriority = new ReadHighPriorityTask(DeviceSource, DeviceSource.R_DeviceType);
                return _readHighPriority.WriteCommandToSndBuf(ref trNumber, sndBuf, ref maxWaitAnswerMS, out firstAnswerBlockSize);
            }

            if (_stages == Stages.GET_STATUS_BOOT_LOADER)
            {
                _readHighPriority = new ReadHighPriorityTask(DeviceSource, DeviceSource.R_StatusBootLoader);
                return _readHighPriority.WriteCommandToSndBuf(ref trNumber, sndBuf, ref maxWaitAnswerMS, out firstAnswerBlockSize);
            }

            if (_stages == Stages.SET_PASSWORD)
            {
                byte[] password = StringToByteArray(_password);

                _writeHighPriority = new WriteHighPriorityTask(DeviceSource, DeviceSource.R_InitSoftwareUpdateProcess, password);
                return _writeHighPriority.WriteCommandToSndBuf(ref trNumber, sndBuf, ref maxWaitAnswerMS, out firstAnswerBlockSize);
            }

            if (_stages == Stages.GET_CURRENT_BLOCK)
            {
                _readHighPriority = new ReadHighPriorityTask(DeviceSource, DeviceSource.R_CurrentSoftwareBlocks);
                return _readHighPriority.WriteCommandToSndBuf(ref trNumber, sndBuf, ref maxWaitAnswerMS, out firstAnswerBlockSize);
            }

            if (_stages == Stages.INIT_BOOT_LOADER)
            {
                // Session parameters, 4 bytes: the block count in machine byte order, the device
                // id from the file header, then a zero byte. For example, 30 blocks give 1E 00 on
                // a little-endian host.
                List<byte> param = new List<byte>();

                param.AddRange(BitConverter.GetBytes(_blockCount));
                param.Add(_firmwareHeader.DeviceId);
                param.Add(0);

                _writeHighPriority = new WriteHighPriorityTask(DeviceSource, DeviceSource.R_InitSoftwareUpdateSession, param.ToArray());

                return _writeHighPriority.WriteCommandToSndBuf(ref trNumber, sndBuf, ref maxWaitAnswerMS, out firstAnswerBlockSize);
            }


            if (_stages == Stages.SET_BLOCK)
            {
                // At most 12 blocks of 16 bytes per packet, and the last packet takes the
                // remainder. For example, with 30 blocks and index 24, 6 are left, so count
                // becomes 6, the data is 2 + 96 = 98 bytes and the index moves to 30, which
                // ProcessAnswer then matches against _blockCount.
                UInt16 count = 12;

                if (_blockCount - _indexCurrentBlock < count)
                {
                    count = (ushort)(_blockCount - _indexCurrentBlock);
                }

                byte[] block = GetBlock(_firmwareFile, _indexCurrentBlock, count);
                _indexCurrentBlock += count;

                // This only raises the wait: below BLOCK_ANSWER_MS maxWaitAnswerMS becomes
                // BLOCK_ANSWER_MS. At 5500 or more it is left as passed in.
                if (DeviceSource.IOTimings.MaxWaitAnswerMS < BLOCK_ANSWER_MS)
                {
                    maxWaitAnswerMS = BLOCK_ANSWER_MS;
                }

                // No helper task here; ProcessAnswer parses the reply directly against the same
                // variable, R_WriteSoftwareBlocks.
                return ProtocolData.MakePacketWrite(DeviceSource, DeviceSource.R_WriteSoftwareBlocks, sndBuf, block);
            }

            if (_stages == Stages.FINAL)
            {
                // The CRC from the file header is sent as 2 bytes in machine byte order.
                byte[] crc = BitConverter.GetBytes(_firmwareHeader.FwirmwareCRC);

                _writeHighPriority = new WriteHighPriorityTask(DeviceSource, DeviceSource.R_FinalizingSoftwareUpdate, crc);

                return _writeHighPriority.WriteCommandToSndBuf(ref trNumber, sndBuf, ref maxWaitAnswerMS, out firstAnswerBlockSize);
            }

            // Reached only if _stages holds none of the handled values; nothing is written.
            return 0;
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes,
                                                                                byte[] rcvBuf, int receivedBytes)
        {
            if (_stages == Stages.GET_DEVICE_TYPE)
            {
                TransactionResult result = _readHighPriority.ProcessAnswer(ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);

                if (result != TransactionResult.Done)
                {
                    return result;
                }
                else
                {
                    // A device type of 0x80 skips the boot loader status and password stages and
                    // goes straight to reading the current block; either way the method ends in
                    // the final Done.
                    if (DeviceSource.R_DeviceType.Value == 0x80)
                    {
                        _stages = Stages.GET_CURRENT_BLOCK;
                    }
                    else
                    {
                        _stages = Stages.GET_STATUS_BOOT_LOADER;
                    }

                }
            }
            else if (_stages == Stages.GET_STATUS_BOOT_LOADER)
            {
                TransactionResult result = _readHighPriority.ProcessAnswer(ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);

                // A missing status parameter is handled like a zero status: go to the password
                // stage and report Done so the exchange continues.
                if (result == TransactionResult.ParamMissingError)
                {
                    _stages = Stages.SET_PASSWORD;
                    return TransactionResult.Done;
                }
                else if (result == TransactionResult.Done)
                {
                    // The second element of R_StatusBootLoader must be a byte variable; any other
                    // type ends with ProtocolException.
                    SlaveVarByte status = DeviceSource.R_StatusBootLoader[1] as SlaveVarByte;

                    if (status == null)
                    {
                        return TransactionResult.ProtocolException;
                    }
                    else if (status.Value == 0)
                    {
                        _stages = Stages.SET_PASSWORD;
                    }
                    else
                    {
                        _stages = Stages.GET_CURRENT_BLOCK;
                    }

                    return TransactionResult.Done;
                }
                else
                {
                    return result;
                }
            }

            else if (_stages == Stages.SET_PASSWORD)
            {
                TransactionResult result = _writeHighPriority.ProcessAnswer(ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);

                if (result != TransactionResult.Done)
                {
                    // The device's interval error is reported as an invalid password, and the
                    // stage stays SET_PASSWORD.
                    if (result == TransactionResult.ParamIntervalError)
                    {
                        return TransactionResult.InvalidPassword;
                    }
                    else
                    {
                        return result;
                    }
                }

                _stages = Stages.GET_CURRENT_BLOCK;

                return result;
            }

            else if (_stages == Stages.GET_CURRENT_BLOCK)
            {
                TransactionResult result = _readHighPriority.ProcessAnswer(ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);

                if (result != TransactionResult.Done)
                {
                    return result;
                }

                // A count of 0, or one equal to _blockCount, starts a new session. Any other count
                // resumes sending at that block without INIT_BOOT_LOADER. For example, with 30
                // blocks and a reported 12, the next packet carries blocks 12 to 23.
                if (DeviceSource.R_CurrentSoftwareBlocks.Value != 0 && DeviceSource.R_CurrentSoftwareBlocks.Value != _blockCount)
                {
                    _indexCurrentBlock = DeviceSource.R_CurrentSoftwareBlocks.Value;

                    _stages = Stages.SET_BLOCK;

                    return result;
                }
                _stages = Stages.INIT_BOOT_LOADER;

                return result;
            }

            else if (_stages == Stages.INIT_BOOT_LOADER)
            {
                TransactionResult result = _writeHighPriority.ProcessAnswer(ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);

                if (result != TransactionResult.Done)
                {
                    return result;
                }

                // No return here; the method ends in the final Done.
                _stages = Stages.SET_BLOCK;
            }

            else if (_stages == Stages.SET_BLOCK)
            {
                TransactionResult result = ProtocolData.ParsePacket(DeviceSource.R_WriteSoftwareBlocks, ref newTrNumber, sndBuf,
                                                                sendedBytes, rcvBuf, receivedBytes);

                if (result == TransactionResult.Done)
                {
                    // FINAL follows only the acknowledged packet that brought the index to
                    // _blockCount; a failed answer returns before any progress is reported.
                    if (_blockCount == _indexCurrentBlock)
                    {
                        _stages = Stages.FINAL;
                    }
                }
                else
                {
                    return result;
                }

                TaskProgress?.Progress(_indexCurrentBlock);

                return result;
            }
            else if (_stages == Stages.FINAL)
            {
                TransactionResult result = ProtocolData.ParsePacket(DeviceSource.R_FinalizingSoftwareUpdate, ref newTrNumber, sndBuf,
                                                                sendedBytes, rcvBuf, receivedBytes);

                if (result == TransactionResult.Done)
                {
                    // Set to -1 only here, on a successful finalizing answer; every other stage
                    // leaves it as the parser or helper set it.
                    newTrNumber = -1;
                }

                return result;
            }

            // Reached after successful GET_DEVICE_TYPE and INIT_BOOT_LOADER answers, whose
            // branches do not return.
            return TransactionResult.Done;
        }

        /// <summary>
        /// Builds a packet body of the 2-byte position followed by count consecutive 16-byte
        /// blocks, so the device learns which block the data starts at.
        /// </summary>
        private byte[] GetBlock(byte[] firmwareFile, ushort position, int count)
        {
            var block = new byte[count * 16 + FILE_END];
            byte[] positionBytes = BitConverter.GetBytes(position);

            Buffer.BlockCopy(positionBytes, 0, block, 0, positionBytes.Length);

            // For example, position 24 gives file offset 24 * 16 + 10 = 394, and with count 6 the
            // call copies 96 bytes into block[2..97].
            int fileIndexPosition = position * 16 + FILE_HEADER;

            Buffer.BlockCopy(firmwareFile, fileIndexPosition, block, FILE_END, block.Length - FILE_END);

            return block;
        }

        private Int16 GetFrimwareblockCount(byte[] firmwareFile)
        {
            // Integer division drops any trailing bytes that do not fill a block. For example, a
            // 500-byte file gives (500 - 12) / 16 = 30 blocks.
            return (Int16)((firmwareFile.Length - (FILE_HEADER + FILE_END)) / 16);
        }

        private FrimwareFileHeader GetFrimwareFileHeader(byte[] firmwareFile)
        {
            FrimwareFileHeader frimwareFileHeader;

            using (var byteStream = new MemoryStream(firmwareFile))
            using (var byteReader = new BinaryReader(byteStream))
            {
                // The 4-byte header text is stored but not checked by this class.
                frimwareFileHeader.Header = Encoding.Default.GetString(byteReader.ReadBytes(4));
                frimwareFileHeader.FileVersion = byteReader.ReadByte();
                frimwareFileHeader.DeviceId = byteReader.ReadByte();
                // BinaryReader reads these 16-bit values in little-endian order.
                frimwareFileHeader.FwirmwareVersion = byteReader.ReadInt16();
                frimwareFileHeader.FwirmwareCRC = byteReader.ReadInt16();
            }
            return frimwareFileHeader;
        }

        /// <summary>
        /// Two hex digits per byte; an odd length gets a leading zero. A non-hex digit throws
        /// FormatException.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            if (hex.Length % 2 != 0)
            {
                hex = "0" + hex;
            }

            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];

            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return bytes;
        }

    }
}
