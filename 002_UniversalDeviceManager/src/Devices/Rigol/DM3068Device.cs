/*
 * Describes an instrument reached with SCPIProtocol over a 115200-baud serial line with 8 data
 * bits, no parity and one stop bit. LoadMap builds three variables: one float reading of DC
 * current and two commands. Each gets its own function code, 0 for the reading and 1 and 2 for the
 * commands, which keeps the three entries distinct. The fields stay null until LoadMap runs.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Protocol.GPIB;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices.Rigol
{
    [Serializable]
    public class DM3068Device : SlaveDevice
    {
        /// <summary>
        /// Получить данные измеренного постоянного тока
        /// </summary>
        public SlaveVarFloat R_GetCurrentDC = null;

        /// <summary>
        /// Задать диапазон измерения тока.
        /// </summary>
        public SlaveVarCommand R_SetMeasurementRange = null;

        /// <summary>
        /// Запросить еще раз измерение
        /// </summary>
        public SlaveVarCommand R_MeasurementTime = null;

        /// <summary>
        /// Загрузка карты переменных. 
        /// </summary>
        protected override void LoadMap()
        {
            R_GetCurrentDC = new SlaveVarFloat("Значение тока", "ампер");
            // Code 0 is set as a read code, marking this as the value fetched from the instrument.
            R_GetCurrentDC.FunctionCodeRead = 0u;


            R_SetMeasurementRange = new SlaveVarCommand("Установка диапазона измерения");
            // Commands carry FunctionCodeCommand rather than FunctionCodeRead, numbered 1 and 2
            // after the reading's 0.
            R_SetMeasurementRange.FunctionCodeCommand = 1u;


            R_MeasurementTime = new SlaveVarCommand("Установка времени измерения");
            R_MeasurementTime.FunctionCodeCommand = 2u;
        }

        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            // A faster default than the 9600 baud used by the other devices here.
            return new LinkChannelSettingsSerialPort(115200, Parity.None, StopBits.One, 8);
        }

        public override AProtocol GetDefaultProtocol()
        {
            return new SCPIProtocol();
        }
    
    }
}
