/*
 * Maps a 6-channel Modbus slave as signed 16-bit variables. LoadMap places output values at
 * addresses 0 to 5, alarm values at 16 to 21, and one timeout register at 48. Each variable is
 * read with function 3 and written with 0x10, and all share one private init options object with
 * word cells and BE_87654321 byte order. The defaults have the device reached through Modbus RTU
 * over a 9600 baud 8N1 serial link.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public class MY110_224_6YDevice : SlaveDevice
    {
        /// <summary>
        /// Only six channels are mapped, but the fixed block bases below still follow a 16-slot
        /// layout.
        /// </summary>
        public static readonly int NUMBER_CHANNELS = 6;
        #region Объявление переменных

        public SlaveVarInt16[] R_ValuesOutput;

        public SlaveVarInt16[] R_AlarmValueOutput;

        public SlaveVarInt16 MaximumNetworkTimeout;

        private readonly VariableInitOptions InitOptionsWord = new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.BE_87654321);

        #endregion
        protected override void LoadMap()
        {
            uint currBaseAddress = 0;
            // Output channel i is mapped to address i, giving addresses 0 to 5.
            R_ValuesOutput = new SlaveVarInt16[NUMBER_CHANNELS];
            for (int i = 0; i < R_ValuesOutput.Length; i++)
            {
                R_ValuesOutput[i] = new SlaveVarInt16(currBaseAddress, InitOptionsWord, string.Format("Значение на выходе №{0}", i + 1), "%");
                R_ValuesOutput[i].FunctionCodeRead = 3;
                R_ValuesOutput[i].FunctionCodeWrite = 0x10;
                currBaseAddress++;
            }

            // The alarm block starts at a fixed 16 instead of following the six output registers,
            // so addresses 6 to 15 are left unmapped.
            currBaseAddress = 16;
            R_AlarmValueOutput = new SlaveVarInt16[NUMBER_CHANNELS];
            for (int i = 0; i < R_AlarmValueOutput.Length; i++)
            {
                R_AlarmValueOutput[i] = new SlaveVarInt16(currBaseAddress, InitOptionsWord, string.Format("Аварийное значение на выходе №{0}", i + 1), "%");
                R_AlarmValueOutput[i].FunctionCodeRead = 3;
                R_AlarmValueOutput[i].FunctionCodeWrite = 0x10;
                currBaseAddress++;
            }

            // The timeout register is given a fixed address of 48 and a seconds unit, independent
            // of the channel count.
            MaximumNetworkTimeout = new SlaveVarInt16(48, InitOptionsWord, "Максимальный сетевой тайм-аут", "c");
            MaximumNetworkTimeout.FunctionCodeRead = 3;
            MaximumNetworkTimeout.FunctionCodeWrite = 0x10;
        }

        #region Переопределённые методы

        //Значения по-умолчанию
        public override AProtocol GetDefaultProtocol()
        {
            return new ModbusRTUProtocol();
        }

        //Значения по-умолчанию
        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }

        #endregion
    }
}
