namespace UniversalDeviceManager.VariableIdentification
{
    /// <summary>
    /// МАСКА ОБОЗНАЧЕНИЙ ЕДИНИЦ ИЗМЕРЕНИЙ И ИХ ЭКВИВАЛЕНТОВ.
    /// </summary>
    public enum MaskUnit : int
    {
        /// <summary>
        /// Без единицы или единица не определена.
        /// </summary>
        NONE = 0x00,
        /// <summary>
        /// год
        /// </summary>
        YEAR = 0x01,
        /// <summary>
        /// месяц
        /// </summary>
        MONTH = 0x02,
        /// <summary>
        /// неделя
        /// </summary>
        WEEK = 0x03,
        /// <summary>
        /// день
        /// </summary>
        DAY = 0x04,
        /// <summary>
        /// час
        /// </summary>
        HOUR = 0x05,
        /// <summary>
        /// минута
        /// </summary>
        MINUTE = 0x06,
        /// <summary>
        /// секунда
        /// </summary>
        SECOND = 0x07,
        /// <summary>
        /// градус, фазовый угол
        /// </summary>
        PHASE_ANGLE_DEGREE = 0x08,
        /// <summary>
        /// градус Цельсия
        /// </summary>
        TEMPERATURE = 0x09,
        /// <summary>
        /// местная валюта
        /// </summary>
        LOCAL_CURRENCY = 0x0A,
        /// <summary>
        /// метр
        /// </summary>
        LENGTH = 0x0B,
        /// <summary>
        /// метр/секунда
        /// </summary>
        SPEED = 0x0C,
        /// <summary>
        /// кубический метр
        /// </summary>
        VOLUME_CUBIC_METER = 0x0D,
        /// <summary>
        /// приведённый объём газа [м3]
        /// </summary>
        CORRECTED_VOLUME = 0x0E,
        /// <summary>
        /// кубический метр/час (объёмный расход)
        /// </summary>
        VOLUME_FLUX_HOUR = 0x0F,
        /// <summary>
        /// приведённый объём газа [м3/ч]
        /// </summary>
        CORRECTED_VOLUME_FLUXHOUR = 0x10,
        /// <summary>
        /// кубический метр/сутки (объёмный расход)
        /// </summary>
        VOLUME_FLUX_DAY = 0x11,
        /// <summary>
        /// приведённый объём газа [м3/д]
        /// </summary>
        CORRECTE_VOLUME_FLUX_DAY = 0x12,
        /// <summary>
        /// литр
        /// </summary>
        VOLUME_LITER = 0x13,
        /// <summary>
        /// килограмм
        /// </summary>
        MASS_KG = 0x14,
        /// <summary>
        /// ньютон
        /// </summary>
        FORCE = 0x15,
        /// <summary>
        /// QC ккал
        /// </summary>
        ENERGY = 0x16,
        /// <summary>
        /// паскаль PS
        /// </summary>
        PRESSURE_PASCAL = 0x17,
        /// <summary>
        /// бар P
        /// </summary>
        PRESSURE_BAR = 0x18,
        /// <summary>
        /// джоуль (энергия) E3
        /// </summary>
        ENERGY_JOULE = 0x19,
        /// <summary>
        /// ватт (тепловая мощность) Q1
        /// </summary>
        THERMAL_POWER = 0x1A,
        /// <summary>
        /// ватт (активная мощность) P3
        /// </summary>
        ACTIVE_POWER = 0x1B,
        /// <summary>
        /// вольт-ампер (кажущаяся мощность) S3
        /// </summary>
        APPARENT_POWER = 0x1C,
        /// <summary>
        /// вар (реактивная мощность) Q3
        /// </summary>
        REACTIVE_POWER = 0x1D,
        /// <summary>
        /// ватт-час (то же, что 31-д-25) W3
        /// </summary>
        ACTIVE_ENERGY = 0x1E,
        /// <summary>
        /// вольт-ампер час W3
        /// </summary>
        APPARENT_ENERGY = 0x1F,
        /// <summary>
        /// вар-час W3
        /// </summary>
        REACTIVE_ENERGY = 0x20,
        /// <summary>
        /// ампер I
        /// </summary>
        CURRENT= 0x21,
        /// <summary>
        /// кулон Q2
        /// </summary>
        ELECTRICAL_CHARGE= 0x22,
        /// <summary>
        /// вольт U
        /// </summary>
        VOLTAGE = 0x23,
        /// <summary>
        /// вольт на метр E
        /// </summary>
        ELECTRICAL_FIELD_STRENGTH = 0x24,
        /// <summary>
        /// фарад C
        /// </summary>
        CAPACITY= 0x25,
        /// <summary>
        /// ом R
        /// </summary>
        RESISTANCE= 0x26,
        /// <summary>
        /// ом · м2/м (удельное сопротивление) R/l
        /// </summary>
        RESISTIVITY= 0x27,
        /// <summary>
        /// вебер H
        /// </summary>
        MAGNETIC_FLUX= 0x28,
        /// <summary>
        /// тесла B
        /// </summary>
        INDUCTION= 0x29,
        /// <summary>
        /// ампер/метр H
        /// </summary>
        MAGNETIC= 0x2A,
        /// <summary>
        /// генри L
        /// </summary>
        INDUCTIVITY= 0x2B,
        /// <summary>
        /// герц
        /// </summary>
        FREQUENCY = 0x2C,
        /// <summary>
        /// безразмерные, пропорции, проценты, промилле активная мощность_k3
        /// </summary>
        ACTIVE = 0x2D,
        /// <summary>
        /// безразмерные, пропорции, проценты, промилле реактивная мощность_k3
        /// </summary>
        REACTIVE = 0x2E,
        /// <summary>
        /// безразмерные, пропорции, проценты, промилле кажущая мощность_k3
        /// </summary>
        APPARENT = 0x2F,
        /// <summary>
        /// кг/вольт-ампер реактивный V2O
        /// </summary>
        V260 = 0x30,
        /// <summary>
        /// кг/ампер A2O
        /// </summary>
        A260 = 0x31,
        /// <summary>
        /// килограмм в секунду [кг/с]
        /// </summary>
        MASS_KG_PER_SECOND = 0x32,
        /// <summary>
        /// сименс G
        /// </summary>
        CONDUCTANCE = 0x33,
        /// <summary>
        /// кельвин, тепловая сила H2O
        /// </summary>
        KELVIN= 0x34,
        /// <summary>
        /// кг/вольт-квадратный ампер/час [кг/В2/А2] H2O
        /// </summary>
        RU2H= 0x35,
        /// <summary>
        /// кг/ампер квадратный/час [кг/А2/ч] H2O
        /// </summary>
        RI2H = 0x36,
        /// <summary>
        /// безразмерные, проценты. Преобразование счётчика объёма k1
        /// </summary>
        CUBIC_METER_RV = 0x37,
        /// <summary>
        /// проценты k2
        /// </summary>
        PERCENTAGE = 0x38,
        /// <summary>
        /// ампер-час [А · ч]
        /// </summary>
        AMPERE_HOUR = 0x39,
        /// <summary>
        /// джоулей на кубический метр
        /// </summary>
        ENERGY_PER_VOLUME = 0x3C,
        /// <summary>
        /// вобе (объёмный расход газа, отнесённый к средней температуре)
        /// </summary>
        WOBBE = 0x3D,
        /// <summary>
        /// мольные проценты
        /// </summary>
        MOLE_PERCENT = 0x3E,
        /// <summary>
        /// килограмм на кубический метр
        /// </summary>
        MASS_DENSITY = 0x3F,
        /// <summary>
        /// паскаль-секунда (динамическая вязкость)
        /// </summary>
        PASCAL_SECOND = 0x40,
        /// <summary>
        /// джоуль на килограмм
        /// </summary>
        JOULE_KILOGRAM = 0x41,
        /// <summary>
        /// сигнал измерения и уровня шума
        /// </summary>
        SIGNAL_STRENGTH = 0x46,
        /// <summary>
        /// другая единица (без единицы)
        /// </summary>
        OTHER_UNIT = 0xFE,
        /// <summary>
        /// без единицы
        /// </summary>
        NO_UNIT = 0xFF
    }
}
