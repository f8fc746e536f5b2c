/*
 * Describes a 16-channel Modbus slave as a register map. LoadMap builds three arrays of unsigned
 * 16-bit variables (output values, alarm values and PWM periods) in blocks based at addresses 0,
 * 16 and 32. It then adds single registers at 48 and 50, and sixteen boolean cells at addresses 0
 * to 15. Every word variable shares one init options object that uses word cells and BE_87654321
 * byte order. The two default methods have the device reached over Modbus RTU on a 9600 baud, 8
 * data bit, no parity, one stop bit serial link.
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
    public class MY110_224_16PDevice : SlaveDevice
    {
        /// <summary>
        /// Sets the length of every per-channel array built in LoadMap. Each block's bases sit 16
        /// apart, so a value above 16 would make the first block reach into the alarm block's
        /// addresses.
        /// </summary>
        public static readonly int NUMBER_CHANNELS = 16;
        #region Объявление переменных

        /// <summary>
        /// One variable per channel, at addresses 0 to 15, with a percent unit.
        /// </summary>
        public SlaveVarUInt16[] R_ValuesOutput;

        public SlaveVarUInt16[] R_AlarmValueOutput;

        public SlaveVarUInt16[] R_PWMPeriodOutput;

        public SlaveVarUInt16 MaximumNetworkTimeout;

        public SlaveVarUInt16 BitMaskValuesOutputs;

        public SlaveVarBool[] CellValuesInput;

        /// <summary>
        /// Shared by every variable created in LoadMap, so changing its cell type or byte order
        /// changes how all of them are encoded.
        /// </summary>
        public readonly VariableInitOptions InitOptionsWord = new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.BE_87654321);

        #endregion
        
        protected override void LoadMap()
        {
            // The running address rises by one per channel, so channel i of this block lands at
            // address i.
            uint currBaseAddress = 0;
            R_ValuesOutput = new SlaveVarUInt16[NUMBER_CHANNELS];
            for (int i = 0; i < R_ValuesOutput.Length; i++)
            {
                R_ValuesOutput[i] = new SlaveVarUInt16(currBaseAddress, InitOptionsWord, string.Format("Значение на выходе №{0}", i + 1), "%");
                // Modbus function 3 reads holding registers and 0x10 writes multiple registers;
                // the alarm and PWM blocks use the same pair.
                R_ValuesOutput[i].FunctionCodeRead = 3;
                R_ValuesOutput[i].FunctionCodeWrite = 0x10;
                currBaseAddress++;
            }

            // The block base is set explicitly rather than taken from the counter. This keeps the
            // alarm block at 16 whatever NUMBER_CHANNELS is.
            currBaseAddress = 16;
            R_AlarmValueOutput = new SlaveVarUInt16[NUMBER_CHANNELS];
            for (int i = 0; i < R_AlarmValueOutput.Length; i++)
            {
                R_AlarmValueOutput[i] = new SlaveVarUInt16(currBaseAddress, InitOptionsWord, string.Format("Аварийное значение на выходе №{0}", i + 1), "%");
                R_AlarmValueOutput[i].FunctionCodeRead = 3;
                R_AlarmValueOutput[i].FunctionCodeWrite = 0x10;
                currBaseAddress++;
            }

            // PWM periods occupy 32 to 47, which ends just below the timeout register at 48.
            currBaseAddress = 32;
            R_PWMPeriodOutput = new SlaveVarUInt16[NUMBER_CHANNELS];
            for (int i = 0; i < R_PWMPeriodOutput.Length; i++)
            {
                R_PWMPeriodOutput[i] = new SlaveVarUInt16(currBaseAddress, InitOptionsWord, string.Format("Аварийное значение на выходе №{0}", i + 1), "c");
                R_PWMPeriodOutput[i].FunctionCodeRead = 3;
                R_PWMPeriodOutput[i].FunctionCodeWrite = 0x10;
                currBaseAddress++;
            }

            MaximumNetworkTimeout = new SlaveVarUInt16(48, InitOptionsWord, "Максимальный сетевой тайм-аут", "c");
            MaximumNetworkTimeout.FunctionCodeRead = 3;
            MaximumNetworkTimeout.FunctionCodeWrite = 0x10;

            BitMaskValuesOutputs = new SlaveVarUInt16(50, InitOptionsWord, "Битовая маска значений выходов");
            // Read with function 4, which reads input registers, unlike every other word variable
            // here, which is read with 3.
            BitMaskValuesOutputs.FunctionCodeRead = 4;
            BitMaskValuesOutputs.FunctionCodeWrite = 0x10;

            // The counter restarts at 0 because these cells are written with 0x0F, the Modbus
            // write-multiple-coils function, which addresses coils separately from registers. No
            // read function code is set on them here.
            currBaseAddress = 0;
            CellValuesInput = new SlaveVarBool[NUMBER_CHANNELS];
            for (int i = 0; i < CellValuesInput.Length; i++)
            {
                CellValuesInput[i] = new SlaveVarBool(currBaseAddress, InitOptionsWord, string.Format("Значение на выходе №{0}", i + 1));
                CellValuesInput[i].FunctionCodeWrite = 0xF;
                currBaseAddress++;
            }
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
            // Parameters are passed in the order baud rate, parity, stop bits, data bits.
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }

        #endregion
    }
}
