/*
 * Describes a metering device spoken to through ZendadexNEOProtocol as a fixed map of variables,
 * with a default serial link of 9600 baud, Parity.None and StopBits.One. LoadMap first creates
 * three groups keyed by read function code: archive 0x06, current 0x01 and parameters 0x0A. It
 * registers each group with the device through SlaveDeviceUtilites.AddGroupOfVariable, then fills
 * each group with variables whose read code matches the group's. Addresses 128, 2048 and 4096
 * appear in both the current and the archive groups, so a variable is told apart by address
 * together with function code, not by address alone. The software-update and bootloader variables
 * are built but left out of every group.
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
    public class BasicDevice : SlaveDevice
    {
        /// <summary>
        /// Passed to most variables built in LoadMap so they decode with byte order LE_12345678;
        /// the date-time, hex string and bootloader array variables are created without it.
        /// </summary>
        public readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.LE_12345678);

        /// <summary>
        /// All R_ fields are null until LoadMap assigns them, and nothing else in this class sets
        /// them.
        /// </summary>
        public SlaveVarUInt32 R_Address;
        public SlaveVarDateTime R_DateTime;
        public SlaveVarUInt32 R_DeviceType;
        public SlaveVarUInt32 R_FirmwareVersion;
        public SlaveVarInt32 R_TimeZone;

        public SlaveVarFloat R_WaterValue;
        public SlaveVarFloat R_InstantFlow;
        public SlaveVarFloat R_DeviceTemperature;
        public SlaveVarResetsErros R_ResetsErrors;

        public SlaveVarFloat R_ArchiveWaterValue;
        public SlaveVarFloat R_ArchiveDeviceTemperature;
        public SlaveVarUInt32 R_ArchiveResetsErrors;

        /// <summary>
        /// The update and bootloader fields use addresses 51 to 54, and addresses 51 and 52 each
        /// carry two variables that differ by type or by read versus write code.
        /// </summary>
        public SlaveVarString R_InitSoftwareUpdateProcess;
        public SlaveVarUInt16 R_CurrentSoftwareBlocks;
        public SlaveVarBytes R_WriteSoftwareBlocks;
        public SlaveVarUInt32 R_InitSoftwareUpdateSession;
        public SlaveVarArray R_StatusBootLoader;
        public SlaveVarUInt32 R_FinalizingSoftwareUpdate;

        /// <summary>
        /// Groups are created and registered before any variable exists, and each variable then
        /// goes into the group whose FunctionCodeRead equals its own, so a new variable should be
        /// added to the group with the same read code.
        /// </summary>
        protected override void LoadMap()
        {          
            //----Архивные значения--------------------------------  
            GroupOfVariables groupArchiveVariable = new GroupOfVariables(MainGroupsOfVariables.ArchiveValue);
            // 0x06 is also the read code that every archive variable below sets on itself.
            groupArchiveVariable.FunctionCodeRead = 0x06;
            SlaveDeviceUtilites.AddGroupOfVariable(groupArchiveVariable, this);
            //++++++++++++++++++++++++++++++++++++++++++++++++

            //----Текущие значения--------------------------------  
            GroupOfVariables groupCurrentVariable = new GroupOfVariables(MainGroupsOfVariables.CurrentValue);
            groupCurrentVariable.FunctionCodeRead = 0x01;
            SlaveDeviceUtilites.AddGroupOfVariable(groupCurrentVariable, this);
            //++++++++++++++++++++++++++++++++++++++++++++++++

            //----Параметры--------------------------------
            GroupOfVariables groupParamVariable = new GroupOfVariables(MainGroupsOfVariables.Parameters);
            groupParamVariable.FunctionCodeRead = 0x0A;
            SlaveDeviceUtilites.AddGroupOfVariable(groupParamVariable, this);
            //++++++++++++++++++++++++++++++++++++++++++++++++

            R_Address = new SlaveVarUInt32(2, InitOptions, "Адрес")
            {
                NameKey = VariableIdentification.VariableName.DEVICE_ADDRESS,
                FunctionCodeRead = 0x0A,
                FunctionCodeWrite = 0x0B
            };
            groupParamVariable.Add(R_Address);

            // Comes from the shared factory with address 44 and codes 0x04/0x05, which differ from
            // the parameter codes, and it is not added to any group here.
            R_DateTime = ZendadexVariable.CreateDateTime();
            
            R_DeviceType = new SlaveVarUInt32(64, InitOptions, "Тип прибора")
            {
                NameKey = VariableIdentification.VariableName.DEVICE_TYPE,
                FunctionCodeRead = 0x0A,
                FunctionCodeWrite = 0x0B
            };
            groupParamVariable.Add(R_DeviceType);

            R_FirmwareVersion = new SlaveVarUInt32(5, InitOptions, "Версия прошивки")
            {
                NameKey = VariableIdentification.VariableName.FIRMWARE_VERSION,
                FunctionCodeRead = 0x0A
            };
            groupParamVariable.Add(R_FirmwareVersion);

            R_TimeZone = new SlaveVarInt32(67, InitOptions, "Часовой пояс")
            {
                NameKey = VariableIdentification.VariableName.TIME_ZONE,
                FunctionCodeRead = 0x0A,
                FunctionCodeWrite = 0x0B
            };
            groupParamVariable.Add(R_TimeZone);
            //---------------------------------------------------------------

            R_WaterValue = new SlaveVarFloat(128, InitOptions, "Суммарный объем теплоносителя", "м3")
            {
                NameKey = VariableIdentification.VariableName.COOLANT_VALUE,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 0x01
            };            
            groupCurrentVariable.Add(R_WaterValue);

            R_InstantFlow = new SlaveVarFloat(256, InitOptions, "Мгновенный поток", "м3/ч")
            {
                NameKey = VariableIdentification.VariableName.INSTANT_FLOW,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER_HOUR,
                FunctionCodeRead = 0x01
            };            
            groupCurrentVariable.Add(R_InstantFlow);

            R_DeviceTemperature = new SlaveVarFloat(2048, InitOptions, "Температура устройства", "ºC")
            {
                NameKey = VariableIdentification.VariableName.TEMPERATURE_DEVICE,
                UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS,
                FunctionCodeRead = 0x01
            };      
            groupCurrentVariable.Add(R_DeviceTemperature);

            // The current resets/errors value uses the dedicated SlaveVarResetsErros type, while
            // the archive copy at the same address 4096 is a plain SlaveVarUInt32 with the unit
            // text "Сбросы | Ошибки".
            R_ResetsErrors = new SlaveVarResetsErros(4096, InitOptions, "Сбросы / ошибки")
            {
                NameKey = VariableIdentification.VariableName.RESETS_ERRORS,
                FunctionCodeRead = 0x01
            };            
            groupCurrentVariable.Add(R_ResetsErrors);
            //--------------------------------------------------


            R_ArchiveWaterValue = new SlaveVarFloat(128, InitOptions, "Суммарный объем", "м3")
            {
                NameKey = VariableIdentification.VariableName.COOLANT_VALUE,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 0x06
            };         
            groupArchiveVariable.Add(R_ArchiveWaterValue);

            R_ArchiveDeviceTemperature = new SlaveVarFloat(2048, InitOptions, "Температура устройства", "ºС")
            {
                NameKey = VariableIdentification.VariableName.TEMPERATURE_DEVICE,
                UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS,
                FunctionCodeRead = 0x06
            };                        
            groupArchiveVariable.Add(R_ArchiveDeviceTemperature);

            R_ArchiveResetsErrors = new SlaveVarUInt32(4096, InitOptions, "Сбросы / ошибки", "Сбросы | Ошибки")
            {
                NameKey = VariableIdentification.VariableName.RESETS_ERRORS,
                FunctionCodeRead = 0x06
            };            
            groupArchiveVariable.Add(R_ArchiveResetsErrors);

           


            // Address 51 holds both this hex string and R_InitSoftwareUpdateSession below. Both
            // set only write code 0x0B, and neither belongs to a group.
            R_InitSoftwareUpdateProcess = new SlaveVarString(51, SlaveVarString.ValueTypes.HEX, "Инициализация процесса обновления ПО")
            {
                NameKey = VariableIdentification.VariableName.INIT_SOFTWARE_UPGRADE_PROCESS,    
                FunctionCodeWrite = 0x0B
            };
            

            // Address 52 is read as a UInt16 with 0x0A here and written as a byte array with 0x0B
            // through R_WriteSoftwareBlocks.
            R_CurrentSoftwareBlocks = new SlaveVarUInt16(52, InitOptions, "Текущий блок данных");
            R_CurrentSoftwareBlocks.FunctionCodeRead = 0x0A;


            R_WriteSoftwareBlocks = new SlaveVarBytes(52, 0, InitOptions, "Массив для записи блока данных");
            R_WriteSoftwareBlocks.FunctionCodeWrite = 0x0B;




            R_InitSoftwareUpdateSession = new SlaveVarUInt32(51, InitOptions, "Инициализация сессии обновления ПО");
            R_InitSoftwareUpdateSession.FunctionCodeWrite = 0x0B;


            R_FinalizingSoftwareUpdate = new SlaveVarUInt32(53, InitOptions, "Финализация обновления ПО");
            R_FinalizingSoftwareUpdate.FunctionCodeWrite = 0x0B;


            // The array holds two SlaveVarByte elements whose order follows the Add calls:
            // BootReason first, then isUpgradeAllowed.
            R_StatusBootLoader = new SlaveVarArray(54, "Состояние загрузчика");
            R_StatusBootLoader.Add(new SlaveVarByte("BootReason"));
            R_StatusBootLoader.Add(new SlaveVarByte("isUpgradeAllowed"));
            R_StatusBootLoader.FunctionCodeRead = 0x0A;
        }

        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }

        public override AProtocol GetDefaultProtocol()
        {
            // This is the protocol that carries the 0x01, 0x04, 0x05, 0x06, 0x0A and 0x0B function
            // codes set in LoadMap.
            return new ZendadexNEOProtocol();
        }
    }
}
