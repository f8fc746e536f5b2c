/*
 * Builds the iWAN RS register map on top of the basic device by adding reverse water volume
 * variables and rebinding the forward water volume. This happens both in the current-values group,
 * read with code 1, and in the archive group, read with code 6. Groups already present under the
 * expected names are reused; otherwise they are created and registered. Archive reading is
 * supported for the first archive only.
 */
using System;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Модем iWAN RS
    /// </summary>
    [Serializable]
    public class IWanRSDevice : BasicDevice
    {
        /// <summary>
        /// Обратный объем воды [FLOAT]
        /// </summary>
        public SlaveVarFloat R_ReverseWaterValue;

        /// <summary>
        /// Обратный объем воды для архива [FLOAT]
        /// </summary>
        protected internal SlaveVarFloat R_ArchiveReverseWaterValue;

        protected override void LoadMap()
        {
            base.LoadMap();

            GroupOfVariables currentValuesGroup;
            // Reusing an existing group keeps the new variables alongside the inherited ones
            // instead of registering a second group with the same role.
            if (GroupOfVariables.ContainsKey("Текущие значения"))
            {
                currentValuesGroup = GroupOfVariables["Текущие значения"];
            }
            else
            {
                currentValuesGroup = new GroupOfVariables(MainGroupsOfVariables.CurrentValue) {FunctionCodeRead = 1};
                SlaveDeviceUtilites.AddGroupOfVariable(currentValuesGroup, this);
            }

            GroupOfVariables archivesGroup;
            if (GroupOfVariables.ContainsKey("Архивные данные"))
            {
                archivesGroup = GroupOfVariables["Архивные данные"];
            }
            else
            {
                archivesGroup = new GroupOfVariables(MainGroupsOfVariables.ArchiveValue) { FunctionCodeRead = 6 };
                SlaveDeviceUtilites.AddGroupOfVariable(archivesGroup, this);
            }

            R_ReverseWaterValue = new SlaveVarFloat(0x00020000, InitOptions, "Обратный объем", "м3") { NameKey = VariableIdentification.VariableName.REVERSE_VOLUME, UnitKey = VariableIdentification.VariableUnit.CUBIC_METER, FunctionCodeRead = 1 };
            currentValuesGroup.Add(R_ReverseWaterValue);
            

            // The old instance has to be removed before the field is reassigned, because
            // afterwards nothing here refers to it and the group would hold both the old and the
            // new water value.
            currentValuesGroup.Remove(R_WaterValue);
            // The unit key here is cubic metres, the same as the archive copy below.
            R_WaterValue = new SlaveVarFloat(0x00000080, InitOptions, "Объем воды", "м3") { NameKey = VariableIdentification.VariableName.WATER_VALUE, UnitKey = VariableIdentification.VariableUnit.CUBIC_METER, FunctionCodeRead = 1 };
            currentValuesGroup.Add(R_WaterValue);

            // Archive address 0x00000100 sits next to the archive water value at 0x00000080; the
            // current-value reverse volume at 0x00020000 is a different address read with code 1.
            R_ArchiveReverseWaterValue = new SlaveVarFloat(0x00000100, InitOptions, "Обратный объем", "м3") { NameKey = VariableIdentification.VariableName.REVERSE_VOLUME, UnitKey = VariableIdentification.VariableUnit.CUBIC_METER, FunctionCodeRead = 6 };
            archivesGroup.Add(R_ArchiveReverseWaterValue);

            archivesGroup.Remove(R_ArchiveWaterValue);
            // Uses the same address 0x00000080 as the current water value but with read code 6,
            // matching the archive group.
            R_ArchiveWaterValue = new SlaveVarFloat(0x00000080, InitOptions, "Объем воды", "м3") { NameKey = VariableIdentification.VariableName.WATER_VALUE, UnitKey = VariableIdentification.VariableUnit.CUBIC_METER, FunctionCodeRead = 6 };
            archivesGroup.Add(R_ArchiveWaterValue);            
        }
         /// <inheritdoc />
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            // Only NUMBER_ARCHIVE_1 yields a read task; any other archive number returns null, so
            // callers must handle a null task.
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
