/*
 * Describes one scale as a slave device: LoadMap builds its variables, then the two defaults name
 * the protocol and the serial link used to reach it. The three weight readings share read function
 * code 0x51 and differ only in UnitKey, so one reply can be shown in grams, in kilograms or in the
 * scale's own unit. Each of the three commands carries its own code.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public class GP30KDevice : SlaveDevice
    {
        public SlaveVarFloat R_GetValueInGramms;
        public SlaveVarFloat R_GetValueInKilogramm;
        public SlaveVarFloat R_GetValue;

        public SlaveVarCommand R_ModeCommand;
        public SlaveVarCommand R_Cal;
        public SlaveVarCommand R_SetZero;

        /// <summary>
        /// Every public variable field stays null until this runs; GetVariableOrDefault scans these
        /// fields by exact type and skips nulls.
        /// </summary>
        protected override void LoadMap()
        {
            R_GetValueInGramms = new SlaveVarFloat("Вес", "Грамм");
            R_GetValueInGramms.UnitKey = VariableUnit.GRAMM;
            R_GetValueInGramms.FunctionCodeRead = 0x51;

            R_GetValueInKilogramm = new SlaveVarFloat("Вес", "Килограмм");
            R_GetValueInKilogramm.UnitKey = VariableUnit.KILOGRAM;
            R_GetValueInKilogramm.FunctionCodeRead = 0x51;

            // No unit text is set; MASSA takes the number as the scale sends it, in its current
            // unit.
            R_GetValue = new SlaveVarFloat("Вес", null);
            R_GetValue.UnitKey = VariableUnit.MASSA;
            R_GetValue.FunctionCodeRead = 0x51;

            R_ModeCommand = new SlaveVarCommand("Команда смены единицы измерения");
            R_ModeCommand.FunctionCodeCommand = 0x55;

            R_Cal = new SlaveVarCommand("Калибровка");
            R_Cal.FunctionCodeCommand = 0x43414C;

            R_SetZero = new SlaveVarCommand("Установка нуля");
            R_SetZero.FunctionCodeCommand = 0x5A;
        }

        public override AProtocol GetDefaultProtocol()
        {
            return new AndStandartProtocol();
        }

        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            // Passes 2400 and 7 together with even parity and one stop bit.
            return new LinkChannelSettingsSerialPort(2400, Parity.Even, StopBits.One, 7);
        }
    }
}
