using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniversalDeviceManager;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Protocol {
	//https://www.incotexcom.ru/ftp/pc206/pc206-prot.pdf
	public static class ProtocolMercuryOnePhaseUtilits {

		const int LENGTH_HEDER = 5;
		const int LENGTH_ENDER = 2;
		const int LENGTH_SERVICE_DATA = LENGTH_HEDER + LENGTH_ENDER;

		/// <summary>
		/// Пакет начинается с адреса прибора, номера функции, собственно данных, контрольной суммы пакета без учета бит контроля соответствия,
		/// и последним – результирующей контрольной суммой: 5
		/// </summary>
		/// <param name="pacet"></param>
		/// <param name="dataSize"></param>
		/// <returns></returns>
		public static byte[] GetBody(byte[] pacet, int dataSize)
		{
			// Returns null when the packet length is not exactly 7 service bytes plus dataSize.
			if (pacet.Length != LENGTH_SERVICE_DATA + dataSize)
				return null;

			byte[] ret = new byte[dataSize];

			Buffer.BlockCopy(pacet, 5, ret, 0, ret.Length);

			return ret;
		}

		/// <summary>
		/// Формирует пакет 
		/// </summary>
		/// <param name="deviceAddres"> Серийный номер </param>
		/// <param name="func"> Код команды </param>
		/// <param name="n48"> Номер тарифа </param>
		/// <param name="dateTime"> ДАТА </param>
		/// <returns> Пакет </returns>
		public static byte[] MakePacetArchive(uint deviceAddres, byte func, byte n48, DateTime dateTime) {

			var buff = new List<byte>();

			buff.AddRange(
				BitConverter.GetBytes(deviceAddres).Reverse()
			);

			buff.Add(func);

			buff.Add(n48);

			var timeaBuff = new byte[3];

			timeaBuff[0] = BCDConverter.ByteToBCD8((byte)dateTime.Day);
			timeaBuff[1] = BCDConverter.ByteToBCD8((byte)dateTime.Month);
			timeaBuff[2] = BCDConverter.ByteToBCD8((byte)(dateTime.Year - 2000));

			buff.AddRange(timeaBuff);

			buff.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(buff.ToArray())));



			return buff.ToArray();
		}

		/// <summary>
		/// Разобрать пакет со значенем Потребления 
		/// </summary>
		/// <param name="buff"></param>
		/// <param name="variable"></param>
		/// <returns></returns>
		public static ArchiveDataModel ParsePacetEnergy(byte[] buff, IList<ASlaveVariable> variable) {

			var ret = new ArchiveDataModel();
			int x = 0;
			foreach (var item in variable) {

				byte[] temp = new byte[item.DataSize];
				Buffer.BlockCopy(buff, x, temp, 0, temp.Length);

				var c = item.Clone() as ASlaveVariable;
				c.LoadDataFromBuffer(temp, 0, temp.Length);

				ret.Variables.Add(c);


				x += item.DataSize;
			}
			//Если данный тарифа не существует то возвращается 3 байта 0xFF

			var timeBuff = new byte[3];
			Buffer.BlockCopy(buff, x, timeBuff, 0, timeBuff.Length);
			// All three date bytes at 0xFF mean the tariff does not exist, so null is returned and
			// the parsed values are dropped.
			if (timeBuff.All(r => r == 0xFF)) return null;

			for (int i = 0; i < timeBuff.Length; i++) {
				timeBuff[i] = BCDConverter.BCDToByte(timeBuff[i]);
			}

			ret.DateTime = new DateTime(timeBuff[2] + 2000, timeBuff[1], timeBuff[0], 0, 0, 0);

			return ret;
		}


		/// <summary>
		/// Разобрать пакет с архивазпотребелнной акитвной мощности
		/// </summary>
		/// <returns></returns>
		public static List<ArchiveDataModel> ParsePacetActivePower(in PacetActivePowerArg arg)
        {
			var ret = new List<ArchiveDataModel>();

			using (var ms = new MemoryStream(arg.Pacet, 0, arg.Pacet.Length)) {
				using (var br = new BinaryReader(ms)) {

					//Пропуск блоков до начального
					br.ReadBytes(arg.BlockOffsetPosition * 4);

					var blocksLeft = arg.BlockCount;
					var currentTime = arg.DateTime;

					while (blocksLeft-- > 0) {
						var model = new ArchiveDataModel();
						model.DateTime = currentTime;

						// For any other period type the time stays the same, so every block gets
						// the same time stamp.
						if (arg.ArchiveType == VariablePeriodType.HalfAnHour) {
							currentTime = currentTime.AddMinutes(30);
						} else if (arg.ArchiveType == VariablePeriodType.Hour) {
							currentTime = currentTime.AddHours(1);
						} else if (arg.ArchiveType == VariablePeriodType.Day) {
							currentTime = currentTime.AddDays(1);
						}

						for (int x = 0; x < arg.Variables.Count; x++)
						{
							// ReadBytes returns fewer bytes at the end of the stream rather than
							// throwing, so a short packet gives short buffers.
							var valueBuff = br.ReadBytes(arg.Variables[x].DataSize);

							var b = arg.Variables[x].Clone() as ASlaveVariable;
							b.LoadDataFromBuffer(valueBuff, 0, valueBuff.Length);
							model.Variables.Add(b);
						}

						//Пропуск двух служебных байт блока
						br.ReadBytes(2);

						ret.Add(model);
					}

				}
			}

			return ret;
		}

	}
}
