/*
 * Enumerates every device variable the manager can name, one member per variable. Each member
 * carries a Description attribute with its Russian display label. Some also carry an ObisCode
 * attribute with a six-group dotted code. Both attributes are metadata on the enum field, so they
 * are reached by reflection, not through the enum value itself. Members are grouped into families
 * (period and tariff energies, phases, channels, pulse inputs, linearization coefficients). Within
 * a family, the codes differ in one or two groups that track the number in the member name.
 */
namespace UniversalDeviceManager.VariableIdentification
{
    /// <summary>
    /// No member has an explicit value, so each number is its position: NONE is 0, DEVICE_ADDRESS
    /// 1, COOLANT_VALUE 2, and so on. Inserting, removing or reordering a member shifts the number
    /// of every member after it. Any value kept or exchanged as an integer would then map to a
    /// different member. New members are safest appended at the end.
    /// </summary>
    public enum VariableName
    {
        /// <summary>
        /// As the zero member, NONE is what default(VariableName) yields, so an unassigned field of
        /// this type reads as NONE. Its label is empty.
        /// </summary>
        [System.ComponentModel.Description("")]
        NONE,

		/// <summary>
		/// Members without an ObisCode attribute have no code at all, so a search over codes can
		/// never return them; they are reachable only by the member itself or by its label.
		/// </summary>
		[System.ComponentModel.Description("Адрес устройства")]
        DEVICE_ADDRESS,

		/// <summary>
		/// Every code in this enum has six dot-separated groups and ends in 255. A new code should
		/// keep that shape if it is compared as text with the existing ones.
		/// </summary>
		[System.ComponentModel.Description("Объем теплоносителя")]
		[ObisCode("6.0.2.0.0.255")]
        COOLANT_VALUE,

		[System.ComponentModel.Description("Версия прошивки")]
        FIRMWARE_VERSION,
		[System.ComponentModel.Description("Версия прошивки радиомодуля")]
        RADIO_FIRMWARE_VERSION,

		[System.ComponentModel.Description("Температура устройства")]
		[ObisCode("0.0.96.9.0.255")]
        TEMPERATURE_DEVICE,

		[System.ComponentModel.Description("Дата время")]
		[ObisCode("0.0.1.0.0.255")]
		DATE_TIME,

		[System.ComponentModel.Description("Временная зона")]
        TIME_ZONE,
		[System.ComponentModel.Description("Слово текущих ошибок")]
        WORD_OF_CURRENT_ERRORS,

		[System.ComponentModel.Description("Количество сбросов")]
        NUMBER_OF_RESETS,

		/// <summary>
		/// ENERGY and HEAT_ENERGY carry the identical code "6.0.1.0.0.255". A lookup from code to
		/// member therefore finds two matches and needs an extra rule to pick one.
		/// </summary>
		[System.ComponentModel.Description("Энергия")]
		[ObisCode("6.0.1.0.0.255")]
        ENERGY,

        #region Active and Reactive Direct and Reverse Energy in All Tariffs
        /// <summary>
        /// In these four period members, the third group runs 1 to 4 in the order the names give:
        /// active positive, active negative, reactive positive, reactive negative. The fourth group
        /// is 29. The totals below reuse the same third-group order with 8 as the fourth group.
        /// </summary>
        [System.ComponentModel.Description("Активная положительная энергия за период")]
		[ObisCode("1.0.1.29.0.255")]
        ACTIVE_POSITIVE_ENERGY_FOR_PERIOD,

		[System.ComponentModel.Description("Активная отрицательная энергия за период")]
		[ObisCode("1.0.2.29.0.255")]
        ACTIVE_NEGATIVE_ENERGY_FOR_PERIOD,

		[System.ComponentModel.Description("Реактивная положительная энергия за период")]
		[ObisCode("1.0.3.29.0.255")]
        REACTIVE_POSITIVE_ENERGY_FOR_PERIOD,

		[System.ComponentModel.Description("Реактивная отрицательная энергия за период")]
		[ObisCode("1.0.4.29.0.255")]
        REACTIVE_NEGATIVE_ENERGY_FOR_PERIOD,

