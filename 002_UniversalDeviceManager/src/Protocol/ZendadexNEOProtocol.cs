/*
 * Builds request packets and parses replies for a binary protocol whose frame is the device serial
 * number in BCD (4 bytes), a function code at index 4, a byte at index 5 giving the whole packet
 * length, the payload, 2 random bytes and a CRC16 over everything before it. The static utility
 * class frames archive requests, splits archive replies into cloned variables and maps device
 * error codes. The protocol class frames reads, writes and command 14 the same way. An error reply
 * has 0 at index 4 and its error code at index 6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol {
	/// <summary>
	/// Вспомогательные мотоды для протокола 
	/// </summary>
	public static class ZendadexNEOProtocolUtilites {

		/// <summary>
		/// Upper bound on a received message; CheckMessageOverflow treats anything longer as
		/// overflowing.
		/// </summary>
		internal const int LENGTH_MESS_MAX = 256;
		/// <summary>
		/// Header is serial number, function code and length byte; the trailer is the 2 random
		/// bytes plus the CRC16, and together they make the 10 service bytes.
		/// </summary>
		internal const int LENGTH_HEDER = 6;
		internal const int LENGTH_ENDER = 4;
		internal const int LENGTH_SERVICE_DATA = 10;
		/// <summary>
		/// Length of the archive request body from GetUsefulDataForUpdate: 4 mask bytes, 2
		/// archive-type bytes and two 6-byte timestamps.
		/// </summary>
		internal const int USEFUL_DATA_SIZE = 18;

		/// <summary>
		/// A wire date is year within the century, month, day, hour, minute and second;
		/// ConvertDateTimeToDateTimeInternal widens it to 7 bytes.
		/// </summary>
		internal const int DEVICE_TIME_SIZE_IN_BYTES = 6;

		

		/// <summary>
		/// Appends clones of aSlave to the caller's list without clearing it first, and returns
		/// Done, ProtocolError or a mapped device error.
		/// </summary>
		public static TransactionResult ParsePacketArchive(IList<ASlaveVariable> variable, ASlaveVariable aSlave, ref int trNumber, byte[] loc_SndBuf, int sendedBytes, byte[] loc_RcvBuf, int readedBytes) {
			var ret = TransactionResult.Done;

			if (readedBytes < 5 || readedBytes > loc_RcvBuf.Length)
				return TransactionResult.ProtocolError;

			//Обрабатываем ошибочный ответ
			if (loc_RcvBuf[4] == 0) {
				// Without a byte at index 6 an error reply carries no code, so it becomes
				// ProtocolError.
				ret = readedBytes > 6 ? GetErrorCode(loc_RcvBuf[6]) : TransactionResult.ProtocolError;
				return ret;
			}

			//Если нет ошибочного ответа
			if (ret == TransactionResult.Done) {

				if (readedBytes < LENGTH_SERVICE_DATA)
					return TransactionResult.ProtocolError;

				// The payload leaves out the 10 service bytes and is copied from just after the
				// 6-byte header.
				var data = new byte[readedBytes - LENGTH_SERVICE_DATA];

				Buffer.BlockCopy(loc_RcvBuf, 6, data, 0, readedBytes - LENGTH_SERVICE_DATA);

				// Records are read from payload offset 10 onward, each aSlave.DataSize bytes,
				// until a whole record no longer fits. A 30-byte payload with 4-byte records
				// yields records at 10, 14, 18, 22 and 26, and any partial tail is ignored.
				for (int i = LENGTH_SERVICE_DATA; i + aSlave.DataSize <= data.Length; i += aSlave.DataSize) {
					var h = (ASlaveVariable)aSlave.Clone();
					var temp = new byte[aSlave.DataSize];
					Buffer.BlockCopy(data, i, temp, 0, temp.Length);
					h.LoadDataFromBuffer(temp, 0, temp.Length);
					variable.Add(h);
				}
			}
			return ret;
		}


		/// <summary>
		/// The archive request body is 18 bytes, so both the length byte and the returned size are
		/// 18 + 10 = 28.
		/// </summary>
		public static int MakePacketArchive(in MakeReadArchiveCmdArg arg, byte[] sndBuf) {
			//Собрать полезные данные
			var usefulData = GetUsefulDataForUpdate((byte)arg.ArchiveType, arg.Mask, arg.StartTime, arg.EndTime);

			//Собираем пакет
			var serialNumber = uint.Parse(arg.Device.SerialNumber);
			var data = new List<byte>();
			// The decimal serial text is BCD-encoded and only its low 32 bits are kept. Reversing
			// the first four bytes puts the most significant byte first on a little-endian
			// machine, and uint.Parse throws on non-numeric serial text.
			var sn = BitConverter.GetBytes((uint)BCDConverter.UInt32ToUInt64Bcd(serialNumber));
			data.AddRange(sn);
			data.Reverse(0, 4);
			data.Add((byte)arg.FunctionCode);
			data.Add((byte)(usefulData.Length + LENGTH_SERVICE_DATA));
			data.AddRange(usefulData);
			// The 2 random bytes come before the CRC, so the CRC also covers them.
			data.AddRange(BitConverter.GetBytes((ushort)new Random().Next(65536)));
			data.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(data.ToArray())));
			//Записать в исходящий буфер
			Buffer.BlockCopy(data.ToArray(), 0, sndBuf, 0, data.Count());

			return data.Count;
		}

		/// <summary>
		///  Получить ошибку выполнения
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public static TransactionResult GetErrorCode(byte code) {
			// Codes 1 to 8 and 0x0A map to specific results, and any other code, 0x09 included,
			// becomes Undefined; where default sits in the switch does not affect matching.
			switch (code) {
				case 0x01: return (TransactionResult.UndefinedFcodeError);
				case 0x02: return (TransactionResult.RequestBitmaskError);
				case 0x03: return (TransactionResult.RequestLengthError);

				default:
					return TransactionResult.Undefined;
				case 0x04: return (TransactionResult.ParamMissingError);
				case 0x05: return (TransactionResult.WrProtectedError);
				case 0x06: return (TransactionResult.ParamIntervalError);
				case 0x07: return (TransactionResult.ArchTypeMissingError);
				case 0x08: return (TransactionResult.TooManyDataError);

				case 0x0A: return (TransactionResult.MemoryError);
			}
		}

		/// <summary>
		///  Текущие полезные данные для запроса
		/// </summary>
		/// <param name="archiveType"></param>
		/// <param name="maskChannel"></param>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		/// <returns></returns>
		public static byte[] GetUsefulDataForUpdate(short archiveType, uint maskChannel, DateTime startTime, DateTime endTime) {
			// Fields are raw binary, not BCD. The mask and archive type follow BitConverter byte
			// order, and years keep only their last two digits, so 2024 becomes 24.
			var ret = new byte[USEFUL_DATA_SIZE];

			var tBuff = BitConverter.GetBytes(maskChannel);
			ret[0] = tBuff[0];
			ret[1] = tBuff[1];
			ret[2] = tBuff[2];
			ret[3] = tBuff[3];

			tBuff = BitConverter.GetBytes((ushort)archiveType);
			ret[4] = tBuff[0];
			ret[5] = tBuff[1];

			ret[6] = (byte)(startTime.Year % 100);
			ret[7] = (byte)startTime.Month;
			ret[8] = (byte)startTime.Day;
			ret[9] = (byte)startTime.Hour;
			ret[10] = (byte)startTime.Minute;
			ret[11] = (byte)startTime.Second;

			ret[12] = (byte)(endTime.Year % 100);
			ret[13] = (byte)endTime.Month;
			ret[14] = (byte)endTime.Day;
			ret[15] = (byte)endTime.Hour;
			ret[16] = (byte)endTime.Minute;
			ret[17] = (byte)endTime.Second;

			return ret;
		}
	}


	/// <summary>
	/// Parsers here judge a reply by the function code and length byte of the request, so they must
	/// get the same sndBuf that was sent.
	/// </summary>
	[Serializable]
	public class ZendadexNEOProtocol : AProtocol
	{
		/// <summary>
		/// Формирует пакет на запись 
		/// </summary>
		/// <param name="device">Подключенное устройство</param>
		/// <param name="variable">Передаваемая переменная</param>
		/// <param name="sndBuf"></param>
		public override int MakePacketCommand(SlaveDevice device, ASlaveCommand variable, byte[] param, byte[] sndBuf) {
			// Only command 14 is framed here, and every other code goes to the base
			// implementation.
			if (variable.FunctionCodeCommand != 14) {
				return base.MakePacketCommand(device, variable, param, sndBuf);
			}

			var sn = uint.Parse(device.SerialNumber);

			var data = new List<byte>();
			var serialNumber = BitConverter.GetBytes((uint)BCDConverter.UInt32ToUInt64Bcd(sn));
			data.AddRange(serialNumber);
			data.Reverse(0, 4);
			data.Add((byte)variable.FunctionCodeCommand);
			// The length byte counts the whole packet, so a 6-byte param gives 16.
			data.Add((byte)(param.Length + ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA));
			data.AddRange(param);
			data.AddRange(BitConverter.GetBytes((ushort)new Random().Next(65536)));
			data.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(data.ToArray())));
			Buffer.BlockCopy(data.ToArray(), 0, sndBuf, 0, data.Count());

			return data.Count;
		}

		public override TransactionResult ParsePacketCommand(ASlaveCommand variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes) {
			//проверка функции
			if (variable.FunctionCodeCommand != 14) {
				return base.ParsePacketCommand(variable, ref trNumber, sndBuf, sendedBytes, locRcvBuf, readedBytes);
			}

			if (readedBytes == 0)
				return TransactionResult.NoAnswer;

			// Failure is a reply under 4 bytes to a request other than function 4, or a 0 at index
			// 4 of the reply. The variable is then marked unloaded and keeps the error as its last
			// result.
			if ((readedBytes < 4 && sndBuf[4] != 4) || locRcvBuf[4] == 0) {
				var ret = readedBytes > 6 ? ZendadexNEOProtocolUtilites.GetErrorCode(locRcvBuf[6]) : TransactionResult.ProtocolError;
				variable.IsLoaded = false;
				variable.LastTransactionResult = ret;
				return ret;
			}

			return TransactionResult.Done;
		}

		/// <summary>
		/// Формирует пакет для запроса переменной 
		/// </summary>
		/// <param name="device">Подключенное устройство</param>
		/// <param name="variable">Переменная</param>
		/// <param name="sndBuf"></param>
		public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf) {
			// A null mask is sent as zero. Function 10 sends only the low 16 bits, and function 4
			// sends no parameter at all, so its request is 10 bytes with length byte 10;
			// Convert.ToByte throws for codes above 255.
			var param = arg.Variable.Mask ?? 0;
			var functionCode = Convert.ToByte(arg.Variable.FunctionCodeRead);
			var paramBuffer = BitConverter.GetBytes(param);
			if (functionCode == 10) {
				paramBuffer = BitConverter.GetBytes((ushort)param);
			}

			//Для запроса последней даты
			if (functionCode == 4) {
				paramBuffer = new byte[0];
			}

			var sn = uint.Parse(arg.Device.SerialNumber);

			var data = new List<byte>();
			var serialNumber = BitConverter.GetBytes((uint)BCDConverter.UInt32ToUInt64Bcd(sn));
			data.AddRange(serialNumber);
			data.Reverse(0, 4);
			data.Add(functionCode);
			data.Add((byte)(paramBuffer.Length + ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA));
			data.AddRange(paramBuffer);
			data.AddRange(BitConverter.GetBytes((ushort)new Random().Next(65536)));
			data.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(data.ToArray())));
			Buffer.BlockCopy(data.ToArray(), 0, sndBuf, 0, data.Count());
			return data.Count;
		}

		/// <summary>
		/// Index 4 of sndBuf selects how the reply is read: date handling for 5 and 4, write
		/// acknowledgement for 3, 11, 8 and 14, or a plain read. Any exception, such as indexing
		/// past a short buffer, becomes ProtocolError.
		/// </summary>
		public override TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes) {
			try {
				if (readedBytes == 0) return TransactionResult.NoAnswer;

				var loc_rcvBuf = new byte[readedBytes];
				Buffer.BlockCopy(locRcvBuf, 0, loc_rcvBuf, 0, loc_rcvBuf.Length);

				// A reply failing the CRC check returns DataError before any field is read.
				if (!CRCHash.CheckCrc16Package(loc_rcvBuf)) return TransactionResult.DataError;

				//Если длинна первого сообщения меньше длинны отправленного
				//и код ответа не 0x04
				if ((readedBytes < 4 && sndBuf[4] != 4) || (loc_rcvBuf[4] == 0)) {
					var ret = readedBytes > 6
						? ZendadexNEOProtocolUtilites.GetErrorCode(loc_rcvBuf[6])
						: TransactionResult.ProtocolError;

					variable.IsLoaded = false;
					variable.LastTransactionResult = ret;

					return ret;
				}

				// A reply that is longer than its length byte, or longer than 256 bytes, and still
				// passes CheckMessageValidation is reported as ProtocolException.
				if (CheckMessageOverflow(loc_rcvBuf) && CheckMessageValidation(loc_rcvBuf)) {
					//протокольное исключение
					return TransactionResult.ProtocolException;
				}

				// A reply longer than its length byte that gets this far returns ProtocolError, so
				// past this point index 5 is at least the received count.
				if (loc_rcvBuf.Length < ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA || loc_rcvBuf[5] < loc_rcvBuf.Length)
					return TransactionResult.ProtocolError;

				// The payload array is sized from the length byte but filled from the received
				// count, so when the length byte is larger the extra tail stays zero.
				var data = new byte[loc_rcvBuf[5] - ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA];

				Buffer.BlockCopy(loc_rcvBuf, 6, data, 0, loc_rcvBuf.Length - ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA);


				//Если была отправлена дата то ответ от сервера нужно преобразовать
				//в корректный формат даты
				if (sndBuf[4] == 5) {
					var tmpArr = new byte[ZendadexNEOProtocolUtilites.DEVICE_TIME_SIZE_IN_BYTES];
					Buffer.BlockCopy(sndBuf, 6, tmpArr, 0, tmpArr.Length);
					data = ConvertDateTimeToDateTimeInternal(tmpArr);
				}

				//Проверяем, что записываем
				if (sndBuf[4] == 3
						|| sndBuf[4] == 11
						|| sndBuf[4] == 8
						|| sndBuf[4] == 14
						) {
					// A write acknowledgement must echo the mask as 2 or 4 bytes; any other
					// payload length is BadAnswer.
					if (data.Length != 2 && data.Length != 4)
						return TransactionResult.BadAnswer;

					if (data.Length == 2) {
						// An all-zero 2-byte echo counts as success. Function 14 then loads
						// nothing; otherwise the variable is loaded from the value part of the
						// sent packet after its 2-byte mask, so length byte 20 gives 20 − 10 − 2 =
						// 8 bytes copied from sndBuf offset 8.
						if (data.All(x => x == 0)) // nacknowledge i need mask as two bytes, but in answer i have only data
						{
							if (sndBuf[4] == 14) {
								return TransactionResult.Done;
							}

							var protocolOffset = 2;
							data = new byte[sndBuf[5] - ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA - protocolOffset];
							Buffer.BlockCopy(sndBuf, 6 + protocolOffset, data, 0, data.Length);
							return variable.LoadDataFromBuffer(data, 0, data.Length) ? TransactionResult.Done : TransactionResult.BadAnswer;
						}
					}

					//Если 2 байта вернулись но маска не совпала 
					if (data.Length == 2) {
						// A nonzero 2-byte echo is reported as WrProtectedError.
						return TransactionResult.WrProtectedError;
					}

					//Для записи Цены нельзя проверить данные , так как у одной переменной несколько параметров
					if (data.Length == 4 && sndBuf[4] == 14
						&& sendedBytes > 22 // длинна пакета цены всегда больше 22 байт
						) {
						// A function-14 packet over 22 bytes is accepted on any 4-byte echo,
						// without comparing the mask.
						return TransactionResult.Done;
					}

					//4-бейтная маска приходит, works , check
					if ((data.Length == 4) && (BitConverter.ToUInt32(data, 0) == variable.Mask)) {

						// Reached only when the 4-byte echo equals the variable's Mask; a null
						// Mask never matches.
						if (sndBuf[4] == 14) {
							return TransactionResult.Done;
						}

						// Same as the 2-byte case but skips a 4-byte mask: length byte 22 leaves
						// 22 − 10 − 4 = 8 value bytes from sndBuf offset 10.
						var protocolOffset = 4;
						data = new byte[sndBuf[5] - ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA - protocolOffset];
						Buffer.BlockCopy(sndBuf, 6 + protocolOffset, data, 0, data.Length);
						var ret = variable.LoadDataFromBuffer(data, 0, data.Length);
						
						return ret ? TransactionResult.Done : TransactionResult.BadAnswer;
					}

					return TransactionResult.BadAnswer;
				}

				// A reply to function 4 carries a 6-byte wire date, which is widened to the 7-byte
				// internal form before loading.
				if (sndBuf[4] == 4) {
					data = ConvertDateTimeToDateTimeInternal(data);
				}

				var result = variable.LoadDataFromBuffer(data, 0, data.Length) ? TransactionResult.Done : TransactionResult.BadAnswer;
				return result;
			} catch (Exception)
			{
				return TransactionResult.ProtocolError;
			}
		}

		/// <summary>
		/// The mask goes into the packet only when one of its bytes is nonzero, and only then does
		/// the length byte count it. A nonzero 4-byte mask with a 5-byte value padded to 8 gives 4
		/// + 8 + 10 = 22.
		/// </summary>
		public override int MakePacketWrite(SlaveDevice device, ASlaveVariable variable, byte[] sndBuf, byte[] writeBuff) {
			//Когда что то нужно записать то не нужно проверять возвращаемую
			//маску, но нужно проверять возвращаемые операнды 
			var functionCode = Convert.ToByte(variable.FunctionCodeWrite);
			var param = variable.Mask ?? 0;
			var paramBuffer = BitConverter.GetBytes(param);

			//Если функция подразумевает запись в закрытый параметр
			if (functionCode == 11) {
				// Function 11 sends only the low 16 bits of the mask.
				paramBuffer = BitConverter.GetBytes((ushort)param);
			}

			// Function 5 sends no mask, so writeBuff starts right after the header at offset 6,
			// which is where ParsePacket reads the sent date back.
			if (functionCode == 5) {
				paramBuffer = new byte[0];
			} else
				//Размер передаваемых данных должен быть либо 2 либо 4 байта,
				//Иначе весы вернут ошибочное сообщение
				//Если нужно записать задание для программирования расхода то пропускаем данную проверку
				if (paramBuffer.FirstOrDefault(r => r != 0) != 0 && functionCode != 3) {
					// With a nonzero mask and any function except 3, the value is zero-padded to 8
					// or 16 bytes.
					writeBuff = ZendadexNEOProtocol.CheckSizeBuffer(writeBuff);
				}

			var sn = uint.Parse(device.SerialNumber);

			var data = new List<byte>();
			var serialNumber = BitConverter.GetBytes((uint)BCDConverter.UInt32ToUInt64Bcd(sn));
			data.AddRange(serialNumber);
			data.Reverse(0, 4);
			data.Add(functionCode);
			if (paramBuffer.FirstOrDefault(r => r != 0) != 0) {
				data.Add((byte)(paramBuffer.Length + writeBuff.Length + ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA));
				data.AddRange(paramBuffer);
			} else {
				data.Add((byte)(writeBuff.Length + ZendadexNEOProtocolUtilites.LENGTH_SERVICE_DATA));
			}

			data.AddRange(writeBuff);
			data.AddRange(BitConverter.GetBytes((ushort)new Random().Next(65536)));
			data.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(data.ToArray())));
			Buffer.BlockCopy(data.ToArray(), 0, sndBuf, 0, data.Count());

			return data.Count;
		}

		public override int GetLastDataBlockSize(byte[] sndbuf, byte[] rcvbuf, int firstReadedDataSize) {
			// Remaining size is the reply's length byte minus what was already read, with
			// firstReadedDataSize truncated to a byte first; 200 and 64 give 136.
			return rcvbuf[5] - (byte)firstReadedDataSize;
		}

		public override byte[] GetUsefulDataForSend(DateTime dateTime) {
			// Yields the 6-byte wire date, so 2024-03-05 12:30:00 becomes 24, 3, 5, 12, 30, 0.
			return new byte[] {
				(byte)(dateTime.Year % 2000),
				(byte)dateTime.Month,
				(byte)dateTime.Day,
				(byte)dateTime.Hour,
				(byte)dateTime.Minute,
				(byte)dateTime.Second
			};
		}

		/// <summary>
		/// Позиция размра пакета в сформированном пакете
		/// </summary>
		/// <returns></returns>
		public override int GetPositionPackageSize() => 6;


		/// <summary>
		/// Accepts a message of at least 10 bytes whose last 2 bytes, read in BitConverter order,
		/// equal the CRC16 of all earlier bytes. When the length byte disagrees with the actual
		/// size, the first four bytes must also match a fixed pattern.
		/// </summary>
		static bool CheckMessageValidation(byte[] data) {
			if (data.Length < 10)
				return false;

			if (data.Length != data[5]) {

				if (data[0] != 0xf0 || data[1] != 0x0f || data[2] != 0x0f || data[3] != 0xf0)
					return false;
			}


			var crc = BitConverter.ToUInt16(data, data.Length - 2);

			var tmp = new byte[data.Length - 2];

			Array.Copy(data, tmp, tmp.Length);

			var tmpCrc = CRCHash.GetCRC16(tmp);

			if (crc != tmpCrc)
				return false;

			return true;
		}

		/// <summary>
		/// A message overflows when it is longer than its own length byte or than LENGTH_MESS_MAX;
		/// a message under 6 bytes has no length byte and never counts.
		/// </summary>
		static bool CheckMessageOverflow(byte[] data) {
			if (data.Length < 6)
				return false;

			if (data.Length > data[5])
				return true;

			if (data.Length > ZendadexNEOProtocolUtilites.LENGTH_MESS_MAX)
				return true;

			return false;
		}

		/// <summary>
		/// Values under 8 bytes are zero-padded to 8, values of 9 to 15 bytes to 16, and longer
		/// values pass unchanged: 5 gives 8, 12 gives 16 and 20 stays 20.
		/// </summary>
		public static byte[] CheckSizeBuffer(byte[] buffer) {
			if (buffer.Length == 8 || buffer.Length == 16)
				return buffer;

			if (buffer.Length < 8) {
				var temp8 = new byte[8];
				Buffer.BlockCopy(buffer, 0, temp8, 0, buffer.Length);
				return temp8;
			}

			if (buffer.Length < 16) {
				var temp16 = new byte[16];
				Buffer.BlockCopy(buffer, 0, temp16, 0, buffer.Length);
				return temp16;
			}

			return buffer;
		}

		/// <summary>
		/// Конвертирует дату ихз формата хранения протокола в внутренний формат
		/// </summary>
		/// <param name="dateTimeProtocol"></param>
		/// <returns></returns>
		byte[] ConvertDateTimeToDateTimeInternal(byte[] dateTimeProtocol)
		{
			// The year becomes value + 2000 as 2 bytes in BitConverter order, followed by month,
			// day, hour, minute and second unchanged; 24 becomes 2024, stored as 0xE8 0x07 on
			// little-endian. Input shorter than 6 bytes throws.
			var ret = new byte[7];

			var tunBuff = BitConverter.GetBytes((short)(dateTimeProtocol[0] + 2000));
			ret[0] = tunBuff[0];
			ret[1] = tunBuff[1];
			ret[2] = dateTimeProtocol[1];
			ret[3] = dateTimeProtocol[2];
			ret[4] = dateTimeProtocol[3];
			ret[5] = dateTimeProtocol[4];
			ret[6] = dateTimeProtocol[5];

			return ret;
		}
	}
}
