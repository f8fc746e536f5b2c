/*
 * Describes a device with a fixed variable map, reached over the ZendadexNEO protocol. LoadMap
 * creates a date-time variable and a firmware version variable on their own. It then creates five
 * archive values that share the ArchivesRead code and registers them together as one archive group
 * through SlaveDeviceUtilites.AddGroupOfVariable. Every number variable uses the one little-endian
 * InitOptions instance held by the device. GetReadArchive hands out a ZendadexReadArchiveTask for
 * archive number 1 and returns null for any other archive, and the default link is a 9600 serial
 * setting.
 */
#pragma warning disable 1591

using System;
using System.IO.Ports;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public class PulsarSTKDevice : SlaveDevice
    {
        #region Constructor

        /// <summary>
        /// Конструктор.
        /// </summary>
        public PulsarSTKDevice()
        {

        }

        #endregion

        #region Public Fields

        /// <summary>
        /// Энергия Гкал.
        /// </summary>
        public SlaveVarFloat R_EnergyHeat;
        /// <summary>
        /// Температура Т1.
        /// </summary>
        public SlaveVarFloat R_FlowTemperature;
        /// <summary>
        /// Температура Т2.
        /// </summary>
        public SlaveVarFloat R_ReturnTemperature;
        /// <summary>
        /// This and R_DateTime are created in LoadMap but stay outside the archive group built
        /// there.
        /// </summary>
        public SlaveVarUInt32 R_VersionOS;
        public SlaveVarDateTime R_DateTime;
        /// <summary>
        /// Объем.
        /// </summary>
        public SlaveVarFloat R_VolumeOfFluid;
        /// <summary>
        /// Вход 1.
        /// </summary>
        public SlaveVarFloat R_PulseInput1;
        /// <summary>
        /// Вход 2.
        /// </summary>
        public SlaveVarFloat R_PulseInput2;
        /// <summary>
        /// Вход 3.
        /// </summary>
        public SlaveVarFloat R_PulseInput3;
        /// <summary>
        /// Вход 4.
        /// </summary>
        public SlaveVarFloat R_PulseInput4;
        /// <summary>
        /// Время нормальной работы.
        /// </summary>
        public SlaveVarInt32 R_NormalWorkingTime;
        /// <summary>
        /// Параметры порядка байт для переменных этого устройства.
        /// </summary>
        public readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.LE_12345678);

        #endregion

        #region Protected Methods

        /// <summary>
        /// InitOptions is a field initializer, so in C# it is already set when LoadMap runs, even
        /// if LoadMap is called while a base constructor is still running.
        /// </summary>
        protected override void LoadMap()
        {
            // Built without InitOptions, unlike the other variables here, so it uses
            // SlaveVarDateTime's own byte handling.
            this.R_DateTime = new SlaveVarDateTime((uint)MaskOfVar.DateTime, "Дата время")
            {
                NameKey = VariableName.DATE_TIME,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.TimeRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.TimeWrite
            };
            // Firmware version is read with the settings code ParamRead and has no write
            // code, so it is read-only.
            this.R_VersionOS = new SlaveVarUInt32((uint)MaskOfVar.Version,this.InitOptions, "Версия ПО")
            {
                NameKey = VariableName.FIRMWARE_VERSION,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ParamRead
            };
            // All archive values below share ArchivesRead as their read code and the
            // little-endian InitOptions, matching the group they are added to.
            this.R_EnergyHeat = new SlaveVarFloat((uint)MaskOfVar.EnergyHeat, this.InitOptions, "Энергия", "Гкал")
            {
                NameKey = VariableName.ENERGY,
                UnitKey = VariableUnit.GCAL,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };
            // Both temperatures use the Celsius unit key and the same read code and byte order as
            // the energy value; only the mask, names and keys differ.
            this.R_FlowTemperature = new SlaveVarFloat((uint)MaskOfVar.FlowTemperature, this.InitOptions, "Температура подачи", "ºС")
            {
                NameKey = VariableName.FLOW_TEMPERATURE,
                UnitKey = VariableUnit.DEGREE_CELSIUS,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };
            this.R_ReturnTemperature = new SlaveVarFloat((uint)MaskOfVar.ReturnTemperature, this.InitOptions, "Температура обратки", "ºС")
            {
                NameKey = VariableName.REVERSE_TEMPERATURE,
                UnitKey = VariableUnit.DEGREE_CELSIUS,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };
            // Volume is a float in cubic metres, read like the other archive values.
            this.R_VolumeOfFluid = new SlaveVarFloat((uint)MaskOfVar.VolumeOfFluid, this.InitOptions, "Объем", "м3")
            {
                NameKey = VariableName.COOLANT_VALUE,
                UnitKey = VariableUnit.CUBIC_METER,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };
            // Unlike the float values above, working time is a signed 32-bit integer in hours,
            // read with the same code and byte order.
            this.R_NormalWorkingTime = new SlaveVarInt32((uint)MaskOfVar.NormalWorkingTime, this.InitOptions, "Время нормальной работы", "Час.")
            {
                NameKey = VariableName.WORK_TIME_WITHOUT_ERRORS,
                UnitKey = VariableUnit.HOUR,
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead
            };

            // Group named by the shared ArchiveValue name; its read code matches the code already
            // set on each of its members.
            GroupOfVariables groupOfVariables = new GroupOfVariables(MainGroupsOfVariables.ArchiveValue);
            groupOfVariables.FunctionCodeRead = (uint)FunctionCodeZendadexNEO.ArchivesRead;

            groupOfVariables.Add(R_EnergyHeat);
            groupOfVariables.Add(R_FlowTemperature);
            groupOfVariables.Add(R_ReturnTemperature);
            groupOfVariables.Add(R_VolumeOfFluid);
            groupOfVariables.Add(R_NormalWorkingTime);

            // The group is handed to the device only after all five members have been added to it.
            SlaveDeviceUtilites.AddGroupOfVariable(groupOfVariables, this);
        }
        #endregion

        #region Public Methods

        public override AProtocol GetDefaultProtocol()
        {
            return new ZendadexNEOProtocol();
        }

        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }

        /// <summary>
        /// Only archive number 1 is handled, and it yields a new ZendadexReadArchiveTask for this
        /// device with the given progress object, which may be null. Every other archive number
        /// returns null, so callers must check the result before using it.
        /// </summary>
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            if (archiveModel.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_1)
                return new ZendadexReadArchiveTask(this, archiveModel, taskProgress);

            return null;
        }

        #endregion

        /// <summary>
        /// Тип функции для преобразования значений.
        /// </summary>
        /// <param name="N">Табличный номер.</param>
        /// <returns>Коэффициент преобразования.</returns>
        public delegate double VariableMath(int N);
    }
}
#pragma warning restore 1591
