/*
 * Names the measurement units a variable can be expressed in. Each member has a Description
 * attribute holding its Russian label, either a symbol such as "м3/ч" or a full word such as
 * "Ампер". No member sets a value, so numbering follows declaration order from NONE at 0.
 */
namespace UniversalDeviceManager.VariableIdentification
{
    /// <summary>
    /// The underlying type is byte, so the enum fits in one byte and can hold at most 256 members.
    /// The current 29 run from NONE = 0 to MASSA = 28. Reordering members changes their stored byte
    /// values.
    /// </summary>
    public enum VariableUnit : byte
    {
        [System.ComponentModel.Description("")]
        NONE,

        [System.ComponentModel.Description("Метр")]
        METRE,

		[System.ComponentModel.Description("м2")]
        SQUARE_METER,

		[System.ComponentModel.Description("м3")]
        CUBIC_METER,

		[System.ComponentModel.Description("м3/ч")]
        CUBIC_METER_HOUR,

		[System.ComponentModel.Description("Килограмм")]
        KILOGRAM,

		[System.ComponentModel.Description("Килограмм-сила на квадратный сантиметр")]
        KILOGRAM_PER_SQUARE_CENTIMETRE,

		[System.ComponentModel.Description("Градус Цельсия")]
        DEGREE_CELSIUS,

		[System.ComponentModel.Description("Герц")]
        HERTZ,

		[System.ComponentModel.Description("Джоуль")]
        JOULE,

		[System.ComponentModel.Description("Гкал")]
        GCAL,

		[System.ComponentModel.Description("Гкал/с")]
        GCAL_SECOND,

		[System.ComponentModel.Description("Год")]
        YEAR,

		[System.ComponentModel.Description("Месяц")]
        MONTH,

		[System.ComponentModel.Description("День")]
        DAY,

		[System.ComponentModel.Description("Час")]
        HOUR,

		[System.ComponentModel.Description("Минута")]
        MINUTE,

		[System.ComponentModel.Description("Cекунда")]
        SECOND,

		[System.ComponentModel.Description("Вт")]
        WATT,
		
		[System.ComponentModel.Description("Вт*ч")]
        WATT_HOUR,

		[System.ComponentModel.Description("кВт*ч")]
        KILOWATT_HOUR,

		[System.ComponentModel.Description("квар*ч")]
        KILOVAR_HOUR,

		[System.ComponentModel.Description("кВт")]
        KILOWATT,

		[System.ComponentModel.Description("квар")]
        KILOVAR,

		[System.ComponentModel.Description("Вольт")]
        VOLTAGE,

		[System.ComponentModel.Description("Ампер")]
        AMPERE,

		[System.ComponentModel.Description("Грамм")]
        GRAMM,

        [System.ComponentModel.Description("Процент")]
        PERCENT,

        /// <summary>
        /// MASSA is the last member, at 28, with no trailing comma after it.
        /// </summary>
        [System.ComponentModel.Description("Масса")]
        MASSA
	}
}
