/*
 * Adapts the MARS STK NEO map for the NEO-WM flowmeter. LoadMap runs the inherited map, rebinds
 * the time zone and time correction registers, and puts the inherited archive variables into the
 * archive-value group. LoadMap(version) then trims or adds archive variables by firmware version.
 * Below 2.14 it drops the resets/errors variable and both pulse inputs, and from 2.14 it creates
 * any missing pulse input. A field set to null marks a removed variable, which lets the version
 * check run again without duplicating or double-removing anything.
 */
using System;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// МАРС-NEO-WM устройство расходомер 
    /// </summary>
    [Serializable]
    public class MarsNeoWMDevice : MarsSTKNeoBaseDevice
    {
        protected override void LoadMap()
        {
            base.LoadMap();

            // Временная зона [INT] [R/W]
            R_TimeZone = new SlaveVarInt32(67, InitOptions, "Временная зона") { NameKey = VariableIdentification.VariableName.TIME_ZONE, FunctionCodeRead = 10, FunctionCodeWrite = 11 };
            //"Коррекция на время" [INT] [R/W]
            R_TimeCorrection = new SlaveVarInt32(81, InitOptions, "Коррекция времени") { NameKey = VariableIdentification.VariableName.TIME_CORRECTION, FunctionCodeRead = 10, FunctionCodeWrite = 11 };

            // Each call adds one inherited variable to the group identified by
            // MainGroupsOfVariables.ArchiveValue, the same identifier the version method later
            // uses when it adds pulse inputs.
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveWaterValue, MainGroupsOfVariables.ArchiveValue, this);

            SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput1, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput2, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveDeviceTemperature, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveResetsErrors, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(VolumeWaterMoreV_Qmax, MainGroupsOfVariables.ArchiveValue, this);
        }

        /// <summary>
        /// Устанавливает в зависимости от версии наборы переменных для корректного обмена 
        /// </summary>
        /// <param name="version">Версия ПО устройства</param>
        public override void LoadMap(FirmwareVersion version)
        {
            // For example, version 2.13 takes this branch and 2.14 takes the next one; the two
            // checks use < and >= against the same threshold.
            if (version < FirmwareVersion.Version(2.14))
            {
                //Сбросы / ошибки
                if (R_ArchiveResetsErrors != null)
                {
                    if (SlaveDeviceUtilites.RemoveVariableFromGroup(R_ArchiveResetsErrors, this))
                    {
                        // The field is cleared only when the removal reports success; if removal
                        // fails the field keeps its variable and a later call tries again.
                        R_ArchiveResetsErrors = null;
                    }
                }
                //Дополнительные входы 1
                if (R_PulseInput1 != null)
                {
                    if (SlaveDeviceUtilites.RemoveVariableFromGroup(R_PulseInput1, this))
                    {
                        R_PulseInput1 = null;
                    }
                }
                //2
                if (R_PulseInput2 != null)
                {
                    if (SlaveDeviceUtilites.RemoveVariableFromGroup(R_PulseInput2, this))
                    {
                        R_PulseInput2 = null;
                    }
                }
            }
            if (version >= FirmwareVersion.Version(2.14))
            {
                // The null check keeps repeated calls from adding a second copy; a pulse input
                // dropped for older firmware is recreated here as a new instance.
                if (Equals(R_PulseInput1, null))
                {
                    // Pulse inputs 1 and 2 use archive addresses 0x00000200 and 0x00000400 with
                    // read code 6, the archive read code.
                    R_PulseInput1 = new SlaveVarFloat(0x00000200, InitOptions, "Импульсный вход 1", "м3")
                    {
                        NameKey = VariableIdentification.VariableName.PULSE_INPUT_1,
                        UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                        FunctionCodeRead = 6,
                    };
                    SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput1, MainGroupsOfVariables.ArchiveValue, this);
                }

                //Дополнительные входы 2
                if (Equals(R_PulseInput2, null))
                {
                    R_PulseInput2 = new SlaveVarFloat(0x00000400, InitOptions, "Импульсный вход 2", "м3")
                    {
                        NameKey = VariableIdentification.VariableName.PULSE_INPUT_2,
                        UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                        FunctionCodeRead = 6,
                    };
                    SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput2, MainGroupsOfVariables.ArchiveValue, this);
                }
            }
        }

        /// <inheritdoc />
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            // Only the first archive is readable; every other archive number gives null.
            switch (archiveModel.ArchiveNumber)
            {
                case NumberOfArchiveTasks.NUMBER_ARCHIVE_1:
                    return new ZendadexReadArchiveTask(this, archiveModel, taskProgress);
                default:
                    return null;
            }
        }
    }
}
