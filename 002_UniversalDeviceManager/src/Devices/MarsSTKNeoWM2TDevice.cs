/*
 * Describes the variable map for a Mars STK Neo water meter that splits the accumulated volume by
 * a temperature threshold T. LoadMap() relies on the base class to build the shared variables,
 * then creates four float variables of its own read with function code 1. It fills the archive
 * group with inherited variables, including the two threshold volumes. LoadMap(FirmwareVersion)
 * then adjusts the archive set to the firmware: before 2.14 it drops the pulse inputs and the
 * reset/error value, and from 2.14 it restores the pulse inputs when they are absent.
 */
using System;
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
    /// Представляет количественный потребляемый объем, расходомер воды с датчиками температуры с двумя порогами измерений объема ниже и выше или равно одного значения T
    /// </summary>
    [Serializable]
    public class MarsSTKNeoWM2TDevice : MarsSTKNeoBaseDevice
    {

        #region VARIABLES DECLARATION

        /// <summary>
        /// Assigned in LoadMap(); the two volume fields split consumption by the T threshold, below
        /// it and at or above it.
        /// </summary>
        public SlaveVarFloat R_ResistanceT1;
        public SlaveVarFloat R_FeedTemperature;
        public SlaveVarFloat R_WaterVolumeBelow;
        public SlaveVarFloat R_VolumeWaterGreaterEqual;

        #endregion

        #region LOAD MAP


        /// <summary>
        /// Builds the part of the map that does not depend on firmware version.
        /// </summary>
        protected override void LoadMap()
        {
            // Runs first so that the inherited fields passed to AddVariableOfGroup at the end of
            // this method are expected to be created.
            base.LoadMap();

            R_ResistanceT1 = new SlaveVarFloat(1, InitOptions, "Сопротивление T1")
            {
                NameKey = VariableName.RESISTANCE_T1,
                FunctionCodeRead = 1,
            };


            R_FeedTemperature = new SlaveVarFloat(4, InitOptions, "Температура подачи", "ºC")
            {
                NameKey = VariableName.FLOW_TEMPERATURE,
                UnitKey = VariableUnit.DEGREE_CELSIUS,
                FunctionCodeRead = 1,
            };

            // Volume counted while temperature is below T, with identifier 32768 and read code 1.
            R_WaterVolumeBelow = new SlaveVarFloat(32768, InitOptions, "Объем воды ниже T порог", "м3")
            {
                NameKey = VariableName.WATER_VOLUME_BELOW_T_THRESHOLD,
                UnitKey = VariableUnit.CUBIC_METER,
                FunctionCodeRead = 1,
            };

            // Counterpart of R_WaterVolumeBelow for temperatures at or above T. It is the only
            // variable here with a write code (3), so it is set up to be written as well as read.
            R_VolumeWaterGreaterEqual = new SlaveVarFloat(65536, InitOptions, "Объем воды выше или равно T порог", "м3")
            {
                NameKey = VariableName.VOLUME_WATER_GREATER_EQUAL,
                UnitKey = VariableUnit.CUBIC_METER,
                FunctionCodeRead =  1,
                FunctionCodeWrite =  3
            };



            // Only inherited variables go into the archive group here. The pulse inputs and
            // R_ArchiveResetsErrors are added unconditionally and are subject to removal by
            // LoadMap(FirmwareVersion).
            SlaveDeviceUtilites.AddVariableOfGroup(R_FlowTemperature, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveWaterValue, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput1, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput2, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveDeviceTemperature, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveResetsErrors, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_WaterVolumeBelow_T_Hreshold, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_WaterVolumeBelowEqualTo_T_Hreshold, MainGroupsOfVariables.ArchiveValue, this);



        }


        /// <summary>
        /// Exactly one branch applies per call, because the tests are &lt; 2.14 and &gt;= 2.14 on
        /// the same value. For example, 2.10 strips three archive variables and 2.15 restores the
        /// two pulse inputs. A second call with the same version finds nothing left to change.
        /// </summary>
        public override void LoadMap(FirmwareVersion version)
        {
            // до версии 2.14 убираем
            if (version < FirmwareVersion.Version(2.14))
            {

                // The && stops at a null field, so removal is tried only once. The field becomes
                // null only if RemoveVariableFromGroup returns true; on false the reference stays
                // and the next call tries again.
                if (R_ArchiveResetsErrors != null && SlaveDeviceUtilites.RemoveVariableFromGroup(R_ArchiveResetsErrors, this)) //удачно удалилась переменная из структуры, что вызывается только если, ещё не была удалена
                {
                    R_ArchiveResetsErrors = null;
                }

                if (R_PulseInput1 != null && SlaveDeviceUtilites.RemoveVariableFromGroup(R_PulseInput1, this)) //удачно удалилась переменная из структуры, что вызывается только если, ещё не была удалена
                {
                    R_PulseInput1 = null;
                }

                if (R_PulseInput2 != null && SlaveDeviceUtilites.RemoveVariableFromGroup(R_PulseInput2, this)) //удачно удалилась переменная из структуры, что вызывается только если, ещё не была удалена
                {
                    R_PulseInput2 = null;
                }


            }

            // R_ArchiveResetsErrors is not rebuilt here; only the pulse inputs are, and each only
            // when its field is null.
            if (version >= FirmwareVersion.Version(2.14))
            {
                if (R_PulseInput1 == null) //удалили переменную в V214, добавляем в V214+ если её нет
                {
                    // Identifier 512 and archive read code 6; input 2 uses 1024 with the same code
                    // and unit.
                    R_PulseInput1 = new SlaveVarFloat(512, InitOptions, "Импульсный вход 1",  "м3")
                    {
                        NameKey = VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_1,
                        UnitKey = VariableUnit.CUBIC_METER,
                        FunctionCodeRead = 6,
                    };

                    // Restores the input to the archive group so the map matches the one built by
                    // LoadMap() before trimming.
                    SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput1, MainGroupsOfVariables.ArchiveValue, this);
                }

                if (R_PulseInput2 == null) //удалили переменную в V214, добавляем в V214+ если её нет
                {
                    R_PulseInput2 = new SlaveVarFloat(1024, InitOptions, "Импульсный вход 2", "м3")
                    {
                        NameKey = VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_2,
                        UnitKey = VariableUnit.CUBIC_METER,
                        FunctionCodeRead = 6,
                    };

                    SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput2, MainGroupsOfVariables.ArchiveValue, this);
                }

            }
        }

        #endregion


    }
}
