using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.VariableIdentification;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
#if SERVER
    using Server.Core.DataBase;
#endif
    public static class ProtocolMercuryThreePhaseUtilits
    {
        /// <summary>сколько байтсодержит ID функции</summary>
        private const int LENGTH_HEDER = 1;
        /// <summary>сколько байт содержит КС</summary>
        private const int LENGTH_ENDER = 2;
        /// <summary>общая длина сервисной информации</summary>
        private const int LENGTH_SERVICE_DATA = LENGTH_HEDER + LENGTH_ENDER;
        /// <summary>сколько байт содержат дата и время</summary>
        private const int DATE_TIME_SIZE = 6 + 1 + 1;//6 байт дата и врем + день недели + переход сезонного времени.

        /// <summary>
        /// корректный сетевой номер для меркури нужен для формирования пакета
        /// </summary>
        /// <param name="serialNumber">сетевой номер</param>
        /// <returns>если номер совместим с ограничением протокола вернет его, в противном случае сетевой номен меняется с учетом остального количества разряда</returns>
        public static byte GetDeviceAddress(uint serialNumber)
        {
            //Макисмальный номер который действительно возможен - 240.
            if (serialNumber <= 240)
            {
                return (byte)serialNumber;
            }
            int count = 0;
            uint n = serialNumber;
            do //считываем количество разрядов в номере
            {
                n = n / 10;
                count++;
            }
            while (n != 0);
            while (serialNumber > 240)
            {
                serialNumber = (uint)(serialNumber % Math.Pow(10, count));
                count--;
            }
            return (byte)(serialNumber == 0 ? 1 : serialNumber);
        }

        /// <summary>
        /// получить адрес прибора по устройству
        /// </summary>
        /// <param name="slaveDevice">настройки устрйоства</param>
        /// <returns></returns>
        public static byte GetDeviceAddres(SlaveDevice slaveDevice)
        {
            if (slaveDevice.NetworkNumber == null)
            {
                return GetDeviceAddress(uint.Parse(slaveDevice.SerialNumber));
            }
            else
            {
                return slaveDevice.NetworkNumber.Value;
            }
        }

        /// <summary>
        /// конвертация даты и врмени в BCD и отбрасывание незначащих байт.
        /// </summary>
        /// <param name="pacet">ответ прибора</param>
        /// <returns>конвертированный массив даты и времени из BCD в HEX</returns>
        public static byte[] ConvertDateTime(byte[] pacet)
        {
            if (pacet.Length != DATE_TIME_SIZE + 1 + 2)
            {
                return null;
            }
            byte[] bufDate = new byte[DATE_TIME_SIZE];
            Buffer.BlockCopy(pacet, 1, bufDate, 0, bufDate.Length);
            bufDate = bufDate.Reverse().ToArray();
            BCDConverter.BCDToByteArray(bufDate);
            List<byte> result = new List<byte>();
            result.AddRange(BitConverter.GetBytes((ushort)(2000 + bufDate[1])));
            result.Add(bufDate[2]);
            result.Add(bufDate[3]);
            result.Add(bufDate[5]);
            result.Add(bufDate[6]);
            result.Add(bufDate[7]);
            return result.ToArray();
        }

        public static byte[] GetBody(byte[] pacet, int dataSize)
        {
            if (pacet.Length != LENGTH_SERVICE_DATA + dataSize)
            {
                return null;
            }
            byte[] answer = new byte[dataSize];
            Buffer.BlockCopy(pacet, 1, answer, 0, answer.Length);
            return answer;
        }

        public static byte[] GetMask(byte[] buff)
        {
            List<byte> listByte = buff.Where(r => r != 0).ToList();
            if (listByte.Count == 0)
            {
                listByte.Add(0);
            }
            for (int n = 0; n < listByte.Count; n++)
            {
                if (listByte[n] == 0xff)
                {
                    listByte[n] = 0;
                }
            }
            return listByte.ToArray();
        }

        public class HeaderInfoLast
        {
            public ushort AddressOfLastEntry;
            public TariffEnum Tariff;
            public ProfileTypeEnum ProfileType;
            public SeasonEnum Season;
            public bool IsMemoryInitInProgress;
            public bool IsIncompleteCrossSectionFlag;
            public bool IsOverflowFlagForSliceArray;
            public DateTime DateTime;
            public byte IntegrationPeriod;
        }

        public static HeaderInfoLast GetHeaderInfoLast(SlaveVarArray slaveVarMulti)
        {
            SlaveVarUInt16 sAddressOfLastEntry = slaveVarMulti.FirstOrDefault(r => r.NameKey == VariableName.ADDRESS_OF_LAST_ENTRY) as SlaveVarUInt16;
            SlaveVarByte sStatusMask = slaveVarMulti.FirstOrDefault(r => r.NameKey == VariableName.STATUS_MASK) as SlaveVarByte;
            SlaveVarDateTime sDateTime = slaveVarMulti.FirstOrDefault(r => r.NameKey == VariableName.DATE_TIME) as SlaveVarDateTime;
            SlaveVarByte sDurationOfIntegrationPeriod = slaveVarMulti.FirstOrDefault(r => r.NameKey == VariableName.DURATION_OF_INTEGRATION_PERIOD) as SlaveVarByte;
            if (sAddressOfLastEntry == null || !sAddressOfLastEntry.IsLoaded ||
                sStatusMask == null || !sStatusMask.IsLoaded ||
                sDateTime == null || !sDateTime.IsLoaded ||
                sDurationOfIntegrationPeriod == null || !sDurationOfIntegrationPeriod.IsLoaded)
            {
                return null;
            }
            HeaderInfoLast headerInfoLast = new HeaderInfoLast();
            headerInfoLast.AddressOfLastEntry = sAddressOfLastEntry.Value;
            byte statusMask = sStatusMask.Value;
            headerInfoLast.Tariff = (TariffEnum)(byte)((statusMask >> 5));
            headerInfoLast.ProfileType = (ProfileTypeEnum)((statusMask >> 4) & 0x1);
            headerInfoLast.Season = ((statusMask >> 3) & 0x1) == 0 ? SeasonEnum.WINTER : SeasonEnum.SUMMER;
            headerInfoLast.IsMemoryInitInProgress = ((statusMask >> 2) & 0x1) == 1;
            headerInfoLast.IsIncompleteCrossSectionFlag = ((statusMask >> 1) & 0x1) == 1;
            headerInfoLast.IsOverflowFlagForSliceArray = (statusMask & 0x1) == 1;
            headerInfoLast.DateTime = sDateTime.Value;
            headerInfoLast.IntegrationPeriod = sDurationOfIntegrationPeriod.Value;
            return headerInfoLast;
        }

        #region Пакеты Mercury Три фазы

        public static byte[] MakePacetPowerProfile(in MakePacetPowerProfileArg model)
        {
            List<byte> build = new List<byte>()
            {
                GetDeviceAddress(model.DeviceAddress),
                model.FunctionCode,
                model.Mask
            };
            build.AddRange(BitConverter.GetBytes(model.AddressInMemory).Reverse());
            build.Add(model.CountBytes);
            build.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(build.ToArray())));
            return build.ToArray();
        }

        public static byte[] MakePacetEnergyMonth(MakePacetEnergyMonthArg arg)
        {
            List<byte> build = new List<byte>()
            {
                GetDeviceAddress(arg.DeviceAddress),
                arg.FunctionCode,
                arg.BitMask,
                (byte)arg.Tariff
            };
            build.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(build.ToArray())));
            return build.ToArray();
        }

        public static byte[] MakePacetEnergy(MakePacetEnergyArg arg)
        {
            List<byte> build = new List<byte>();
            build.Add(GetDeviceAddress(arg.DeviceAddress));
            build.Add(arg.FunctionCode);
            switch (arg.PeriodType)
            {
                case VariablePeriodType.Day:
                    build.Add(0x00);
                    break;
                case VariablePeriodType.Monthly:
                    build.Add(0x01);
                    break;
                default:
                    return null;
            }

            build.Add(BCDConverter.ByteToBCD8((byte)arg.Time.Day));
            build.Add(BCDConverter.ByteToBCD8((byte)arg.Time.Month));
            build.Add(BCDConverter.ByteToBCD8((byte)(arg.Time.Year - 2000)));
            build.Add((byte)arg.Tariff);

            build.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(build.ToArray())));
            return build.ToArray();
        }

        #endregion

        #region Парсинг пакетов Mercury Три фазы

        public static (int, List<ArchiveDataModel>) ParsePacetPowerProfile(byte[] pacet, IList<ASlaveVariable> variables, byte count)
        {
            List<ArchiveDataModel> ret = new List<ArchiveDataModel>();
            int shift = 0;
            using (MemoryStream mStream = new MemoryStream(pacet, 1, pacet.Length - LENGTH_SERVICE_DATA))
            {
                using (BinaryReader bReader = new BinaryReader(mStream))
                {
                    shift = (int)mStream.Length / (variables.Sum(r => (r.DataSize)) + 7);
                    while (count-- > 0)
                    {
                        ArchiveDataModel archiveData = new ArchiveDataModel();
                        bReader.ReadByte();//номер тарифа пропускаем так как мы его и наложили.
                        byte[] bufDateTime = bReader.ReadBytes(5);
                        if (bufDateTime.All(r => r == 0))
                        {
                            int bytesCount = variables.Sum(r => (r.DataSize)) + 1;
                            bReader.ReadBytes(bytesCount);
                            continue;
                        }
                        BCDConverter.BCDToByteArray(bufDateTime);
                        archiveData.DateTime = new DateTime(bufDateTime[4] + 2000, bufDateTime[3], bufDateTime[2], bufDateTime[0], bufDateTime[1], 0);
                        archiveData.Period = bReader.ReadByte();
                        for (int n = 0; n < variables.Count; n++)
                        {
                            byte[] bufVars = bReader.ReadBytes(variables[n].DataSize);
                            ASlaveVariable clone = variables[n].Clone() as ASlaveVariable;
                            clone.LoadDataFromBuffer(bufVars, 0, bufVars.Length);
                            archiveData.Variables.Add(clone);
                        }
                        ret.Add(archiveData);
                    }
                    return (shift, ret);
                }
            }
        }

        public static ArchiveDataModel ParsePacetEnergy(SlaveVarArray multiArray, byte[] pacet, DateTime dateTime)
        {
            byte[] body = GetBody(pacet, multiArray.DataSize);
            if (body == null || !multiArray.LoadDataFromBuffer(body, 0, body.Length))
            {
                return null;
            }
            ArchiveDataModel archive = new ArchiveDataModel();
            archive.DateTime = dateTime;
            archive.Variables.AddRange(multiArray.Select(r => r.Clone() as ASlaveVariable));
            return archive;
        }

        #endregion

        public static TransactionResult GetErrorCode(byte code)
        {
            switch (code)
            {
                case 0x00: return TransactionResult.Done;
                case 0x01: return TransactionResult.UndefinedFcodeError;
                case 0x02: return TransactionResult.InternalCounterError;
                case 0x03: return TransactionResult.WrProtectedLvlError;
                case 0x4: return TransactionResult.TimeAdjustmentError;
                case 0x5: return TransactionResult.WrProtectedError;
                default: return TransactionResult.ProtocolException;
            }
        }
    }
}
