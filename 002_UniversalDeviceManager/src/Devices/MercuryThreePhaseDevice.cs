/*
 * Describes a three-phase meter as a slave device: serial-port defaults, reply timings, a map of
 * commands and readable variables, and the choice of archive-reading task. The constructor only
 * sets timings, so every command, array and group field stays null until LoadMap has run. LoadMap
 * gives each reading a request address and read function code, bundles the values into arrays, and
 * gathers the arrays into groups. Of those groups, only the current-values group is registered
 * with the device through SlaveDeviceUtilites. GetReadArchive turns an archive request into a task
 * object bound to this device, or returns null.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Serializable device description whose public fields carry the variable map built by LoadMap.
    /// Several SlaveVarArray fields belong to more than one group, so a change to one of them shows
    /// up in every group that holds it.
    /// </summary>
    [Serializable]
    public class MercuryThreePhaseDevice : SlaveDevice
    {
        #region Команды

        /// <summary>
        /// Открыть второй уровень канала связи для чтения
        /// Открывает второй уровень канала связи
        /// </summary>
        public SlaveVarCommand R_OpenReadingChannel;
        /// <summary>
        /// Закрытие канала связи
        /// </summary>
        public SlaveVarCommand R_CloseChannel;

        #endregion

        #region Параметры, показания счётчика, профили мощности

        /// <summary>
        /// Информация о последней записи средних мощностей
        /// </summary>
        public SlaveVarArray M_InfoLastAveragePowerRecord;
        /// <summary>
        /// Дата и Время
        /// Используйте функцию для чтения текущего времени и даты счетчика.
        /// </summary>
        public SlaveVarDateTime R_DateTime;
        /// <summary>
        /// Версия ПО
        /// Используйте функцию для чтения текущей версии ПО прибора.
        /// </summary>
        public SlaveVarBytes R_VersionOS;
        /// <summary>
        /// Чтение регистров энергии по тарифу 1
        /// </summary>
        public SlaveVarArray R_EnergyTariff_1;
        /// <summary>
        /// Чтение регистров энергии по тарифу 2
        /// </summary>
        public SlaveVarArray R_EnergyTariff_2;
        /// <summary>
        /// Чтение регистров энергии по тарифу 3
        /// </summary>
        public SlaveVarArray R_EnergyTariff_3;
        /// <summary>
        /// Чтение регистров энергии по тарифу 4
        /// </summary>
        public SlaveVarArray R_EnergyTariff_4;
        /// <summary>
        /// Чтение регистров Энергии (A+, A-, R+, R-) по суммарному тарифу
        /// </summary>
        public SlaveVarArray R_SumAllEnergy;
        /// <summary>
        /// Чтение регистров Энергии (A+, A-, R+, R-) по тарифу 1
        /// Данная функция считывает 32-битные регистры интегральных значений энергии.
        /// </summary>
        public SlaveVarArray R_AllEnergyTariff_1;
        /// <summary>
        /// Чтение регистров Энергии (A+, A-, R+, R-) по тарифу 2
        /// Данная функция считывает 32-битные регистры интегральных значений энергии.
        /// </summary>
        public SlaveVarArray R_AllEnergyTariff_2;
        /// <summary>
        /// Чтение регистров Энергии (A+, A-, R+, R-) по тарифу 3
        /// </summary>
        public SlaveVarArray R_AllEnergyTariff_3;
        /// <summary>
        /// Чтение регистров Энергии (A+, A-, R+, R-) по тарифу 4
        /// </summary>
        public SlaveVarArray R_AllEnergyTariff_4;
        #endregion

        #region Профили мощности

        /// <summary>
        /// Активная прямая мощность за интервал
        /// </summary>
        protected SlaveVarInt16 activeDirectPowerArchiveAllTariffs;

        /// <summary>
        /// Активная обратная мощность за интервал
        /// </summary>
        protected SlaveVarInt16 activeReversePowerArchiveAllTariffs;

        /// <summary>
        /// Реактивная прямая мощность за интервал
        /// </summary>
        protected SlaveVarInt16 reactiveDirectPowerArchiveAllTariffs;

        /// <summary>
        /// Реактивная обратная мощность за интервал
        /// </summary>
        protected SlaveVarInt16 reactiveReversePowerArchiveAllTariff;

        /// <summary>
        /// Created with the same byte-order type as InitOptions, so the two are built identically.
        /// In the shown code, only InitOptions and InitOptionsBe21 are passed to variables.
        /// </summary>
        public readonly ByteConvert.VariableInitOptions NewInitOptions = ByteConvert.VariableInitOptions.Create(ByteConvert.ByteOrderType.BE_78563412);
        /// <summary>
        /// Byte-order options for the version bytes, every Int32 energy register and the four Int16
        /// power-profile values. Changing this one field changes how all of them are decoded
        /// together.
        /// </summary>
        public readonly ByteConvert.VariableInitOptions InitOptions = ByteConvert.VariableInitOptions.Create(ByteConvert.ByteOrderType.BE_78563412);
        /// <summary>
        /// The only variant with a different byte-order type. It is used just for the last-record
        /// address in M_InfoLastAveragePowerRecord, so that field is decoded differently from every
        /// other multi-byte value here.
        /// </summary>
        public readonly ByteConvert.VariableInitOptions InitOptionsBe21 = ByteConvert.VariableInitOptions.Create(ByteConvert.ByteOrderType.BE_87654321);
        #endregion

        #region Группы переменных
        /// <summary>
        /// Группа переменных текущих показаний
        /// </summary>
        public GroupOfVariables G_CurrentValue;
        /// <summary>
        /// Группа архивных значений профиля мощности
        /// </summary>
        public GroupOfVariables G_ArchiveEnergyPowerValue;
        /// <summary>
        /// Группа архивных значений энергии
        /// </summary>
        public GroupOfVariables G_ArchiveEnergyValue;
        #endregion

        #region Очередь ПО
        /// <summary>
        /// Тайминги для протокола
        /// </summary>
        public MercuryThreePhaseDevice()
        {
            // Replaces the base timings for this meter. A reply is awaited for at most 2500 ms, a
            // request is given at least 350 ms to be processed, and 150 ms separate consecutive
            // packets. Shortening these can make slow replies count as missing.
            IOTimings = new SlaveIOTimings
            {
                MaxWaitAnswerMS = 2500,
                MinimumTimeToProcessRequestMS = 350,
                PacketToPacketIntervalMS = 150
            };
        }

        #endregion

        #region Методы

        /// <summary>
        /// Builds the whole variable map in a fixed order. Commands come first, then the
        /// archive-info array, date/time and version, and then the nine energy arrays. Groups come
        /// last because they take the arrays by reference and would otherwise get null. The four
        /// power-profile values are created just before their group for the same reason.
        /// </summary>
        protected override void LoadMap()
        {
            #region Команды
            // The open command is given address 0x01 and command function code 1. The close
            // command below has no address and uses function code 2, so the two are told apart by
            // function code.
            R_OpenReadingChannel = new SlaveVarCommand(0x01, "Открывает второй уровень канала связи для чтения");
            R_OpenReadingChannel.FunctionCodeCommand = 1;
            R_CloseChannel = new SlaveVarCommand("Закрытие канала связи");
            R_CloseChannel.FunctionCodeCommand = 2;
            #endregion

            #region Архивы и Профиль мощности

            // Describes the record of the most recent average-power entry. It is read from address
            // 0x0013 with function 0x8, the same function used for the version at 0x0003. Fields
            // are added in this order: a 16-bit address, a status byte, a BCD date-time, and the
            // integration-period byte. The array's layout follows that order.
            M_InfoLastAveragePowerRecord = new SlaveVarArray(0x0013, "Информация о последней записи средних мощностей");
            M_InfoLastAveragePowerRecord.FunctionCodeRead = 0x8;
            // The only variable built with InitOptionsBe21. Its byte order differs from the rest
            // of the map, so moving it to InitOptions would change the address value it yields.
            M_InfoLastAveragePowerRecord.Add(new SlaveVarUInt16(InitOptionsBe21, "Адрес последней записи", null) { NameKey = VariableIdentification.VariableName.ADDRESS_OF_LAST_ENTRY });
            M_InfoLastAveragePowerRecord.Add(new SlaveVarByte("Байт состояния", null) { NameKey = VariableIdentification.VariableName.STATUS_MASK });
            // IsBCD is set and the format string lists hour, minute, day, month and two-digit year
            // in that order. Both together describe how this timestamp is laid out, unlike
            // R_DateTime, which has neither set.
            M_InfoLastAveragePowerRecord.Add(new SlaveVarDateTime("Время записи", "hh-mm-dd-MM-yy") { NameKey = VariableIdentification.VariableName.DATE_TIME, IsBCD = true });
            M_InfoLastAveragePowerRecord.Add(new SlaveVarByte("Длительность периода интегрирования", null) { NameKey = VariableIdentification.VariableName.DURATION_OF_INTEGRATION_PERIOD });

            #endregion

            #region Параметры, показания счётчика, профили мощности
            // Date and time are read from address 0 with function 0x04. This is a standalone
            // variable that is not placed in any group built here.
            R_DateTime = new SlaveVarDateTime(0u, "Дата и Время");
            R_DateTime.FunctionCodeRead = 0x04;
            R_DateTime.NameKey = VariableIdentification.VariableName.DATE_TIME;
            // Three raw bytes at address 0x0003, read with function 0x8 and decoded with
            // InitOptions.
            R_VersionOS = new SlaveVarBytes(0x0003, 3, InitOptions, "Версия ПО");
            R_VersionOS.FunctionCodeRead = 0x8;
            R_VersionOS.NameKey = VariableIdentification.VariableName.FIRMWARE_VERSION;
            // Turns the raw bytes into a dotted version string. For example, bytes {3, 1, 12}
            // become "3.1.12", with each byte printed in decimal and no padding.
            R_VersionOS.MathActionWithVariable = (buff, coff) =>
            {
                // Both a type check and an exact length check are required. A null value, a
                // non-byte value, or an array of any other length falls through to the empty
                // result instead of throwing on the index access.
                if ((buff is byte[] buffBytes) && (buffBytes.Length == 3))
                    return $"{buffBytes[0]}.{buffBytes[1]}.{buffBytes[2]}";
                // An empty string stands for an unreadable version rather than an exception, so
                // consumers see no version text when the reply is malformed.
                return string.Empty;
            };

            // Per-phase active energy for tariff 1, read with function 0x5. The high byte of each
            // address matches the tariff number: 0x0160, 0x0260, 0x0360 and 0x0460 for tariffs 1
            // to 4. Each array holds three Int32 values, one per phase, in phase order.
            R_EnergyTariff_1 = new SlaveVarArray(0x0160, "Чтение регистров энергии по тарифу 1");
            R_EnergyTariff_1.FunctionCodeRead = 0x5;
            // Every energy value here is paired with MathСoefficient 1000.0 and the MathDiv
            // action, plus kilowatt-hour unit keys. A new register added to these arrays needs the
            // same pair, or it will be scaled differently from its neighbours.
            R_EnergyTariff_1.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 1 Фаза: 1", measureUnit: "кВт*ч")
            { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_1_PHASE_1, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_EnergyTariff_1.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 1 Фаза: 2", measureUnit: "кВт*ч")
            { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_1_PHASE_2, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_EnergyTariff_1.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 1 Фаза: 3", measureUnit: "кВт*ч")
            { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_1_PHASE_3, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });

            // Same layout as tariff 1, with address 0x0260 and the TARIFF_2 name keys. Only the
            // address and keys differ between the four tariff arrays.
            R_EnergyTariff_2 = new SlaveVarArray(0x0260, "Чтение регистров энергии по тарифу 2");
            R_EnergyTariff_2.FunctionCodeRead = 0x5;
            R_EnergyTariff_2.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 2 Фаза: 1", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_2_PHASE_1, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_EnergyTariff_2.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 2 Фаза: 2", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_2_PHASE_2, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_EnergyTariff_2.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 2 Фаза: 3", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_2_PHASE_3, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });

            // Tariff 3 per-phase energy at address 0x0360, built the same way as the other tariff
            // arrays.
            R_EnergyTariff_3 = new SlaveVarArray(0x0360, "Чтение регистров энергии по тарифу 3");
            R_EnergyTariff_3.FunctionCodeRead = 0x5;
            R_EnergyTariff_3.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 3 Фаза: 1", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_3_PHASE_1, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_EnergyTariff_3.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 3 Фаза: 2", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_3_PHASE_2, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_EnergyTariff_3.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 3 Фаза: 3", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_3_PHASE_3, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });

            // Tariff 4 per-phase energy at address 0x0460, built the same way as the other tariff
            // arrays.
            R_EnergyTariff_4 = new SlaveVarArray(0x0460, "Чтение регистров энергии по тарифу 4");
            R_EnergyTariff_4.FunctionCodeRead = 0x5;
            R_EnergyTariff_4.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 4 Фаза: 1", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_4_PHASE_1, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_EnergyTariff_4.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 4 Фаза: 2", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_4_PHASE_2, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_EnergyTariff_4.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Энергия. Тариф: 4 Фаза: 3", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_4_PHASE_3, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });

            // Totals over all tariffs, at address 0xFFFF with function 0x5. It holds four Int32
            // values in the order active direct, active reverse, reactive direct, reactive
            // reverse. The two reactive values take kilovar-hour units while keeping the same
            // 1000.0 coefficient.
            R_SumAllEnergy = new SlaveVarArray(0xFFFF, "Чтение регистров Энергии (A+, A-, R+, R-) по суммарному тарифу");
            R_SumAllEnergy.FunctionCodeRead = 0x5;
            R_SumAllEnergy.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная прямая энергия по всем тарифам", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_ALL_TARIFFS, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_SumAllEnergy.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная обратная энергия по всем тарифам", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_REVERSE_ENERGY_ALL_TARIFFS, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_SumAllEnergy.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная прямая энергия по всем тарифам", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_DIRECT_ENERGY_ALL_TARIFFS, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_SumAllEnergy.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная обратная энергия по всем тарифам", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_REVERSE_ENERGY_ALL_TARIFFS, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });

            // Per-tariff totals of the four energy kinds. The addresses are 0x01FF to 0x04FF, with
            // the tariff number in the high byte and 0xFF in the low byte. The value order is the
            // same as in R_SumAllEnergy.
            R_AllEnergyTariff_1 = new SlaveVarArray(0x01FF, "Тариф 1: Чтение регистров энергии (A+, A-, R+, R-)");
            R_AllEnergyTariff_1.FunctionCodeRead = 0x5;
            R_AllEnergyTariff_1.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная прямая энергия тариф: 1", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_1, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_1.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная обратная энергия тариф: 1", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_REVERSE_ENERGY_TARIFF_1, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_1.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная прямая энергия тариф: 1", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_DIRECT_ENERGY_TARIFF_1, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_1.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная обратная энергия тариф: 1", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_REVERSE_ENERGY_TARIFF_1, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });

            // Tariff 2 four-kind energy at 0x02FF, laid out like tariff 1.
            R_AllEnergyTariff_2 = new SlaveVarArray(0x02FF, "Тариф 2: Чтение регистров энергии (A+, A-, R+, R-)");
            R_AllEnergyTariff_2.FunctionCodeRead = 0x5;
            R_AllEnergyTariff_2.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная прямая энергия тариф: 2", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_2, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_2.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная обратная энергия тариф: 2", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_REVERSE_ENERGY_TARIFF_2, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_2.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная прямая энергия тариф: 2", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_DIRECT_ENERGY_TARIFF_2, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_2.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная обратная энергия тариф: 2", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_REVERSE_ENERGY_TARIFF_2, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });

            // Tariff 3 four-kind energy at 0x03FF, laid out like tariff 1.
            R_AllEnergyTariff_3 = new SlaveVarArray(0x03FF, "Тариф 3: Чтение регистров энергии (A+, A-, R+, R-)");
            R_AllEnergyTariff_3.FunctionCodeRead = 0x5;
            R_AllEnergyTariff_3.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная прямая энергия тариф: 3", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_3, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_3.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная обратная энергия тариф: 3", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_REVERSE_ENERGY_TARIFF_3, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_3.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная прямая энергия тариф: 3", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_DIRECT_ENERGY_TARIFF_3, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_3.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная обратная энергия тариф: 3", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_REVERSE_ENERGY_TARIFF_3, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });

            // Tariff 4 four-kind energy at 0x04FF, laid out like tariff 1.
            R_AllEnergyTariff_4 = new SlaveVarArray(0x04FF, "Тариф 4: Чтение регистров энергии (A+, A-, R+, R-)");
            R_AllEnergyTariff_4.FunctionCodeRead = 0x5;
            R_AllEnergyTariff_4.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная прямая энергия тариф: 4", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_4, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_4.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Активная обратная энергия тариф: 4", measureUnit: "кВт*ч") { NameKey = VariableIdentification.VariableName.ACTIVE_REVERSE_ENERGY_TARIFF_4, UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_4.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная прямая энергия тариф: 4", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_DIRECT_ENERGY_TARIFF_4, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });
            R_AllEnergyTariff_4.Add(new SlaveVarInt32(init: InitOptions, nameAlias: "Реактивная обратная энергия тариф: 4", measureUnit: "квар*ч") { NameKey = VariableIdentification.VariableName.REACTIVE_REVERSE_ENERGY_TARIFF_4, UnitKey = VariableIdentification.VariableUnit.KILOVAR_HOUR, MathСoefficient = 1000.0, MathActionWithVariable = VariableMathAction.MathDiv });


            // Collects all nine energy arrays under the CurrentValue group: first the four
            // per-phase tariff arrays, then the total, then the four per-tariff arrays.
            G_CurrentValue = new GroupOfVariables(MainGroupsOfVariables.CurrentValue);
            G_CurrentValue.Add(R_EnergyTariff_1);
            G_CurrentValue.Add(R_EnergyTariff_2);
            G_CurrentValue.Add(R_EnergyTariff_3);
            G_CurrentValue.Add(R_EnergyTariff_4);
            G_CurrentValue.Add(R_SumAllEnergy);
            G_CurrentValue.Add(R_AllEnergyTariff_1);
            G_CurrentValue.Add(R_AllEnergyTariff_2);
            G_CurrentValue.Add(R_AllEnergyTariff_3);
            G_CurrentValue.Add(R_AllEnergyTariff_4);

            // Registers the current-values group with this device. Neither archive group below is
            // passed to this call in the shown code.
            SlaveDeviceUtilites.AddGroupOfVariable(G_CurrentValue, this);

            // Named by a plain string rather than a MainGroupsOfVariables value. The group carries
            // function 0x5, the same code each of its arrays already has.
            G_ArchiveEnergyValue = new GroupOfVariables("Архивные значения энергии");
            G_ArchiveEnergyValue.FunctionCodeRead = 0x5;
            // Adds the same five array objects that G_CurrentValue holds, so both groups share
            // those variables rather than holding copies.
            G_ArchiveEnergyValue.Add(R_SumAllEnergy);
            G_ArchiveEnergyValue.Add(R_AllEnergyTariff_1);
            G_ArchiveEnergyValue.Add(R_AllEnergyTariff_2);
            G_ArchiveEnergyValue.Add(R_AllEnergyTariff_3);
            G_ArchiveEnergyValue.Add(R_AllEnergyTariff_4);

            // Four 16-bit power values for one profile interval, in kilowatts or kilovars. Unlike
            // the energy registers, they get no coefficient or math action, and they are not
            // placed in any SlaveVarArray.
            activeDirectPowerArchiveAllTariffs = new SlaveVarInt16(InitOptions, "Активная прямая мощность", "кВт") { NameKey = VariableIdentification.VariableName.ACTIVE_POSITIVE_ENERGY_FOR_PERIOD, UnitKey = VariableIdentification.VariableUnit.KILOWATT };
            activeReversePowerArchiveAllTariffs = new SlaveVarInt16(InitOptions, "Активная обратная мощность", "кВт") { NameKey = VariableIdentification.VariableName.ACTIVE_NEGATIVE_ENERGY_FOR_PERIOD, UnitKey = VariableIdentification.VariableUnit.KILOWATT };
            reactiveDirectPowerArchiveAllTariffs = new SlaveVarInt16(InitOptions, "Реактивная прямая мощность", "квар") { NameKey = VariableIdentification.VariableName.REACTIVE_POSITIVE_ENERGY_FOR_PERIOD, UnitKey = VariableIdentification.VariableUnit.KILOVAR };
            reactiveReversePowerArchiveAllTariff = new SlaveVarInt16(InitOptions, "Реактивная обратная мощность", "квар") { NameKey = VariableIdentification.VariableName.REACTIVE_NEGATIVE_ENERGY_FOR_PERIOD, UnitKey = VariableIdentification.VariableUnit.KILOVAR };

            // Power-profile group at address 0x0003, holding the four values in the order active
            // direct, active reverse, reactive direct, reactive reverse.
            G_ArchiveEnergyPowerValue = new GroupOfVariables(0x0003, "Среднее значение профиля мощности");
            // Function 0x6 separates profile reads from the 0x5 energy reads and the 0x8 reads
            // used for the version and last-record info.
            G_ArchiveEnergyPowerValue.FunctionCodeRead = 0x6;
            G_ArchiveEnergyPowerValue.Add(activeDirectPowerArchiveAllTariffs);
            G_ArchiveEnergyPowerValue.Add(activeReversePowerArchiveAllTariffs);
            G_ArchiveEnergyPowerValue.Add(reactiveDirectPowerArchiveAllTariffs);
            G_ArchiveEnergyPowerValue.Add(reactiveReversePowerArchiveAllTariff);
            #endregion
        }

        /// <summary>
        /// Returns a new protocol object on each call, so callers do not share protocol state
        /// through this method.
        /// </summary>
        public override AProtocol GetDefaultProtocol()
        {
            return new MercuryThreePhaseProtocol();
        }
        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            // Default serial link for this meter: 9600 baud, 8 data bits, no parity and one stop
            // bit.
            return new LinkChannelSettingsSerialPort(
                baudrate: 9600,
                parity: Parity.None,
                stopBits: StopBits.One,
                dataBits: 8);
        }

        #endregion

        #region Задачи

        /// <summary>
        /// Archive 0 maps to the power-profile task and archive 2 to the day/month energy task for
        /// a group read with function 0x18, else to the monthly energy task. Any other number, or a
        /// task that reports it is not supported, returns null, so callers must check for null
        /// before running the result.
        /// </summary>
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            // For NUMBER_ARCHIVE_1, the power-profile task is built only when its IsTaskSupported
            // check agrees. If it does not, control skips the other branch and reaches the null
            // return.
            if (archiveModel.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_1)
            {
                // The support check takes both this device and the request, so the answer can
                // depend on either one.
                if (MercuryThreePhasePowerArchiveTask.IsTaskSupported(this, archiveModel))
                {
                    return new MercuryThreePhasePowerArchiveTask(this, archiveModel, taskProgress);
                }
            }
            else if (archiveModel.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_2)
            {
                // For NUMBER_ARCHIVE_2, the month-day task is tried first. When both tasks report
                // support, the month-day task is chosen and the monthly task is never considered.
                if (MercuryThreePhaseEnergyMonthDayArchiveTask.IsTaskSupported(this, archiveModel))
                {
                    return new MercuryThreePhaseEnergyMonthDayArchiveTask(this, archiveModel, taskProgress);
                }
                // Reached only when the month-day task declines. This is the fallback for archive
                // 2 requests.
                if (MercuryThreePhaseEnergyMonthArchiveTask.IsTaskSupported(this, archiveModel))
                {
                    return new MercuryThreePhaseEnergyMonthArchiveTask(this, archiveModel, taskProgress);
                }
            }

            // Any other archive number, or a declined check in either branch, ends here.
            return null;
        }
        #endregion
    }
}
