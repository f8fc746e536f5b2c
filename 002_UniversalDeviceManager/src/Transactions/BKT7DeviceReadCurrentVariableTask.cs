/*
 * Reads the device's current variable values in a repeating cycle of numbered exchanges. Exchange
 * 0 sends a value-type request with VariablePeriodType.None. Exchange 1 reads the variable group
 * list into _variables, exchange 2 sends that list back with CreateVariableWrite, and exchange 3
 * reads the values. The values reply is sliced per entry in _variables order and loaded into the
 * matching group variables, and clones are gathered in _result for Completed. After a full values
 * read the exchange number goes back to 0, so the whole series runs again on the next cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using static UniversalDeviceManager.Transactions.BKT7ProtocolUtilites;

namespace UniversalDeviceManager.Transactions
{
    public class BKT7DeviceReadCurrentVariableTask : HighPriorityTask<BKT7Device>
    {
        /// <summary>
        /// Cleared at the start of each values parse and refilled with clones rather than the group
        /// variables themselves.
        /// </summary>
        private readonly List<ASlaveVariable> _result;
        /// <summary>
        /// Raised with every value whose quality marks it as usable. The same list instance is
        /// passed each time and holds only the values of the latest cycle.
        /// </summary>
        public EventHandler<List<ASlaveVariable>> Completed;
        private readonly SlaveVarBytes _variableButes;
        /// <summary>
        /// Group list from exchange 1; its order sets the layout of the values reply.
        /// </summary>
        private List<BKT7VariablesModel> _variables;

        public BKT7DeviceReadCurrentVariableTask(BKT7Device taskSource) : base(taskSource)
        {
            _result = new List<ASlaveVariable>();
            _variableButes = new SlaveVarBytes(null, null);
            _variables = new List<BKT7VariablesModel>();
        }

        protected internal override
            int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS,
                out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            var serialNumber = uint.Parse(DeviceSource.SerialNumber);
            // Numbers 0 to 2 prepare the read and any higher number reads values; ProcessAnswer
            // resets the number to 0 after a values read.
            if (trNumber == 0)
            {
                //Создаем пакет запроса об изменении пользовательских настроек 
                var dataU = BKT7ProtocolUtilites.MakePacetRequestWriteValueType(serialNumber,
                    VariablePeriodType.None);
                Buffer.BlockCopy(dataU, 0, sndBuf, 0, dataU.Length);
                return dataU.Length;
            }
            else if (trNumber == 1)
            {
                // Создаем пакет чтения варибалов
                var arg = new Protocol.MakeCmdReadArg
                {
                    Device = DeviceSource,
                    Variable = DeviceSource.M_ReadParamDevice
                };
                return ProtocolData.MakePacketRead(arg, sndBuf);
            }
            else if (trNumber == 2)
            {
                // Sends the list parsed from the answer to exchange 1, so that answer must have
                // been processed first.
                var data = BKT7ProtocolUtilites.CreateVariableWrite(serialNumber, _variables);
                Buffer.BlockCopy(data, 0, sndBuf, 0, data.Length);
                return data.Length;
            }
            else
            {
                // Создаем пакет чтения текущих параметров
                var data = BKT7ProtocolUtilites.MakePacetReadCurrentVariable(serialNumber);
                Buffer.BlockCopy(data, 0, sndBuf, 0, data.Length);
                return data.Length;
            }
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes,
            byte[] rcvBuf, int receivedBytes)
        {
            // Returns before the try, so the finally block does not run and the exchange number
            // stays the same.
            if (receivedBytes == 0)
            {
                return TransactionResult.NoAnswer;
            }

            var cancelTrNUmber = false;
            try
            {
                if (newTrNumber == 0)
                {
                    // The request reply is checked only for the echoed function code and the CRC,
                    // with no minimum length.
                    if (rcvBuf[1] != sndBuf[1])
                    {
                        return Return(TransactionResult.ProtocolError, ref newTrNumber);
                    }

                    if (CRCHash.GetCRCModbus(rcvBuf, 0, receivedBytes) != 0)
                    {
                        return Return(TransactionResult.BadAnswer, ref newTrNumber);
                    }
                }
                else if (newTrNumber == 1)
                {
                    // A parse result other than Done, or a buffer that is not loaded, aborts this
                    // step as a protocol exception.
                    if (ProtocolData.ParsePacket(_variableButes, ref newTrNumber, sndBuf, sendedBytes, rcvBuf,
                            receivedBytes) != TransactionResult.Done)
                    {
                        return Return(TransactionResult.ProtocolException, ref newTrNumber);
                    }
                    if (!_variableButes.IsLoaded) return Return(TransactionResult.ProtocolException, ref newTrNumber);
                    var dataBuffer = _variableButes.GetDataBuffer();
                    _variables = BKT7ProtocolUtilites.ParsePacetVariableGroup(this.DeviceSource, dataBuffer);
                }
                else if (newTrNumber == 2)
                {
                    if (receivedBytes < 5
                        || receivedBytes < ModbusRTUProtocol.LENGTH_SERVICE_DATA)
                    {
                        return Return(TransactionResult.ProtocolException, ref newTrNumber);
                    }

                    if (rcvBuf[1] != sndBuf[1])
                    {
                        return Return(TransactionResult.ProtocolError, ref newTrNumber);
                    }

                    if (CRCHash.GetCRCModbus(rcvBuf, 0, receivedBytes) != 0)
                    {
                        return Return(TransactionResult.BadAnswer, ref newTrNumber);
                    }
                }
                else
                {
                    if (receivedBytes < 5
                        || receivedBytes < ModbusRTUProtocol.LENGTH_SERVICE_DATA)
                    {
                        return Return(TransactionResult.ProtocolException, ref newTrNumber);
                    }

                    if (rcvBuf[1] != sndBuf[1])
                    {
                        return Return(TransactionResult.ProtocolError, ref newTrNumber);
                    }

                    if (CRCHash.GetCRCModbus(rcvBuf, 0, receivedBytes) != 0)
                    {
                        return Return(TransactionResult.BadAnswer, ref newTrNumber);
                    }
                    //Всегда читаем все параметры короткий 
                    var buffer = new byte[rcvBuf[2]];
                    // Byte 2 gives the data length and the data starts after the header; a length
                    // beyond the received bytes makes a copy throw, which the catch reports as
                    // ProtocolError.
                    Buffer.BlockCopy(rcvBuf, ModbusRTUProtocol.LENGTH_HEDER, buffer, 0, rcvBuf[2]);
                    var index = 0;
                    _result.Clear();
                    // Each entry with a matching group variable takes DataSize + 2 bytes: the
                    // value, a quality byte and one more byte. An entry with no match advances
                    // nothing. Example: sizes 4 and 2 put the qualities at offsets 4 and 8 and
                    // leave index at 10.
                    foreach (var item in _variables)
                    {
                        var variable =
                            DeviceSource.G_AllCurrentVariableGroup.FirstOrDefault(r => r.Mask == item.Mask);
                        if (variable != null)
                        {
                            var dataTemp = new byte[variable.DataSize + 2];
                            Buffer.BlockCopy(buffer, index, dataTemp, 0, dataTemp.Length);
                            var quality = dataTemp[variable.DataSize];
                            // Good, uncertain and sensor-calibration qualities load the received
                            // value.
                            if (quality == OPC_QUALITY_GOOD || quality == OPC_QUALITY_UNCERTAIN || quality == OPC_QUALITY_SENSOR_CAL)
                            {
                                if (!variable.LoadDataFromBuffer(dataTemp, 0, variable.DataSize))
                                {
                                    return Return(TransactionResult.ProtocolException, ref newTrNumber);
                                }

                                _result.Add(variable.Clone() as ASlaveVariable);
                            }
                            else if (quality != OPC_QUALITY_CONFIG_ERROR && quality != OPC_QUALITY_BAD)
                            {
                                // Any other quality except config error and bad loads an all-zero
                                // buffer, so the variable is reported as zero; config error and
                                // bad are left out of _result.
                                dataTemp = new byte[variable.DataSize];
                                if (!variable.LoadDataFromBuffer(dataTemp, 0, variable.DataSize))
                                {
                                    return Return(TransactionResult.ProtocolException, ref newTrNumber);
                                }

                                _result.Add(variable.Clone() as ASlaveVariable);
                            }

                            // The offset advances for every matched entry whatever its quality,
                            // which keeps the later slices aligned.
                            index += variable.DataSize + 2;
                        }
                    }

                    // Raised only after every entry is processed; a failed load returns early and
                    // skips it.
                    OnCompletedEvent();
                    // Tells the finally block to reset the exchange number to 0 instead of
                    // incrementing it.
                    cancelTrNUmber = true;
                }
            }
            catch
            {
                // Parsing exceptions, such as an out-of-range copy, are reported here as
                // ProtocolError rather than ProtocolException.
                return Return(TransactionResult.ProtocolError, ref newTrNumber);
            }
            finally
            {
                if (cancelTrNUmber) newTrNumber = 0;
                else ++newTrNumber;
            }

            return TransactionResult.Done;
        }
        private void OnCompletedEvent()
        {
            Completed?.Invoke(this, _result);
        }
    }
}
