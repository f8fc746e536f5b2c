namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Тарифы. Фаза 3.
    /// </summary>
    public enum TariffEnum : byte
    {
        /// <summary>
        /// The stored value is zero-based: the tariff number in the name is one more than its byte
        /// value, so TARIFF_1 is 0 and TARIFF_4 is 3. The values are set explicitly, so reordering
        /// the members leaves them unchanged, but renumbering changes the byte that any cast
        /// between TariffEnum and byte produces.
        /// </summary>
        TARIFF_1 = 0,
        TARIFF_2 = 1,
        TARIFF_3 = 2,
        /// <summary>
        /// TARIFF_4 is the last named value. Because the underlying type is byte, a cast from any
        /// byte compiles, yet only 0 to 3 have names here. Casting 4, for example, gives an unnamed
        /// value for which Enum.IsDefined returns false and ToString returns "4", so code that
        /// accepts a raw byte should check the range before relying on a name.
        /// </summary>
        TARIFF_4 = 3,
    }

    /// <summary>
    /// Первая часть запроса профиля мощности.
    /// </summary>
    public enum ProfileTypeEnum
    {
        /// <summary>
        /// Основной профиль
        /// </summary>
        MAIN,
        /// <summary>
        /// Дополнительный профиль
        /// </summary>
        ADDITIONAL
    }

    /// <summary>
    /// Запросы параметров. Фаза 3.
    /// </summary>
    public enum RequestsEnum : byte
    {
        /// <summary>
        /// Активная энергия прямого направления текущих суток с момента сброса.
        /// </summary>
        FROM_RESET,
        /// <summary>
        /// Активная энергия прямого направления текущего года в начале текущих суток с момента сброса.
        /// </summary>
        CURRENT_YEAR,
        /// <summary>
        /// Активная энергия прямого направления прошедшего года в начале текущих суток с момента сброса.
        /// </summary>
        PREVIOUS_YEAR,
        /// <summary>
        /// Активная энергия прямого направления текущего месяца с момента сброса.
        /// </summary>
        MONTH,
        /// <summary>
        /// Активная энергия прямого направления текущих суток в начале текущих суток с момента сброса.
        /// </summary>
        CURRENT_DAY,
        /// <summary>
        /// Активная энергия прямого направления предыдущих суток с момента сброса.
        /// </summary>
        PREVIOUS_DAY,
        /// <summary>
        /// Активная энергия прямого направления.
        /// </summary>
        ACTIVE_ENERGY_OF_FORWARD_DIRECTION,
        /// <summary>
        /// Начало текущего года. Используется только с #ProfileTypeEnum.
        /// </summary>
        BEGINNING_OF_CURRENT_YEAR = 9,
        /// <summary>
        /// Начало предыдущего года. Используется только с #ProfileTypeEnum.
        /// </summary>
        BEGINNING_OF_PREVIOUS_YEAR,
        /// <summary>
        /// Начало текущего месяца. Используется только с #ProfileTypeEnum.
        /// </summary>
        BEGINNING_OF_MONTH,
        /// <summary>
        /// Начало текущих суток. Используется только с #ProfileTypeEnum.
        /// </summary>
        START_OF_CURRENT_DAY,
        /// <summary>
        /// Начало предыдущих суток. Используется только с #ProfileTypeEnum.
        /// </summary>
        BEGINNING_OF_PREVIOUS_DAY,
    }

    /// <summary>
    /// Сезон года.
    /// </summary>
    public enum SeasonEnum : int
    {
        /// <summary>
        /// Зима.
        /// </summary>
        WINTER,
        /// <summary>
        /// Весна.
        /// </summary>
        SPRING,
        /// <summary>
        /// Лето.
        /// </summary>
        SUMMER,
        /// <summary>
        /// Осень.
        /// </summary>
        AUTUMN
    }

    /// <summary>
    /// День недели.
    /// </summary>
    public enum WeekDaysEnum : byte
    {
        /// <summary>
        /// Понедельник.
        /// </summary>
        MONDAY = 0x01,
        /// <summary>
        /// Вторник.
        /// </summary>
        TUESDAY,
        /// <summary>
        /// Среда.
        /// </summary>
        WEDNESDAY,
        /// <summary>
        /// Четверг.
        /// </summary>
        THURSDAY,
        /// <summary>
        /// Пятница.
        /// </summary>
        FRIDAY,
        /// <summary>
        /// Суббота.
        /// </summary>
        SATURDAY,
        /// <summary>
        /// Воскресенье.
        /// </summary>
        SUNDAY
    }

    /// <summary>
    /// Месяц года.
    /// </summary>
    public enum MonthOfYearEnum : int
    {
        /// <summary>
        /// 31 день.
        /// </summary>
        JANUARY = 31,
        /// <summary>
        /// 28 дней (29 дней по високосным годам).
        /// </summary>
        FEBRUARY = 28,
        /// <summary>
        /// 31 день.
        /// </summary>
        MARCH = 31,
        /// <summary>
        /// 30 дней.
        /// </summary>
        APRIL = 30,
        /// <summary>
        /// 31 день.
        /// </summary>
        MAY = 31,
        /// <summary>
        /// 30 дней.
        /// </summary>
        JUNE = 30,
        /// <summary>
        /// 31 день.
        /// </summary>
        JULY = 31,
        /// <summary>
        /// 31 день.
        /// </summary>
        AUGUST = 31,
        /// <summary>
        /// 30 дней.
        /// </summary>
        SEPTEMBER = 30,
        /// <summary>
        /// 31 день.
        /// </summary>
        OCTOBER = 31,
        /// <summary>
        /// 30 дней.
        /// </summary>
        NOVEMBER = 30,
        /// <summary>
        /// 31 день
        /// </summary>
        DECEMBER = 31,
    }
}
