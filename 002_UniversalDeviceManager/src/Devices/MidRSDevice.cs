/*
 * Describes the variable map for a MidRS water meter by extending the basic device map with extra
 * current and archive variables. LoadMap() reuses the current and archive groups if the base
 * already created them under their names; otherwise it creates them with read codes 1 and 6 and
 * registers them. It replaces the inherited water-volume variables with new instances and adds
 * reverse volume, volume above Qmax, flow limits and consumption-share percentages.
 * GetReadArchive() returns a read task only for archive number 1.
 */
using System;
using System.Collections.Generic;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Представляет количественный потребляемый объем, расходомер воды
    /// Устройство DeviceName = MidRS производства НПП "Промприбор"
    /// </summary>
    [Serializable]
    public class MidRSDevice : BasicDevice
    {
        #region CLASS INNIT

        /* Переменные варианта, обновляемые по протоколу MODBUS
           • объем воды;
           • обратный объем воды;
           • объем воды (QpriQ > Qmax);
           Переменные варианта, обновляемые по протоколу МИК:
           • объем воды;
           • обратный объем воды;
           • доля накопленного потребления при расходах от Qmin до Qt, %;
           • доля накопленного потребления при расходах от Qt до Qn, %;
           • доля накопленного потребления при расходах от Qn до Qmax;
           • «Qmax».
         */
        public SlaveVarFloat R_ReverseWaterValue;//131072 - МИК Регистр	Объем воды, обратный
        /// <summary>
        /// Current-value reading with identifier 262144 and read code 1; R_ArchiveQmax reuses that
        /// identifier, but with read code 6.
        /// </summary>
        public SlaveVarFloat R_WaterValueWithQMoreThenQmax;//262144 - МИК Регистр	Объем воды (QтекущийQ > Qmax)
        /// <summary>
        /// Archive-side variables are protected internal, unlike the public current-value fields
        /// above.
        /// </summary>
        protected internal SlaveVarFloat R_ArchiveReverseWaterValue;//256 - МИК Регистр	Объем воды, обратный
        protected internal SlaveVarFloat R_ArchiveQmax;//262144 - МИК Регистр	Максимальный расход
        protected internal SlaveVarFloat R_ArchiveQmin;//1048576 - МИК Регистр	Минимальный расход
        protected internal SlaveVarFloat R_ArchiveWaterValueQminQtPercent;//4194304 - МИК Регистр Доля накопленного потребления при расходах от Qmin до Qt
        protected internal SlaveVarFloat R_ArchiveWaterValueQtQnPercent;//8388608 - МИК Регистр Доля накопленного потребления при расходах от Qt до Qn
        protected internal SlaveVarFloat R_ArchiveWaterValueQnQmaxPercent;//16777216 - МИК Регистр Доля накопленного потребления при расходах от Qn до Qmax

        #endregion


        #region LOAD MAP

        /// <summary>
        /// Relies on the groups and water-volume variables the base map may have created, so
        /// base.LoadMap() runs before anything is looked up.
        /// </summary>
        protected override void LoadMap()
        {
            base.LoadMap();

            GroupOfVariables groupCurrent;
            // Looking the group up by name first keeps a second current-value group from being
            // registered next to the base one.
            if (GroupOfVariables.ContainsKey("Текущие значения"))
            {
                groupCurrent = GroupOfVariables["Текущие значения"];
            }
            else
            {
                groupCurrent = new GroupOfVariables(MainGroupsOfVariables.CurrentValue)
                {
                    FunctionCodeRead = 1
                };

                SlaveDeviceUtilites.AddGroupOfVariable(groupCurrent, this);
            }

            GroupOfVariables groupArchive;
            // Same reuse-or-create rule for the archive group. A newly created one gets read code
            // 6, matching the FunctionCodeRead of every archive variable added below.
            if (GroupOfVariables.ContainsKey("Архивные данные"))
            {
                groupArchive = GroupOfVariables["Архивные данные"];
            }
            else
            {
                groupArchive = new GroupOfVariables(MainGroupsOfVariables.ArchiveValue)
                {
                    FunctionCodeRead = 6
                };
                SlaveDeviceUtilites.AddGroupOfVariable(groupArchive, this);
            }


            // Reverse volume, identifier 131072, is added to whichever current group was chosen
            // above.
            R_ReverseWaterValue = new SlaveVarFloat(131072, InitOptions, "Обратный объем", "м3")
            {
                NameKey = VariableName.REVERSE_VOLUME,
                UnitKey = VariableUnit.CUBIC_METER,
                FunctionCodeRead = 1,
            };
            groupCurrent.Add(R_ReverseWaterValue);

            // The old instance is removed before the field is reassigned; otherwise the group
            // would keep the inherited variable next to the new one with identifier 128.
            groupCurrent.Remove(R_WaterValue);
            R_WaterValue = new SlaveVarFloat(128, InitOptions, "Объем воды", "м3")
            {
                NameKey = VariableName.WATER_VALUE,
                UnitKey = VariableUnit.CUBIC_METER,
                FunctionCodeRead = 1,
            };
            groupCurrent.Add(R_WaterValue);


            // Volume accumulated while flow exceeds Qmax.
            R_WaterValueWithQMoreThenQmax = new SlaveVarFloat(262144, InitOptions, "Объем воды > Qmax", "м3")
            {
                NameKey = VariableName.WATER_VOLUME_QMAX,
                UnitKey = VariableUnit.CUBIC_METER,
                FunctionCodeRead = 1
            };
            groupCurrent.Add(R_WaterValueWithQMoreThenQmax);







            // From here on every variable goes to the archive group with read code 6.
            R_ArchiveReverseWaterValue = new SlaveVarFloat(256, InitOptions, "Обратный объем", "м3")
            {
                NameKey = VariableName.REVERSE_VOLUME,
                UnitKey = VariableUnit.CUBIC_METER,
                FunctionCodeRead = 6,
            };
            groupArchive.Add(R_ArchiveReverseWaterValue);

            // Same swap as for R_WaterValue. The new instance also uses identifier 128 but reads
            // with code 6, so it differs from the current-value one only by function code.
            groupArchive.Remove(R_ArchiveWaterValue);
            R_ArchiveWaterValue = new SlaveVarFloat(128, InitOptions, "Объем воды", "м3")
            {
                NameKey = VariableName.WATER_VALUE,
                UnitKey = VariableUnit.CUBIC_METER,
                FunctionCodeRead = 6,
            };
            groupArchive.Add(R_ArchiveWaterValue);


            // Flow limits use identifiers 262144 (Qmax) and 1048576 (Qmin) in m³/h.
            R_ArchiveQmax = new SlaveVarFloat(262144, InitOptions, "Максимальный расход", "м3/ч")
            {
                NameKey = VariableName.MAXIMUM_FLOW,
                UnitKey = VariableUnit.CUBIC_METER_HOUR,
                FunctionCodeRead = 6
            };
            groupArchive.Add(R_ArchiveQmax);

            R_ArchiveQmin = new SlaveVarFloat(1048576, InitOptions, "Минимальный расход", "м3/ч")
            {
                NameKey = VariableName.MINIMUM_FLOW,
                UnitKey = VariableUnit.CUBIC_METER_HOUR,
                FunctionCodeRead = 6
            };
            groupArchive.Add(R_ArchiveQmin);

            // The three percentage shares, with identifiers 4194304, 8388608 and 16777216, split
            // accumulated consumption by flow range: Qmin–Qt, Qt–Qn and Qn–Qmax.
            R_ArchiveWaterValueQminQtPercent = new SlaveVarFloat(4194304, InitOptions, "Доля накопленного потребления при расходах от Qmin до Qt", "%")
            {
                NameKey = VariableName.WATER_VOLUME_QMIN_QT_PERCENT,
                UnitKey = VariableUnit.PERCENT,
                FunctionCodeRead = 6
            };
            groupArchive.Add(R_ArchiveWaterValueQminQtPercent);

            R_ArchiveWaterValueQtQnPercent = new SlaveVarFloat(8388608, InitOptions, "Доля накопленного потребления при расходах от Qt до Qn", "%")
            {
                NameKey = VariableName.WATER_VOLUME_QT_QN_PERCENT,
                UnitKey = VariableUnit.PERCENT,
                FunctionCodeRead = 6
            };
            groupArchive.Add(R_ArchiveWaterValueQtQnPercent);

            R_ArchiveWaterValueQnQmaxPercent = new SlaveVarFloat(16777216, InitOptions, "Доля накопленного потребления при расходах от Qn до Qmax", "%")
            {
                NameKey = VariableName.WATER_VOLUME_QN_QMAX_PERCENT,
                UnitKey = VariableUnit.PERCENT,
                FunctionCodeRead = 6
            };
            groupArchive.Add(R_ArchiveWaterValueQnQmaxPercent);


        }


        /// <summary>
        /// Chooses the archive-reading task by archive number; taskProgress, which may be null, is
        /// passed through to the task unchanged.
        /// </summary>
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            switch (archiveModel.ArchiveNumber)
            {
                case NumberOfArchiveTasks.NUMBER_ARCHIVE_1:
                    {
                        return new ZendadexReadArchiveTask(this, archiveModel, taskProgress);
                    }
                // Any archive number other than NUMBER_ARCHIVE_1 gives null, so callers must be
                // ready for no task.
                default:
                    {
                        return null;
                    }
            }
        }



        #endregion
    }
}
