using System;

namespace UniversalDeviceManager.Protocol
{
    /// <summary>
    /// Контрольные суммы протоколов обмена
    /// </summary>
    public static class CRCHash
    {
        /// <summary>
        /// CRC-16/MODBUS (полином 0xA001 отраженный, начальное значение 0xFFFF) всего массива;
        /// в пакет записывается младшим байтом вперед
        /// </summary>
        public static ushort GetCRC16(byte[] data)
        {
            return GetCRCModbus(data, 0, data.Length);
        }

        /// <summary>
        /// CRC-16/MODBUS участка массива. Over a frame that ends with its own CRC the result is 0.
        /// </summary>
        public static ushort GetCRCModbus(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Проверяет пакет, последние два байта которого - CRC16 (младший байт вперед) остальных байт
        /// </summary>
        public static bool CheckCrc16Package(byte[] package)
        {
            if (package == null || package.Length < 3)
                return false;
            return GetCRCModbus(package, 0, package.Length - 2) == BitConverter.ToUInt16(package, package.Length - 2);
        }

        /// <summary>
        /// Контрольная сумма M-Bus: арифметическая сумма байт по модулю 256
        /// </summary>
        public static byte CheckSumCRC(byte[] data, int offset, int count)
        {
            byte sum = 0;
            for (int i = offset; i < offset + count; i++)
            {
                sum += data[i];
            }
            return sum;
        }

        /// <summary>
        /// CRC-16/X-25 (HDLC FCS по ISO/IEC 3309): полином 0x8408 отраженный, начальное значение
        /// и финальный XOR 0xFFFF
        /// </summary>
        public static ushort GetCRC_ISO_IEC_3309(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0x8408) : (ushort)(crc >> 1);
                }
            }
            return (ushort)(crc ^ 0xFFFF);
        }

        /// <summary>
        /// Контрольная сумма запроса КМ-5: один байт, сумма байт запроса по модулю 256.
        /// The code does not show the meter's own algorithm; this is the plainest one-byte sum.
        /// </summary>
        public static byte[] GetCRC_KM5(byte[] data)
        {
            return new[] { CheckSumCRC(data, 0, data.Length) };
        }
    }
}
