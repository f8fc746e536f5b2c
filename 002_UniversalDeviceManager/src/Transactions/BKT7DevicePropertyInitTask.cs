/*
 * Loads the unit text and decimal count for the device's tagged current variables through a
 * numbered series of exchanges. Exchange 0 reads the variable group list from the device and keeps
 * the entries whose mask matches a variable with a non-null Tag in G_AllCurrentVariableGroup.
 * After that, odd and even exchanges alternate. An odd exchange sends a list built from one
 * batch's Measure and Accuracy entries, and the next even exchange reads current values and copies
 * them onto the matching variables. The two batch indexes carry the batch bounds from the send
 * step to the parse step, so each odd exchange must come before its even one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using static UniversalDeviceManager.Transactions.BKT7ProtocolUtilites;

namespace UniversalDeviceManager.Transactions
{
    public class BKT7DevicePropertyInitTask : HighPriorityTask<BKT7Device>
    {
        /// <summary>
        /// Receives the raw variable-group reply of exchange 0; IsLoaded must be true before its
        /// buffer is parsed.
        /// </summary>
        private readonly SlaveVarBytes _variableButes;
        private List<BKT7VariablesModel> _variables;
        /// <summary>
        /// Entries whose mask matches a tagged variable in G_AllCurrentVariableGroup; both batch
        /// indexes point into this list.
        /// </summary>
        private List<BKT7VariablesModel> _variablesWithProperties;
        /// <summary>
        /// Start of the next batch; equals Count once every entry has been sent.
        /// </summary>
        private int _indexLoadProperty;
        /// <summary>
        /// Start of the batch last sent; the parse step reads from here up to _indexLoadProperty.
        /// </summary>
        private int _indexpPoperty;

        /// <summary>
        /// Соличесто запрашиваемы свойств в блоке
        /// </summary>
        private const byte NUMBER_OF_BLOCKS_READING_PROPERTIES = 18;

        public BKT7DevicePropertyInitTask(BKT7Device taskSource) : base(taskSource)
        {
            _variables = new List<BKT7VariablesModel>();
            _variablesWithProperties = new List<BKT7VariablesModel>();
            _variableButes = new SlaveVarBytes(null, null);
        }

        protected internal override
            int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS,
                out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            // uint.Parse throws when SerialNumber is not an unsigned 32-bit decimal, and nothing
            // in this method catches it.
            var serialNumber = uint.Parse(DeviceSource.SerialNumber);
            // Exchange 0 comes first; after it, odd numbers send a property batch and even numbers
            // read the values for that batch.
            if (trNumber == 0)
            {
                // Создаем пакет чтения варибалов
                var arg = new Protocol.MakeCmdReadArg
                {
                    Device = DeviceSource,
                    Variable = DeviceSource.M_ReadParamDevice
                };
                return ProtocolData.MakePacketRead(arg, sndBuf);
            }
            else if (trNumber % 2 == 0)
            {
                // Создаем пакет чтения текущих параметров
                var data = BKT7ProtocolUtilites.MakePacetReadCurrentVariable(serialNumber);
                Buffer.BlockCopy(data, 0, sndBuf, 0, data.Length);
                return data.Length;
            }
            else
            {
                _indexpPoperty = _indexLoadProperty;
                var variabls = new List<BKT7VariablesModel>();
                var isFinish = false;
                // Example with 40 entries: the first batch runs i = 0..18, breaks at 18 and leaves
                // the next start at 18; the second runs 18..36 and leaves 36; the third runs
                // 36..39 without a break, so the check below sets the start to 40.
                for (var i = _indexLoadProperty; i < _variablesWithProperties.Count; i++)
                {
                    var variable = DeviceSource.G_AllCurrentVariableGroup
                        .FirstOrDefault(r => r.Mask == _variablesWithProperties[i].Mask && r.Tag != null);
                    if (variable?.Tag is BKT7Device.BKT7VariableTag tag)
                    {
                        // A property whose own mask is already in the batch list is skipped; the
                        // parse step applies the same test, so both sides agree on which fields
                        // the reply holds.
                        if (tag.Measure != null
                            && !_variablesWithProperties.Any(r => r.Mask == tag.Measure.Mask))
                        {
                            variabls.Add(new BKT7VariablesModel(tag.Measure.Mask.Value,
                                tag.Measure.DataSize));
                        }

                        if (tag.Accuracy != null
                            && !_variablesWithProperties.Any(r => r.Mask == tag.Accuracy.Mask))
                        {
                            variabls.Add(new BKT7VariablesModel(tag.Accuracy.Mask.Value,
                                tag.Accuracy.DataSize));
                        }
                    }

                    // The check comes after the adds, so entry i's properties are already in this
                    // request when the loop stops, and the next batch starts again at i.
                    if (i >= _indexLoadProperty + NUMBER_OF_BLOCKS_READING_PROPERTIES)
                    {
                        _indexLoadProperty = i;
                        isFinish = true;
                        break;
                    }
                }

                // Reached when the loop ran off the end; setting the start to Count lets the even
                // step end the series.
                if (!isFinish && _variablesWithProperties.Count - _indexLoadProperty <= NUMBER_OF_BLOCKS_READING_PROPERTIES)
                {
                    _indexLoadProperty = _variablesWithProperties.Count;
                }

                var dataWrite = BKT7ProtocolUtilites.CreateVariableWrite(serialNumber, variabls);
                Buffer.BlockCopy(dataWrite, 0, sndBuf, 0, dataWrite.Length);
                return dataWrite.Length;
            }
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes,
            byte[] rcvBuf, int receivedBytes)
        {
            // Returns before the try, so the finally increment does not run and the exchange
            // number is left as it was.
            if (receivedBytes == 0)
            {
                return TransactionResult.NoAnswer;
            }

            try
            {
                if (newTrNumber == 0)
                {
                    // ParsePacket takes newTrNumber by reference and fills _variableButes; any
                    // result other than Done aborts.
                    if (ProtocolData.ParsePacket(_variableButes, ref newTrNumber, sndBuf, sendedBytes, rcvBuf,
                            receivedBytes) != TransactionResult.Done)
                    {
                        return Return(TransactionResult.ProtocolException, ref newTrNumber);
                    }
                    if (!_variableButes.IsLoaded)
                        return Return(TransactionResult.ProtocolException, ref newTrNumber);
                    var dataBuffer = _variableButes.GetDataBuffer();
                    _variables = BKT7ProtocolUtilites.ParsePacetVariableGroup(this.DeviceSource, dataBuffer);
                    _variablesWithProperties = _variables
                        .Where(r => DeviceSource.G_AllCurrentVariableGroup
                            .Any(v => r.Mask == v.Mask && v.Tag != null)).ToList();
                }
                else
                {
                    // Odd and even replies get the same checks: minimum length, the function code
                    // echoed at byte 1, then the CRC.
                    if (receivedBytes < 5
                        || receivedBytes < ModbusRTUProtocol.LENGTH_SERVICE_DATA)
                    {
                        return Return(TransactionResult.ProtocolException, ref newTrNumber);
                    }

                    if (rcvBuf[1] != sndBuf[1])
                    {
                        return Return(TransactionResult.ProtocolError, ref newTrNumber);
                    }

                    // A Modbus CRC computed over a frame that includes its own CRC bytes is 0 when
                    // the frame is intact.
                    if (CRCHash.GetCRCModbus(rcvBuf, 0, receivedBytes) != 0)
                    {
                        return Return(TransactionResult.BadAnswer, ref newTrNumber);
                    }
                    // Only even replies carry property values; an odd reply just has to pass the
                    // checks above.
                    if (newTrNumber % 2 == 0)
                    {
                        // The stream starts after the frame header, and fields are read in the
                        // same order and with the same skip tests used to build the batch.
                        using (var ms = new System.IO.MemoryStream(rcvBuf,
                                   index: ModbusRTUProtocol.LENGTH_HEDER, receivedBytes - 2))
                        using (var reader = new System.IO.BinaryReader(ms))
                        {
                            // Only the half-open range of the last batch is read, e.g. 0..17 after
                            // the start moved from 0 to 18.
                            for (var i = _indexpPoperty; i < _indexLoadProperty; i++)
                            {
                                var variable = DeviceSource.G_AllCurrentVariableGroup
                                    .FirstOrDefault(r => r.Mask == _variablesWithProperties[i].Mask);
                                if (variable != null)
                                {
                                    if (variable.Tag is BKT7Device.BKT7VariableTag tag)
                                    {
                                        if (tag != null)
                                        {
                                            if (tag.Measure != null
                                                && !_variablesWithProperties.Any(r => r.Mask == tag.Measure.Mask))
                                            {
                                                // Unit text is a 16-bit length followed by that many
                                                // bytes, decoded with code page 866 and trimmed.
                                                var size = reader.ReadInt16();
                                                var buffer = reader.ReadBytes(size);
                                                variable.MeasUnitStr = System.Text.Encoding
                                                    .GetEncoding(866)
                                                    .GetString(buffer).Trim();
                                                
                                                // Skips the two bytes that follow each value; in the
                                                // current-values layout the first of them is the
                                                // quality byte.
                                                reader.ReadBytes(2);
                                            }

                                            if (tag.Accuracy != null
                                                && !_variablesWithProperties.Any(r => r.Mask == tag.Accuracy.Mask))
                                            {
                                                // Precision is the number of decimal places n. The raw
                                                // value is divided by 10^n: MathDiv takes n as that
                                                // exponent. Example: 2 gives 100, so 1234 reads as 12.34.
                                                var decimalPlaces = reader.ReadByte();
                                                variable.MathСoefficient = decimalPlaces;
                                                variable.MathActionWithVariable =
                                                    VariableMathAction.MathDiv;
                                                reader.ReadBytes(2);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Once every entry has been handled, -1 becomes 0 after the increment in
                        // finally.
                        if (_indexLoadProperty == _variablesWithProperties.Count)
                        {
                            newTrNumber = -1;
                        }
                    }
                    else
                    {
                        return TransactionResult.Done;
                    }
                }
            }
            catch (Exception e) //Прпоблема в парсинге ответа.
            {
                // Any read past the end of the reply, such as a short property field, ends up here
                // as a protocol exception.
                return Return(TransactionResult.ProtocolException, ref newTrNumber);
            }
            finally
            {
                // Runs on every path inside the try, early returns included, so a failed step
                // still advances the exchange number.
                ++newTrNumber;
            }

            return TransactionResult.Done;
        }
    }
}
