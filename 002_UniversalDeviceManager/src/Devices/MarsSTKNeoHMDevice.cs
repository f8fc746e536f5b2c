/*
 * Describes the variable map for a Mars STK Neo meter model that adds heat-energy readings to the
 * shared Mars STK Neo base. LoadMap() lets the base build its variables first. It then creates
 * four float variables read with function code 1, puts the two energy values in the current-value
 * group, and puts a set of inherited variables in the archive group. LoadMap(FirmwareVersion)
 * works on that map: below firmware 2.14 it removes the pulse inputs and the reset/error archive
 * value, and from 2.14 on it recreates the pulse inputs if they are missing.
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
    /// Представляет количественный потребляемый объем, расходомер воды с датчиками температуры
    /// </summary>
    [Serializable]
    public class MarsSTKNeoHMDevice : MarsSTKNeoBaseDevice
	{

        #region VARIABLES DECLARATION

        /// <summary>
        /// Assigned in LoadMap(); each carries its own identifier, display name and read function
        /// code.
        /// </summary>
        public SlaveVarFloat R_ResistanceT2;
        public SlaveVarFloat R_TemperatureDifference;
        public SlaveVarFloat R_InstantEnergy;
        public SlaveVarFloat R_TotalEnergy;

        #endregion

        #region LOAD MAP


        /// <summary>
        /// Builds the version-independent part of the map; the firmware-specific trimming is left
        /// to LoadMap(FirmwareVersion).
        /// </summary>
        protected override void LoadMap()
        {
            // Must come first, because the inherited variables grouped at the end of this method
            // (R_FlowTemperature, R_PulseInput1 and the others) are expected to be created by the
            // base.
            base.LoadMap();

            R_ResistanceT2 = new SlaveVarFloat(2, InitOptions, "Сопротивление T2")
            {
                NameKey = VariableName.RESISTANCE_T2,
                FunctionCodeRead = 1
            };



            R_TemperatureDifference = new SlaveVarFloat(16, InitOptions, "Разность температур", "ºC")
            {
                NameKey = VariableName.TEMPERATURE_DIFFERENCE,
                UnitKey = VariableUnit.DEGREE_CELSIUS,
                FunctionCodeRead = 1,
            };



            R_InstantEnergy = new SlaveVarFloat(32, InitOptions, "Мгновенная энергия", "Гкал/с")
            {
                NameKey = VariableName.INSTANT_HEAT_ENERGY,
                UnitKey = VariableUnit.GCAL_SECOND,
                FunctionCodeRead = 1
            };




            // Only this variable gets a write function code (3), so it is the one set up to be
            // written back to the device; the other three carry a read code only.
            R_TotalEnergy = new SlaveVarFloat(64, InitOptions, "Тепловая энергия", "Гкал")
            {
                NameKey = VariableName.HEAT_ENERGY,
                UnitKey = VariableUnit.GCAL,
                FunctionCodeRead = 1,
                FunctionCodeWrite = 3
            };

            // The current-value group receives only the two energy readings.
            SlaveDeviceUtilites.AddVariableOfGroup(R_InstantEnergy, MainGroupsOfVariables.CurrentValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_TotalEnergy, MainGroupsOfVariables.CurrentValue, this);

            // The archive group is filled with inherited variables. The pulse inputs and
            // R_ArchiveResetsErrors are added here unconditionally and may be taken out again by
            // LoadMap(FirmwareVersion) for firmware below 2.14.
            SlaveDeviceUtilites.AddVariableOfGroup(R_FlowTemperature, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ReturnTemperature, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveWaterValue, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_Energy, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput1, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput2, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveDeviceTemperature, MainGroupsOfVariables.ArchiveValue, this);
            SlaveDeviceUtilites.AddVariableOfGroup(R_ArchiveResetsErrors, MainGroupsOfVariables.ArchiveValue, this);

        }


        /// <summary>
        /// The two tests compare against the same 2.14 value with &lt; and &gt;=, so one call takes
        /// one branch: 2.13 removes variables, while 2.14 or 2.20 restores the pulse inputs.
        /// Repeating a call with the same version changes nothing, since removed fields are null
        /// and existing ones are not recreated.
        /// </summary>
        public override void LoadMap(FirmwareVersion version)
        {
            // до версии 2.14 убираем
            if (version < FirmwareVersion.Version(2.14))
            {


                // The null test short-circuits, so removal is attempted only for a variable still
                // present. The field is cleared only when RemoveVariableFromGroup reports success;
                // otherwise it keeps its reference.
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

            // Only the two pulse inputs are rebuilt in this branch; R_ArchiveResetsErrors stays as
            // the branch above left it.
            if (version >= FirmwareVersion.Version(2.14))
            {


                if (R_PulseInput1 == null) 
                {
                    // Recreated with identifier 512, read code 6 and cubic metres; input 2 below
                    // uses 1024 with the same settings.
                    R_PulseInput1 = new SlaveVarFloat(512, InitOptions, "Импульсный вход 1", "м3")
                    {
                        NameKey = VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_1,
                        UnitKey = VariableUnit.CUBIC_METER,
                        FunctionCodeRead = 6,
                    };

                    // Puts the recreated input back in the archive group, where LoadMap() placed
                    // the inherited one.
                    SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput1, MainGroupsOfVariables.ArchiveValue, this);
                }

                if (R_PulseInput2 == null) 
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
