namespace UniversalDeviceManager.ByteConvert
{
	using System;

	/// <summary>
	/// Тип упорядоченности байт в слове.
	/// </summary>
	[Serializable]
	public enum ByteOrderType
	{
		/// <summary>
		/// 12345678 - младший байт в младшем разряде
		/// </summary>
		LE_12345678 = 0,
		LE_21436587 = 1,

		/// <summary>
		/// 87654321 - старший байт в младшем разряде
		/// </summary>
		BE_87654321 = 2,
		BE_78563412 = 3,
	}

	/// <summary>
	/// Типы хранения значения
	/// </summary>
	public enum SegmentCellType
	{
		/// <summary>
		/// 0x01 0000 0001
		/// </summary>
		Bit = 257,

		/// <summary>
		/// 0x08 0000 1000
		/// </summary>
		Byte = 264,

		/// <summary>
		/// 0x10 0001 0000
		/// </summary>
		Word = 528,

		/// <summary>
		/// 0x20 0010 0000
		/// </summary>
		DWord = 1056
	}

	/// <summary>
	/// Byte Order for ModBus
	/// </summary>
	public enum BytesOrder : uint
	{
		/// <summary>
		/// Each hex digit names a byte index, read from the lowest digit up. LE4_1234 = 0x3210
		/// keeps bytes 0..3 in their natural places.
		/// </summary>
		LE2_12 = 0x10,
		BE2_21 = 0x01,

		LE3_123 = 0x210,
		LE3_213 = 0x201,
		BE3_321 = 0x012,
		BE3_312 = 0x102,

		LE4_1234 = 0x3210,
		LE4_2143 = 0x2301,
		BE4_4321 = 0x0123,
		BE4_3412 = 0x1032,

		LE6_123456 = 0x543210,
		LE6_214365 = 0x452301,
		BE6_654321 = 0x012345,
		BE6_563412 = 0x103254,

		LE8_12345678 = 0x76543210,
		LE8_21436587 = 0x67452301,
		BE8_87654321 = 0x01234567,
		BE8_78563412 = 0x10325476
	}

	/// <summary>
	/// This type is serializable and its byte order is readonly, so options cannot change after
	/// construction.
	/// </summary>
	[Serializable]
	public class VariableInitOptions
	{
		/// <summary>
		/// Порядок байт для вариативного слова
		/// </summary>
		public readonly ByteOrderType ByteOrder;

		/// <summary>
		/// Получение маски для типа ввода-вывода
		/// </summary>
		/// <param name="sizeBits"> в битах </param>
		/// <param name="type"> см. <see cref="ByteOrderType"/> </param>
		/// <exception cref="NotImplementedException"> Неизвестный тип, или не правильный параметр </exception>
		public static BytesOrder GetMaskBytesOrder(uint sizeBits, ByteOrderType type)
		{
			// Only the sizes 16, 24, 32, 48 and 64 bits are mapped. Any other size, or an unmapped
			// type, reaches the throw below.
			switch (sizeBits)
			{
				case 16:
					// With two bytes there are only two possible orders. LE_12345678 and
					// BE_78563412 both keep the byte order; the other two swap the bytes.
					switch (type)
					{
						case ByteOrderType.LE_12345678:
						case ByteOrderType.BE_78563412:
							return BytesOrder.LE2_12;

						case ByteOrderType.LE_21436587:
						case ByteOrderType.BE_87654321:
							return BytesOrder.BE2_21;
					}

					break;

				case 24:
					switch (type)
					{
						case ByteOrderType.LE_12345678:
							return BytesOrder.LE3_123;

						case ByteOrderType.LE_21436587:
							return BytesOrder.LE3_213;

						case ByteOrderType.BE_87654321:
							return BytesOrder.BE3_321;

						case ByteOrderType.BE_78563412:
							return BytesOrder.BE3_312;
					}

					break;

				case 32:
					switch (type)
					{
						case ByteOrderType.LE_12345678:
							return BytesOrder.LE4_1234;

						case ByteOrderType.LE_21436587:
							return BytesOrder.LE4_2143;

						case ByteOrderType.BE_87654321:
							return BytesOrder.BE4_4321;

						case ByteOrderType.BE_78563412:
							return BytesOrder.BE4_3412;
					}

					break;

				case 48:
					switch (type)
					{
						case ByteOrderType.LE_12345678:
							return BytesOrder.LE6_123456;

						case ByteOrderType.LE_21436587:
							return BytesOrder.LE6_214365;

						case ByteOrderType.BE_87654321:
							return BytesOrder.BE6_654321;

						case ByteOrderType.BE_78563412:
							return BytesOrder.BE6_563412;
					}

					break;

				case 64:
					switch (type)
					{
						case ByteOrderType.LE_12345678:
							return BytesOrder.LE8_12345678;

						case ByteOrderType.LE_21436587:
							return BytesOrder.LE8_21436587;

						case ByteOrderType.BE_87654321:
							return BytesOrder.BE8_87654321;

						case ByteOrderType.BE_78563412:
							return BytesOrder.BE8_78563412;
					}

					break;
			}

			throw new NotImplementedException($"Маска порядка байт для sizeof({sizeBits})");
		}

		public static VariableInitOptions Create(ByteOrderType byteOrder)
		{
			return new VariableInitOptions(byteOrder);
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="byteOrder"> Упорядоченность байт </param>
		public VariableInitOptions(ByteOrderType byteOrder)
		{
			this.ByteOrder = byteOrder;
		}
	}

	/// <summary>
	/// Описывает свойства переменных для протокола ModBus
	/// </summary>
	[Serializable]
	public class ModBusSlaveVariableInitOptions : VariableInitOptions
	{
		/// <summary>
		/// Тип хранения переменной
		/// </summary>
		public readonly SegmentCellType CellStoreType;

		/// <summary>
		/// The cell type is fixed at construction. Its low byte holds the width in bits, for
		/// example Word = 0x210 means 16 bits.
		/// </summary>
		public ModBusSlaveVariableInitOptions(
			SegmentCellType cellStoreType, ByteOrderType byteOrder)
			: base(byteOrder)
		{
			this.CellStoreType = cellStoreType;
		}
	}
}
