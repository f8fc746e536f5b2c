namespace UniversalDeviceManager.VariableIdentification
{
    /// <summary>
    /// Маски переменных приборов протокола Zendadex NEO. The values of the quantities that the
    /// Mars maps read too are theirs; the wired-input settings and pulse counters 3-4 appear in no
    /// other map, so their numbers are chosen here from free parameter numbers and archive bits.
    /// </summary>
    public enum MaskOfVar : uint
    {
        Version = 5,
        NormalWorkingTime = 24,
        DateTime = 44,

        FlowTemperature = 0x00000004,
        ReturnTemperature = 0x00000008,
        EnergyHeat = 0x00000040,
        VolumeOfFluid = 0x00000080,

        ArchiveImpIn1 = 0x00000200,
        ArchiveImpIn2 = 0x00000400,
        ArchiveImpIn3 = 0x00040000,
        ArchiveImpIn4 = 0x00080000,

        AlarmInNormalLevel = 400,
        DebouncingTimeIn1 = 401,
        DebouncingTimeIn2 = 402,
        DebouncingTimeIn3 = 403,
        DebouncingTimeIn4 = 404,
        ContMechCapacityIn1MaxM3 = 405,
        ContMechCapacityIn2MaxM3 = 406,
        ContMechCapacityIn3MaxM3 = 407,
        ContMechCapacityIn4MaxM3 = 408,
    }
}
