/*
 * Holds a preamble byte sequence with its placement type and provides static helpers for working
 * with raw packet buffers. CreatePreamble fills an array with one repeated byte. InsertPreamble
 * shifts a packet right inside its own buffer and writes the preamble in front of it.
 * RemovePreamble shifts the buffer left to drop a leading preamble.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public class PreambleModel
    {
        /// <summary>
        /// Преамбула
        /// </summary>
        public byte[] Preamble;

        /// <summary>
        /// Тип преамбулы
        /// </summary>
        public PreambleEnum PreambleType;

        /// <summary>
        /// This throws if Preamble has been set to null, since it reads the array's Length
        /// directly.
        /// </summary>
        public int Length => Preamble.Length;

        /// <summary>
        /// Starts with an empty preamble and type NON, so Length is 0.
        /// </summary>
        public PreambleModel()
        {
            Preamble = new byte[0];
            PreambleType = PreambleEnum.NON;
        }
        /// <summary>
        /// For example, chars 0xFF with count 3 gives a three-byte preamble of 0xFF bytes.
        /// </summary>
        public PreambleModel(byte chars, int count, PreambleEnum type)
        {
            Preamble = CreatePreamble(chars, count);
            PreambleType = type;
        }

        /// <summary>
        /// Returns the new packet length. The buffer must hold pacetCount plus the preamble length;
        /// otherwise the last BlockCopy throws ArgumentException. Example: a 2-byte preamble and a
        /// 5-byte packet move the packet to offsets 2 to 6 and return 7. The packet is copied aside
        /// first because the preamble write would overwrite its leading bytes.
        /// </summary>
        public static int InsertPreamble(byte[] preamble, byte[] pacet, int pacetCount)
        {
            //Сохраняем пакет
            byte[] copyPacket = new byte[pacetCount];
            Buffer.BlockCopy(pacet, 0, copyPacket, 0, copyPacket.Length);

            //Вставляем преамбулу
            Buffer.BlockCopy(preamble, 0, pacet, 0, preamble.Length);

            //Вставляем пакет обратно
            Buffer.BlockCopy(copyPacket, 0, pacet, preamble.Length, copyPacket.Length);

            return pacetCount + preamble.Length;
        }

        /// <summary>
        /// Moves everything after the first preambleCount bytes to the start of the same buffer,
        /// working over the full array length rather than a packet count. The last preambleCount
        /// bytes keep their old contents.
        /// </summary>
        public static void RemovePreamble(int preambleCount, byte[] pacet)
        {
            Buffer.BlockCopy(pacet, preambleCount, pacet, 0, pacet.Length - preambleCount);
        }

        public static byte[] CreatePreamble(byte chars, int count)
        {
            // A count of 0 gives an empty array, and a negative count makes the array allocation
            // throw OverflowException.
            return new byte[count].Select(r => chars).ToArray();
        }

        /// <summary>
        /// The Description texts give display labels for the types: absent, before the packet, and
        /// included in the packet.
        /// </summary>
        public enum PreambleEnum : byte
        {
            [Description("Отсутствует")]
            NON = 0,

            [Description("Перед пактом")]
            BEFORE = 1,

            [Description("Включён в пакет")]
            INCLUDES = 2,
        }
    }
}