        /// <summary>
        /// In the all-tariff block the fifth group is 0. Each tariff block below keeps the same
        /// first four groups and puts the tariff number in the fifth group. For example,
        /// REACTIVE_DIRECT_ENERGY_TARIFF_3 is "1.0.3.8.3.255": third group 3 for reactive direct,
        /// fifth group 3 for the tariff.
        /// </summary>
        [System.ComponentModel.Description("Активная прямая энергия по всем тарифам")]
		[ObisCode("1.0.1.8.0.255")]
		ACTIVE_DIRECT_ENERGY_ALL_TARIFFS,

		[System.ComponentModel.Description("Активная обратная энергия по всем тарифам")]
		[ObisCode("1.0.2.8.0.255")]
		ACTIVE_REVERSE_ENERGY_ALL_TARIFFS,

		[System.ComponentModel.Description("Реактивная прямая энергия по всем тарифам")]
		[ObisCode("1.0.3.8.0.255")]
		REACTIVE_DIRECT_ENERGY_ALL_TARIFFS,

		[System.ComponentModel.Description("Реактивная обратная энергия по всем тарифам")]
		[ObisCode("1.0.4.8.0.255")]
		REACTIVE_REVERSE_ENERGY_ALL_TARIFFS,
		#endregion

		#region Active and Reactive Direct and Reverse Energy in Tariff #1
		/// <summary>
		/// This block and the three that follow share one layout and differ only in the fifth
		/// group, which is 1, 2, 3 or 4 to match the tariff in the name.
		/// </summary>
		[System.ComponentModel.Description("Активная прямая энергия тариф: 1")]
		[ObisCode("1.0.1.8.1.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_1,

		[System.ComponentModel.Description("Активная обратная энергия тариф: 1")]
		[ObisCode("1.0.2.8.1.255")]
		ACTIVE_REVERSE_ENERGY_TARIFF_1,

		[System.ComponentModel.Description("Реактивная прямая энергия тариф: 1")]
		[ObisCode("1.0.3.8.1.255")]
		REACTIVE_DIRECT_ENERGY_TARIFF_1,

		[System.ComponentModel.Description("Реактивная обратная энергия тариф: 1")]
		[ObisCode("1.0.4.8.1.255")]
		REACTIVE_REVERSE_ENERGY_TARIFF_1,
		#endregion

		#region Active and Reactive Direct and Reverse Energy in Tariff #2
		[System.ComponentModel.Description("Активная прямая энергия тариф: 2")]
		[ObisCode("1.0.1.8.2.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_2,

		[System.ComponentModel.Description("Активная обратная энергия тариф: 2")]
		[ObisCode("1.0.2.8.2.255")]
		ACTIVE_REVERSE_ENERGY_TARIFF_2,

		[System.ComponentModel.Description("Реактивная прямая энергия тариф: 2")]
		[ObisCode("1.0.3.8.2.255")]
		REACTIVE_DIRECT_ENERGY_TARIFF_2,

		[System.ComponentModel.Description("Реактивная обратная энергия тариф: 2")]
		[ObisCode("1.0.4.8.2.255")]
		REACTIVE_REVERSE_ENERGY_TARIFF_2,
        #endregion

        #region Active and Reactive Direct and Reverse Energy in Tariff #3
		[System.ComponentModel.Description("Активная прямая энергия тариф: 3")]
		[ObisCode("1.0.1.8.3.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_3,

		[System.ComponentModel.Description("Активная обратная энергия тариф: 3")]
		[ObisCode("1.0.2.8.3.255")]
		ACTIVE_REVERSE_ENERGY_TARIFF_3,

		[System.ComponentModel.Description("Реактивная прямая энергия тариф: 3")]
		[ObisCode("1.0.3.8.3.255")]
		REACTIVE_DIRECT_ENERGY_TARIFF_3,

		[System.ComponentModel.Description("Реактивная обратная энергия тариф: 3")]
		[ObisCode("1.0.4.8.3.255")]
		REACTIVE_REVERSE_ENERGY_TARIFF_3,
        #endregion

        #region Active and Reactive Direct and Reverse Energy in Tariff #4
		[System.ComponentModel.Description("Активная прямая энергия тариф: 4")]
		[ObisCode("1.0.1.8.4.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_4,

		[System.ComponentModel.Description("Активная обратная энергия тариф: 4")]
		[ObisCode("1.0.2.8.4.255")]
		ACTIVE_REVERSE_ENERGY_TARIFF_4,

		[System.ComponentModel.Description("Реактивная прямая энергия тариф: 4")]
		[ObisCode("1.0.3.8.4.255")]
		REACTIVE_DIRECT_ENERGY_TARIFF_4,

		[System.ComponentModel.Description("Реактивная обратная энергия тариф: 4")]
		[ObisCode("1.0.4.8.4.255")]
		REACTIVE_REVERSE_ENERGY_TARIFF_4,
        #endregion

        /// <summary>
        /// In the per-phase members, phases 1, 2 and 3 set the third group to 21, 41 and 61, a step
        /// of 20. The fifth group holds the tariff. So tariff 2, phase 3 gives "1.0.61.8.2.255".
        /// </summary>
        [System.ComponentModel.Description("Энергия. Тариф: 1 Фаза: 1")]
		[ObisCode("1.0.21.8.1.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_1_PHASE_1,

		[System.ComponentModel.Description("Энергия. Тариф: 1 Фаза: 2")]
		[ObisCode("1.0.41.8.1.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_1_PHASE_2,

		[System.ComponentModel.Description("Энергия. Тариф: 1 Фаза: 3")]
		[ObisCode("1.0.61.8.1.255")]
        ACTIVE_DIRECT_ENERGY_TARIFF_1_PHASE_3,


        [System.ComponentModel.Description("Энергия. Тариф: 2 Фаза: 1")]
		[ObisCode("1.0.21.8.2.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_2_PHASE_1,

		[System.ComponentModel.Description("Энергия. Тариф: 2 Фаза: 2")]
		[ObisCode("1.0.41.8.2.255")]
        ACTIVE_DIRECT_ENERGY_TARIFF_2_PHASE_2,

		[System.ComponentModel.Description("Энергия. Тариф: 2 Фаза: 3")]
		[ObisCode("1.0.61.8.2.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_2_PHASE_3,


		[System.ComponentModel.Description("Энергия. Тариф: 3 Фаза: 1")]
		[ObisCode("1.0.21.8.3.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_3_PHASE_1,

		[System.ComponentModel.Description("Энергия. Тариф: 3 Фаза: 2")]
		[ObisCode("1.0.41.8.3.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_3_PHASE_2,

		[System.ComponentModel.Description("Энергия. Тариф: 3 Фаза: 3")]
		[ObisCode("1.0.61.8.3.255")]
        ACTIVE_DIRECT_ENERGY_TARIFF_3_PHASE_3,


        [System.ComponentModel.Description("Энергия. Тариф: 4 Фаза: 1")]
		[ObisCode("1.0.21.8.4.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_4_PHASE_1,

		[System.ComponentModel.Description("Энергия. Тариф: 4 Фаза: 2")]
		[ObisCode("1.0.41.8.4.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_4_PHASE_2,

		[System.ComponentModel.Description("Энергия. Тариф: 4 Фаза: 3")]
		[ObisCode("1.0.61.8.4.255")]
		ACTIVE_DIRECT_ENERGY_TARIFF_4_PHASE_3,

        /// <summary>
        /// The limit members and the TOTAL_ENERGY_PHASE members have no codes, so they exist only
        /// as names and labels.
        /// </summary>
        [System.ComponentModel.Description("Лимит энергии по 1-му тарифу")]
        LIMIT_ACTIVE_DIRECT_ENERGY_TARIFF_1,

        [System.ComponentModel.Description("Лимит энергии 2-му тарифу")]
		LIMIT_ACTIVE_DIRECT_ENERGY_TARIFF_2,

		[System.ComponentModel.Description("Лимит энергии 3-му тарифу")]
		LIMIT_ACTIVE_DIRECT_ENERGY_TARIFF_3,

		[System.ComponentModel.Description("Лимит энергии 4-му тарифу")]
        LIMIT_ACTIVE_DIRECT_ENERGY_TARIFF_4,

		[System.ComponentModel.Description("Суммарная энергия по 1-му тарифу")]
        TOTAL_ENERGY_PHASE_1,

        [System.ComponentModel.Description("Суммарная энергия 2-му тарифу")]
        TOTAL_ENERGY_PHASE_2,

        [System.ComponentModel.Description("Суммарная энергия 3-му тарифу")]
        TOTAL_ENERGY_PHASE_3,

        #region Instant Voltage And Amperage Values
		/// <summary>
		/// The voltage codes use third groups 32, 52 and 72, and the current codes use 31, 51 and
		/// 71. Both step by 20 per phase, the same as the per-phase energies. The fourth group is 7
		/// here instead of 8.
		/// </summary>
		[System.ComponentModel.Description("Напряжение на фазе 1")]
		[ObisCode("1.0.32.7.0.255")]
		VOLTAGE_PHASE_1,

		[System.ComponentModel.Description("Напряжение на фазе 2")]
		[ObisCode("1.0.52.7.0.255")]
        VOLTAGE_PHASE_2,

		[System.ComponentModel.Description("Напряжение на фазе 3")]
		[ObisCode("1.0.72.7.0.255")]
        VOLTAGE_PHASE_3,


        [System.ComponentModel.Description("Сила тока на фазе 1")]
		[ObisCode("1.0.31.7.0.255")]
		AMPERE_PHASE_1,

		[System.ComponentModel.Description("Сила тока на фазе 2")]
		[ObisCode("1.0.51.7.0.255")]
		AMPERE_PHASE_2,

		[System.ComponentModel.Description("Сила тока на фазе 3")]
		[ObisCode("1.0.71.7.0.255")]
		AMPERE_PHASE_3,
		#endregion

        /// <summary>
        /// The flow and return temperatures differ only in the third group, 10 versus 11.
        /// </summary>
        [System.ComponentModel.Description("Температура подачи")]
		[ObisCode("6.0.10.0.0.255")]
		FLOW_TEMPERATURE,

		[System.ComponentModel.Description("Температура обратки")]
		[ObisCode("6.0.11.0.0.255")]
		REVERSE_TEMPERATURE,

		/// <summary>
		/// REVERSE_VOLUME differs from WATER_VALUE ("8.0.1.0.0.255") only in the fifth group, 2
		/// versus 0. The two must stay distinct for a code search to tell them apart.
		/// </summary>
		[System.ComponentModel.Description("Обратный объем")]
		[ObisCode("8.0.1.0.2.255")]
		REVERSE_VOLUME,

        [System.ComponentModel.Description("Сбросы / ошибки")]
        RESETS_ERRORS,

        [System.ComponentModel.Description("Время работы без ошибок")]
        [ObisCode("0.0.96.8.0.255")]
        WORK_TIME_WITHOUT_ERRORS,

        [System.ComponentModel.Description("Время работы с ошибками")]
        [ObisCode("0.0.96.8.3.255")]
        WORK_TIME_WITH_ERRORS,

        [System.ComponentModel.Description("Общее время работы в часах")]
        WORK_TOTAL_TIME_HOURS,

        #region Error Codes
        [System.ComponentModel.Description("Код ошибки 1")]
        ERROR_CODE_1,

        [System.ComponentModel.Description("Код ошибки 2")]
        ERROR_CODE_2,

        [System.ComponentModel.Description("Код ошибки 3")]
        ERROR_CODE_3,

        [System.ComponentModel.Description("Коды состояния и диагностические коды")]
        STATUS_AND_DIAGNOSTIC_CODES,
        #endregion

        #region Instant Values ??Of Impulse Inputs
        /// <summary>
        /// For pulse inputs the second group is the input number 1 to 4, with a fourth group of 7.
        /// The consumption volumes below use the same second-group numbering with a fourth group of
        /// 0.
        /// </summary>
        [System.ComponentModel.Description("Импульсный вход 1")]
		[ObisCode("8.1.1.7.1.255")]
		PULSE_INPUT_1,

		[System.ComponentModel.Description("Импульсный вход 2")]
		[ObisCode("8.2.1.7.1.255")]
		PULSE_INPUT_2,

		[System.ComponentModel.Description("Импульсный вход 3")]
		[ObisCode("8.3.1.7.1.255")]
		PULSE_INPUT_3,

		[System.ComponentModel.Description("Импульсный вход 4")]
		[ObisCode("8.4.1.7.1.255")]
		PULSE_INPUT_4,
		#endregion

		#region Pulse Inputs And Impulse Consumption
		/// <summary>
		/// Channels 1 to 4 set the second group to their number. WATER_VALUE uses "8.0.1.0.0.255",
		/// with 0 in that group, so it does not collide with any channel.
		/// </summary>
		[System.ComponentModel.Description("Объем потребления канал 1")]
		[ObisCode("8.1.1.0.0.255")]
		VOLUME_OF_CONSUMPTION_CHANNEL_1,

		[System.ComponentModel.Description("Объем потребления канал 2")]
		[ObisCode("8.2.1.0.0.255")]
		VOLUME_OF_CONSUMPTION_CHANNEL_2,

		[System.ComponentModel.Description("Объем потребления канал 3")]
		[ObisCode("8.3.1.0.0.255")]
		VOLUME_OF_CONSUMPTION_CHANNEL_3,

		[System.ComponentModel.Description("Объем потребления канал 4")]
		[ObisCode("8.4.1.0.0.255")]
		VOLUME_OF_CONSUMPTION_CHANNEL_4,
		#endregion

		#region Instant Flows At Speed and Ultrasonic Flow Sensors
		[System.ComponentModel.Description("Объем воды")]
		[ObisCode("8.0.1.0.0.255")]
		WATER_VALUE,

		[System.ComponentModel.Description("Мгновенный поток")]
		INSTANT_FLOW,

		[System.ComponentModel.Description("Максимальный расход, м3/ч")]
		MAXIMUM_FLOW,

		[System.ComponentModel.Description("Минимальный расход, м3/ч")]
		MINIMUM_FLOW,
		#endregion

		#region Water Volumes By Flow Range
		[System.ComponentModel.Description("Объем воды > V qmax")]
		WATER_VOLUME_QMAX,

		[System.ComponentModel.Description("Доля накопленного потребления при расходах от Qmin до Qt, %")]
		WATER_VOLUME_QMIN_QT_PERCENT,

		[System.ComponentModel.Description("Доля накопленного потребления при расходах от Qt до Qn, %")]
		WATER_VOLUME_QT_QN_PERCENT,

		[System.ComponentModel.Description("Доля накопленного потребления при расходах от Qn до Qmax, %")]
		WATER_VOLUME_QN_QMAX_PERCENT,
        #endregion


        [System.ComponentModel.Description("Место установки")]
		INSTALLATION_LOCATION,

		[System.ComponentModel.Description("Коэффициент проточки")]
		FLOWING_COEFFICIENT,

		[System.ComponentModel.Description("Скорость оптического интерфейса")]
		SPEED_OF_OPTICAL_INTERFACE,

		[System.ComponentModel.Description("Инициализация процесса обновления ПО")]
		INIT_SOFTWARE_UPGRADE_PROCESS,

		[System.ComponentModel.Description("Режим автоопределения трубопровода")]
		PIPELINE_AUTO_DETECTION_MODE,

		[System.ComponentModel.Description("Серийный номер МК")]
		SERIAL_NUMBER_MK,

		[System.ComponentModel.Description("Тип прибора")]
		DEVICE_TYPE,

		[System.ComponentModel.Description("Тип интерфейсной платы")]
		TYPE_OF_INTERFACE_BOARD,

		[System.ComponentModel.Description("NFC")]
		NFC,

		[System.ComponentModel.Description("Единицы измерения энергии")]
		ENERGY_UNITS,

		[System.ComponentModel.Description("Тип экрана")]
		SCREEN_TYPE,

		/// <summary>
		/// The identifier contains the Greek letter Δ, which C# accepts in names. Code that refers
		/// to this member has to spell it with that exact character.
		/// </summary>
		[System.ComponentModel.Description("Минимальная ΔT")]
		MINIMUM_ΔT,

		[System.ComponentModel.Description("T мин горячей воды")]
		T_MIN_HOT_WATER,

		[System.ComponentModel.Description("Dy")]
		DY,

		[System.ComponentModel.Description("Qn")]
		QN,

		#region Linearization Coefficients
		/// <summary>
		/// The seven linearization members are consecutive, so TO_LINEARIZATION_0 + k gives
		/// coefficient k for k from 0 to 6. That arithmetic holds only while the block stays
		/// contiguous and in order.
		/// </summary>
		[System.ComponentModel.Description("К линеаризации 0")]
		TO_LINEARIZATION_0,

		[System.ComponentModel.Description("К линеаризации 1")]
		TO_LINEARIZATION_1,

		[System.ComponentModel.Description("К линеаризации 2")]
		TO_LINEARIZATION_2,

		[System.ComponentModel.Description("К линеаризации 3")]
		TO_LINEARIZATION_3,

		[System.ComponentModel.Description("К линеаризации 4")]
		TO_LINEARIZATION_4,

		[System.ComponentModel.Description("К линеаризации 5")]
		TO_LINEARIZATION_5,

        [System.ComponentModel.Description("К линеаризации 6")]
        TO_LINEARIZATION_6,
		#endregion

		[System.ComponentModel.Description("Командный регистр")]
		COMMAND_REGISTER,

		[System.ComponentModel.Description("Год выпуска")]
		YEAR_OF_ISSUE,

		[System.ComponentModel.Description("Дата поверки")]
		VERIFICATION_DATE,

		[System.ComponentModel.Description("Тип датчика оборотов крыльчатки")]
		TYPE_OF_IMPELLER_SPEED_SENSOR,

		[System.ComponentModel.Description("Гистерезис крыльчатки")]
		IMPELLER_HYSTERESIS,

		[System.ComponentModel.Description("Коррекция времени")]
		TIME_CORRECTION,

		[System.ComponentModel.Description("Размер метрологического журнала")]
		SIZE_OF_METROLOGICAL_JOURNAL,

		[System.ComponentModel.Description("Размер системного журнала")]
		SIZE_OF_SYSTEM_JOURNAL,

		[System.ComponentModel.Description("Размер общего журнала")]
		SIZE_OF_GENERAL_JOURNAL,

		[System.ComponentModel.Description("Индекс последней записи метрологического журнала")]
		INDEX_OF_LAST_METROLOGICAL_JOURNAL,

		[System.ComponentModel.Description("Индекс последней записи системного журнала")]
		INDEX_OF_LAST_SYSTEM_JOURNAL,

		[System.ComponentModel.Description("Индекс последней записи общего журнала")]
		INDEX_OF_LAST_GENERAL_JOURNAL,

		[System.ComponentModel.Description("Q переходный")]
		Q_TRANSITIONAL,

        // Radio Class Codes
		[System.ComponentModel.Description("Режим радиомодуля")]
		RADIO_MODE,

		[System.ComponentModel.Description("Сила сигнала радиомодуля")]
		RADIO_SIGNAL_STRENGTH,

		[System.ComponentModel.Description("Тест модуля радиомодуля")]
		RADIO_MODULE_TEST,

		[System.ComponentModel.Description("ADR (автоскорость)")]
		RADIO_ADR_AUTO_SPEED,

		[System.ComponentModel.Description("Подтверждение пакетов радиомодуля")]
		RADIO_CONFIRMATION_OF_PACKAGES,

		[System.ComponentModel.Description("RX1 Delay")]
		RADIO_RX1_DELAY,

		[System.ComponentModel.Description("Join Delay")]
		RADIO_JOIN_DELAY,

		[System.ComponentModel.Description("Количество повторов пакета")]
		RADIO_NUMBER_OF_PACKET_RETRIES,

		[System.ComponentModel.Description("Тип активации")]
		RADIO_ACTIVATION_TYPE,

		[System.ComponentModel.Description("DevAddr")]
		RADIO_DEV_ADDR,

		[System.ComponentModel.Description("devEUI")]
		RADIO_DEV_EUI,

		[System.ComponentModel.Description("AppEUI")]
		RADIO_APP_EUI,

		[System.ComponentModel.Description("Частота RX2")]
		RADIO_FREQUENCY_RX2,

		/// <summary>
		/// This label contains a composite-format placeholder, so one member can stand for several
		/// numbered frequencies. String.Format(label, 3) yields "Частота 3". Shown without
		/// formatting, the text keeps the literal "{0}".
		/// </summary>
		[System.ComponentModel.Description("Частота {0}")]
        RADIO_FREQUENCY_N,

        // Rs485 Class Code
        [System.ComponentModel.Description("Скорость RS485")]
        SPEED_RS485,

        /// <summary>
        /// The four price members follow the pulse inputs in name only; none carries a code.
        /// </summary>
        [System.ComponentModel.Description("Цена импульсного входа 1")]
		PRICE_PULSE_INPUT_1,

		[System.ComponentModel.Description("Цена импульсного входа 2")]
		PRICE_PULSE_INPUT_2,

		[System.ComponentModel.Description("Цена импульсного входа 3")]
		PRICE_PULSE_INPUT_3,

		[System.ComponentModel.Description("Цена импульсного входа 4")]
		PRICE_PULSE_INPUT_4,

		[System.ComponentModel.Description("Цена импульсного выхода")]
		PULSE_OUTPUT_PRICE,

		[System.ComponentModel.Description("Длительность выходного импульса")]
		OUTPUT_PULSE_DURATION,

		[System.ComponentModel.Description("Конфигурация входов")]
		INPUT_CONFIGURATION,

		[System.ComponentModel.Description("Конфигурация выходов")]
		OUTPUT_CONFIGURATION,

		[System.ComponentModel.Description("Нормальный уровень сторожевого входа")]
		ALARM_IN_NORMAL_LEVEL,

		[System.ComponentModel.Description("Время фильтра антидребезга входа 1")]
		DEBOUNCING_TIME_IN1,

		[System.ComponentModel.Description("Время фильтра антидребезга входа 2")]
		DEBOUNCING_TIME_IN2,

		[System.ComponentModel.Description("Время фильтра антидребезга входа 3")]
		DEBOUNCING_TIME_IN3,

		[System.ComponentModel.Description("Время фильтра антидребезга входа 4")]
		DEBOUNCING_TIME_IN4,

		[System.ComponentModel.Description("Проверка импульсного выхода")]
		PULSE_OUTPUT_CHECK,

		[System.ComponentModel.Description("Емкость счетного механизма на импульсном входе 1")]
		COUNT_MECH_CAPACITY_IN1_MAX_M3,

		[System.ComponentModel.Description("Емкость счетного механизма на импульсном входе 2")]
		COUNT_MECH_CAPACITY_IN2_MAX_M3,

		[System.ComponentModel.Description("Емкость счетного механизма на импульсном входе 3")]
		COUNT_MECH_CAPACITY_IN3_MAX_M3,

		[System.ComponentModel.Description("Емкость счетного механизма на импульсном входе 4")]
		COUNT_MECH_CAPACITY_IN4_MAX_M3,

		[System.ComponentModel.Description("Сопротивление T1")]
		RESISTANCE_T1,

		[System.ComponentModel.Description("Сопротивление T2")]
		RESISTANCE_T2,

		[System.ComponentModel.Description("Разность температур")]
		TEMPERATURE_DIFFERENCE,

		/// <summary>
		/// This code is the same one ENERGY carries, so a search by "6.0.1.0.0.255" can land on
		/// either member.
		/// </summary>
		[System.ComponentModel.Description("Тепловая энергия")]
		[ObisCode("6.0.1.0.0.255")]
		HEAT_ENERGY,

		[System.ComponentModel.Description("Мгновенная тепловая энергия")]
		INSTANT_HEAT_ENERGY,

		[System.ComponentModel.Description("Объем воды ниже T порог")]
		WATER_VOLUME_BELOW_T_THRESHOLD,

		[System.ComponentModel.Description("Объем воды выше или равно T порог")]
		VOLUME_WATER_GREATER_EQUAL,

		[System.ComponentModel.Description("Объем потока")]
		[ObisCode("6.0.9.0.0.255")]
		HOT_VOLUME_FLOW,

		[System.ComponentModel.Description("Значения активной мощности")]
		ACTIVE_POWER,

		[System.ComponentModel.Description("Адрес последней записи")]
		ADDRESS_OF_LAST_ENTRY,

		[System.ComponentModel.Description("Длительность периода интегрирования")]
		DURATION_OF_INTEGRATION_PERIOD,

		[System.ComponentModel.Description("Маска состояния")]
        STATUS_MASK,

		[System.ComponentModel.Description("Схема измерения по ТВ1")]
		MEASUREMENT_SCHEME_1,

		[System.ComponentModel.Description("Схема измерения по ТВ2")]
		MEASUREMENT_SCHEME_2,

		/// <summary>
		/// Here the second group is the channel number. Channel 2 with errors is "0.2.96.8.3.255",
		/// while the device-wide counterparts use 0 in that group.
		/// </summary>
		[System.ComponentModel.Description("Время работы без ошибок канал 1")]
		[ObisCode("0.1.96.8.0.255")]
		WORK_TIME_WITHOUT_ERRORS_CHANNEL_1,

		[System.ComponentModel.Description("Время работы с ошибками канал 1")]
		[ObisCode("0.1.96.8.3.255")]
		WORK_TIME_WITH_ERRORS_CHANNEL_1,

		[System.ComponentModel.Description("Время работы без ошибок канал 2")]
		[ObisCode("0.2.96.8.0.255")]
		WORK_TIME_WITHOUT_ERRORS_CHANNEL_2,

		[System.ComponentModel.Description("Время работы с ошибками канал 2")]
		[ObisCode("0.2.96.8.3.255")]
		WORK_TIME_WITH_ERRORS_CHANNEL_2,

		[System.ComponentModel.Description("Разность температур канал 1")]
		TEMPERATURE_DIFFERENCE_CHANNEL_1,

		[System.ComponentModel.Description("Разность температур канал 2")]
		TEMPERATURE_DIFFERENCE_CHANNEL_2,

		/********************************** MQTT Class Codes **********************************/
		[System.ComponentModel.Description("Сервисный пароль для записи радио параметров")]
		SERVICE_PASSWORD,

		[System.ComponentModel.Description("APN подключения")]
		APN_CONNECTION,

		[System.ComponentModel.Description("Частотные диапазоны")]
		RANGE,

		[System.ComponentModel.Description("Период передачи сообщений")]
		MESSAGE_TRANSMISSION_PERIOD,

		[System.ComponentModel.Description("International Mobile Subscriber Identity")]
		IMSI,

		/// <summary>
		/// T3412 and T3324 are named after mobile-network timers. Their labels spell the meaning
		/// out, because the names alone do not.
		/// </summary>
		[System.ComponentModel.Description("Periodic TAU")]
		T3412,

		[System.ComponentModel.Description("Active time для PSM в GSM модуле")]
		T3324,

		[System.ComponentModel.Description("Тип подключения")]
		CONNECTION_TYPE,

		[System.ComponentModel.Description("Сетевой адрес")]
		NETWORK_ADDRESS,

		[System.ComponentModel.Description("Сетевой порт")]
		NETWORK_PORT,

		[System.ComponentModel.Description("Логин")]
		MQTT_LOGIN,

		[System.ComponentModel.Description("Пароль")]
		MQTT_PASSWORD,

		[System.ComponentModel.Description("Топик для публикации")]
		MQTT_PUBLISH_TOPIC,

		/// <summary>
		/// MQTT_SUBSCRIBE_TOPIC is the last member, with no trailing comma. A member appended after
		/// it needs a comma added here.
		/// </summary>
		[System.ComponentModel.Description("Топик для подписки")]
        MQTT_SUBSCRIBE_TOPIC
    }
}
