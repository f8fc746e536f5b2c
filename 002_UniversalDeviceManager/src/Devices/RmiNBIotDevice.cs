/*
 * Extends the map inherited from IWanNBIotDevice for a device with four pulse inputs. LoadMap
 * first runs the base map, then finds the current-values and archive groups by name. If the base
 * did not make either group, it creates it with its ZendadexNEO read code and registers it. It
 * adds nine setting variables with read and write codes: the alarm input level, four debounce
 * times and four counter capacities. It also swaps three inherited archive values for four
 * pulse-count archive values and drops the inherited reverse water value from the current group,
 * and each dropped field is set to null, so code reading those fields on this device finds null.
 */
#pragma warning disable 1591

using System;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Devices
{
	[Serializable]
	public class RmiNBIotDevice : IWanNBIotDevice
	{
		/// <summary>
		/// Установленный нормальный уровень для "сторожевого входа". (0 - низкий, 1 - высокий)
		/// </summary>
        public SlaveVarBool R_AlarmInNormalLevel;
        /// <summary>
        /// Установленное время фильтра антидребезга для входа 1 в мс.
        /// </summary>
        public SlaveVarUInt32 R_DebouncingTimeIn1;
        /// <summary>
        /// Установленное время фильтра антидребезга для входа 2 в мс.
        /// </summary>
        public SlaveVarUInt32 R_DebouncingTimeIn2;
        /// <summary>
        /// Установленное время фильтра антидребезга для входа 3 в мс.
        /// </summary>
        public SlaveVarUInt32 R_DebouncingTimeIn3;
        /// <summary>
        /// Установленное время фильтра антидребезга для входа 4 в мс.
        /// </summary>
        public SlaveVarUInt32 R_DebouncingTimeIn4;
        /// <summary>
        /// Количество импульсов на входе 1 для остановки счетного механизма.
        /// </summary>
        public SlaveVarUInt32 R_ContMechCapacityIn1MaxM3;
        /// <summary>
        /// Количество импульсов на входе 2 для остановки счетного механизма.
        /// </summary>
        public SlaveVarUInt32 R_ContMechCapacityIn2MaxM3;
        /// <summary>
        /// Количество импульсов на входе 3 для остановки счетного механизма.
        /// </summary>
        public SlaveVarUInt32 R_ContMechCapacityIn3MaxM3;
        /// <summary>
        /// Количество импульсов на входе 4 для остановки счетного механизма.
        /// </summary>
        public SlaveVarUInt32 R_ContMechCapacityIn4MaxM3;

        /// <summary>
        /// Pulse-count archive values built in LoadMap; protected internal, so derived classes and
        /// the rest of the assembly can reach them, unlike the public setting fields.
        /// </summary>
        protected internal SlaveVarFloat R_ArchiveImpIn1;
        protected internal SlaveVarFloat R_ArchiveImpIn2;
        protected internal SlaveVarFloat R_ArchiveImpIn3;
        protected internal SlaveVarFloat R_ArchiveImpIn4;

        /// <summary>
        /// Calls base.LoadMap first because the lookups and removals below work on the groups and
        /// fields the base map creates.
        /// </summary>
        protected override void LoadMap()
        {
            base.LoadMap();

            GroupOfVariables groupOfVariables;
            // Looked up by literal name. A group the base map registered under this name is reused
            // with its own read code; otherwise a new one with CurentValuesRead is created and
            // registered.
            if (GroupOfVariables.ContainsKey("Текущие значения"))
            {
                groupOfVariables = GroupOfVariables["Текущие значения"];
            }
            else
            {
                groupOfVariables = new GroupOfVariables(MainGroupsOfVariables.CurrentValue)
                {
                    FunctionCodeRead = (uint)FunctionCodeZendadexNEO.CurentValuesRead
                };
                SlaveDeviceUtilites.AddGroupOfVariable(groupOfVariables, this);
            }

            GroupOfVariables archiveGroupOfVariables;
            // Same lookup for the archive group; a newly created one gets ArchivesRead as its read
            // code.
            if (GroupOfVariables.ContainsKey("Архивные данные"))
            {
                archiveGroupOfVariables = GroupOfVariables["Архивные данные"];
            }
            else
            {
                archiveGroupOfVariables = new GroupOfVariables(MainGroupsOfVariables.ArchiveValue)
                {
                    FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
                };
                SlaveDeviceUtilites.AddGroupOfVariable(archiveGroupOfVariables, this);
            }

            // Settings are read with ParamRead and written with ParamWrite.
            // These variables are not added to any group here.
            R_AlarmInNormalLevel = new SlaveVarBool((uint)MaskOfVar.AlarmInNormalLevel, this.InitOptions, "Нормальный уровень сторожевого входа", null)
            {
                NameKey = VariableName.ALARM_IN_NORMAL_LEVEL,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };
            R_DebouncingTimeIn1 = new SlaveVarUInt32((uint)MaskOfVar.DebouncingTimeIn1, this.InitOptions, "Время фильтра антидребезга входа 1", null)
            {
                NameKey = VariableName.DEBOUNCING_TIME_IN1,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };
            R_DebouncingTimeIn2 = new SlaveVarUInt32((uint)MaskOfVar.DebouncingTimeIn2, this.InitOptions, "Время фильтра антидребезга входа 2", null)
            {
                NameKey = VariableName.DEBOUNCING_TIME_IN2,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };
            R_DebouncingTimeIn3 = new SlaveVarUInt32((uint)MaskOfVar.DebouncingTimeIn3, this.InitOptions, "Время фильтра антидребезга входа 3", null)
            {
                NameKey = VariableName.DEBOUNCING_TIME_IN3,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };
            R_DebouncingTimeIn4 = new SlaveVarUInt32((uint)MaskOfVar.DebouncingTimeIn4, this.InitOptions, "Время фильтра антидребезга входа 4", null)
            {
                NameKey = VariableName.DEBOUNCING_TIME_IN4,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };
            // The capacity values follow the same ParamRead and ParamWrite pattern as the debounce
            // times, one per input from 1 to 4.
            R_ContMechCapacityIn1MaxM3 = new SlaveVarUInt32((uint)MaskOfVar.ContMechCapacityIn1MaxM3, this.InitOptions, "Емкость счетного механизма на импульсном входе 1", null)
            {
                NameKey = VariableName.COUNT_MECH_CAPACITY_IN1_MAX_M3,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };
            R_ContMechCapacityIn2MaxM3 = new SlaveVarUInt32((uint)MaskOfVar.ContMechCapacityIn2MaxM3, this.InitOptions, "Емкость счетного механизма на импульсном входе 2", null)
            {
                NameKey = VariableName.COUNT_MECH_CAPACITY_IN2_MAX_M3,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };
            R_ContMechCapacityIn3MaxM3 = new SlaveVarUInt32((uint)MaskOfVar.ContMechCapacityIn3MaxM3, this.InitOptions, "Емкость счетного механизма на импульсном входе 3", null)
            {
                NameKey = VariableName.COUNT_MECH_CAPACITY_IN3_MAX_M3,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };
            R_ContMechCapacityIn4MaxM3 = new SlaveVarUInt32((uint)MaskOfVar.ContMechCapacityIn4MaxM3, this.InitOptions, "Емкость счетного механизма на импульсном входе 4", null)
            {
                NameKey = VariableName.COUNT_MECH_CAPACITY_IN4_MAX_M3,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.ParamWrite,
            };

            // Each inherited archive value is removed from the group before its field is set to
            // null, because reversing the two steps would hand Remove null instead of the
            // variable.
            archiveGroupOfVariables.Remove(this.R_ArchiveReverseWaterValue);
            this.R_ArchiveReverseWaterValue = null;
            archiveGroupOfVariables.Remove(this.R_ArchiveWaterValue);
            this.R_ArchiveWaterValue = null;
            archiveGroupOfVariables.Remove(this.R_ArchiveDeviceTemperature);
            this.R_ArchiveDeviceTemperature = null;

            // Pulse counters are floats read with ArchivesRead and have no unit key.
            this.R_ArchiveImpIn1 = new SlaveVarFloat((uint)MaskOfVar.ArchiveImpIn1,this.InitOptions, "Количество импульсов на 1 входе", "имп")
            {
                NameKey = VariableName.PULSE_INPUT_1,
                UnitKey = VariableUnit.NONE,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };
            // Each pulse counter joins the archive group right after it is built, once the three
            // inherited values have been taken out.
            archiveGroupOfVariables.Add(this.R_ArchiveImpIn1);

            this.R_ArchiveImpIn2 = new SlaveVarFloat((uint)MaskOfVar.ArchiveImpIn2, this.InitOptions, "Количество импульсов на 2 входе", "имп")
            {
                NameKey = VariableName.PULSE_INPUT_2,
                UnitKey = VariableUnit.NONE,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };
            archiveGroupOfVariables.Add(this.R_ArchiveImpIn2);

            this.R_ArchiveImpIn3 = new SlaveVarFloat((uint)MaskOfVar.ArchiveImpIn3, this.InitOptions, "Количество импульсов на 3 входе", "имп")
            {
                NameKey = VariableName.PULSE_INPUT_3,
                UnitKey = VariableUnit.NONE,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };
            archiveGroupOfVariables.Add(this.R_ArchiveImpIn3);

            this.R_ArchiveImpIn4 = new SlaveVarFloat((uint)MaskOfVar.ArchiveImpIn4, this.InitOptions, "Количество импульсов на 4 входе", "имп")
            {
                NameKey = VariableName.PULSE_INPUT_4,
                UnitKey = VariableUnit.NONE,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };
            archiveGroupOfVariables.Add(this.R_ArchiveImpIn4);

            // The reverse water current value is removed from the current-values group in the same
            // order, with its field set to null only after removal; it is the only current value
            // this class drops.
            groupOfVariables.Remove(this.R_ReverseWaterValue);
            this.R_ReverseWaterValue = null;
        }
	}
}
#pragma warning restore 1591
