/*
 * Models a heat-metering device that speaks the BelnoVex protocol as a set of slave variables.
 * LoadMap builds the commands, the standalone read variables and three groups of flagged
 * variables, then registers the running-totals group and the current-readings group with the
 * device. Each command and standalone read variable carries its own BelnoVex function code.
 * Grouped values instead carry a power-of-two flag and are read through their group's function
 * code. Multi-byte values share one big-endian InitOptions instance, and VariableMathAction
 * supplies the scaling that turns the raw version number into a physical value.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Every public field below is null until LoadMap runs, so nothing may read them before the
    /// base class has loaded the map.
    /// </summary>
    [Serializable]
    public class VisTDevice : SlaveDevice, IBelnoVexDevice
    {
        /// <summary>
        /// This one instance fixes the big-endian byte order for every multi-byte variable built in
        /// LoadMap; single-byte variables are built without it because byte order cannot matter for
        /// them. C# runs field initializers before the base-class constructor, so this value is
        /// already set even if LoadMap is reached from a base constructor.
        /// </summary>
        public readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.BE_87654321);

        /// <summary>
        /// Команда "Открыть соединение с устройством"
        /// </summary>
        public SlaveVarCommand C_OpenConnect;

        /// <summary>
        /// Команда "Закрыть соединение с устройством"
        /// </summary>
        public SlaveVarCommand C_ClosedConnect;

        /// <summary>
        /// Команда "Запуска поверочного накопления" 
        /// </summary>
        public SlaveVarCommand C_Start;

        /// <summary>
        /// Команда "Остановка поверочного накопления"
        /// </summary>
        public SlaveVarCommand C_Stop;

        /// <summary>
        /// Команда "Выделить канал устройства"
        /// </summary>
        public SlaveVarCommand C_SelectChannel;

        /// <summary>
        /// Команда "Переключить на следующий канал устройства"
        /// </summary>
        public SlaveVarCommand C_NextChannel;

        /// <summary>
        /// Команда "Переключить на предыдущий канал устройства"
        /// </summary>
        public SlaveVarCommand C_BackChannel;

        /// <summary>
        /// Переменная "Время устройства"
        /// </summary>
        public SlaveVarDateTime R_Time;

        /// <summary>
        /// Переменная "Дата устройства"
        /// </summary>
        public SlaveVarDateTime R_Date;

        /// <summary>
        /// Переменная "Версия устройства" (Физ. значение = "сырое" / 100)
        /// </summary>
        public SlaveVarUInt32 R_DeviceVersion;

        /// <summary>
        /// Параметры наработки прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_TotalHours;

        /// <summary>
        /// Параметры наработки прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_TotalFeedVolume;

        /// <summary>
        /// Параметры наработки прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_TotalReverseVolume;

        /// <summary>
        /// Параметры наработки прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_TotalRechargeVolume;

        /// <summary>
        /// Параметры наработки прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_TotalFeedMass;

        /// <summary>
        /// Параметры наработки прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_TotalReverseMass;

        /// <summary>
        /// Параметры наработки прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_AccumulatingTotalFeed;

        /// <summary>
        /// Параметры наработки прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_Energy;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_VolumetricServingRate;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_ReverseVolumetricFlowRate;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_VolumetricFeedRate;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_FeedMassFlowRate;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_ReverseMassFlowRate;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_MassFeedConsumption;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_FlowTemperature;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_ReverseTemperature;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_TemperatureFeed;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_AmbientTemperature;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_SupplyPressure;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_ReversePressure;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_FeedPressure;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_ThermalCapacity;

        /// <summary>
        /// Текущие параметры прибора (массив переменных)
        /// </summary>
        public SlaveVarArray R_MaskCurrentErrors;

        /// <summary>
        /// Архивная переменная "Время наработки"
        /// </summary>
        public SlaveVarByte R_TimeBetween;

        /// <summary>
        /// Архивная переменная "Объём подающий"
        /// </summary>
        public SlaveVarInt32 R_AmountOfFeed;

        /// <summary>
        /// Архивная переменная "Объём обратный"
        /// </summary>
        public SlaveVarInt32 R_AmountOfReverse;

        /// <summary>
        /// Архивная переменная "Объём подпитки"
        /// </summary>
        public SlaveVarInt32 R_QuantityOfRecharge;

        /// <summary>
        /// Архивная переменная "Масса подающая"
        /// </summary>
        public SlaveVarInt32 R_FeedWeight;

        /// <summary>
        /// Архивная переменная "Масса обратная"
        /// </summary>
        public SlaveVarInt32 R_ReverseWeight;

        /// <summary>
        /// Архивная переменная "Масса подпитки"
        /// </summary>
        public SlaveVarInt32 R_FeedCharge;

        /// <summary>
        /// Архивная переменная "Средняя температура подающая"
        /// </summary>
        public SlaveVarInt16 R_AverageFlowTemperature;

        /// <summary>
        /// Архивная переменная "Средняя температура обратная"
        /// </summary>
        public SlaveVarInt16 R_AverageReturnTemperature;

        /// <summary>
        /// Архивная переменная "Средняя температура подпитки"
        /// </summary>
        public SlaveVarInt16 R_AverageMakeUpTemperature;

        /// <summary>
        /// Архивная переменная "Средняя температура окружающей среды"
        /// </summary>
        public SlaveVarInt16 R_AverageAmbientTemperature;

        /// <summary>
        /// Архивная переменная "Среднее давление подающее"
        /// </summary>
        public SlaveVarByte R_MediumPressureFeed;

        /// <summary>
        /// Архивная переменная "Среднее давление обратное"
        /// </summary>
        public SlaveVarByte R_AverageReversePressure;

        /// <summary>
        /// Архивная переменная "Среднее давление подпитки"
        /// </summary>
        public SlaveVarByte R_MediumChargePressure;

        /// <summary>
        /// Архивная переменная "Тепловая энергия"
        /// </summary>
        public SlaveVarInt32 R_ThermalEnergy;

        /// <summary>
        /// Архивная переменная "Маска ошибок"
        /// </summary>
        public SlaveVarUInt32 R_ArchiveMaskOfErrors;

        /// <summary>
        /// Архивная переменная "Время расход меньше минимального"
        /// </summary>
        public SlaveVarByte R_ConsumptionTimeLessThanMin;

        /// <summary>
        /// Архивная переменная "Время расход больше максимального"
        /// </summary>
        public SlaveVarByte R_ConsumptionTimeLessThanMax;

        /// <summary>
        /// Архивная переменная "Время delta_T меньше минимальной"
        /// </summary>
        public SlaveVarByte R_DeltaTimeLessThanMin;

        /// <summary>
        /// Архивная переменная "Время отсутствия электропитания"
        /// </summary>
        public SlaveVarByte R_AbsenceOfPowerSupply;

        /// <summary>
        /// Архивная переменная "Общее учтённое время ( для разделённых систем)"
        /// </summary>
        public SlaveVarByte R_TotalRecordedTime;

        /// <summary>
        /// Архивная переменная "Время простоя"
        /// </summary>
        public SlaveVarByte R_DownTime;


        /// <summary>
        /// Группа прочитанных переменных "Параметры наработки прибора"
        /// </summary>
        public GroupOfVariables G_Group;

        /// <summary>
        /// Группа прочитанных переменных "Текущие параметры прибора"
        /// </summary>
        public GroupOfVariables G_CurrentGroup;

        /// <summary>
        /// Группа прочитанных переменных "Архивные записи"
        /// </summary>
        public GroupOfVariables G_ArchiveGroup;

        /// <summary>
        /// These four archive members are auto-properties rather than fields, but LoadMap fills
        /// them the same way, and none of them is added to a group.
        /// </summary>
        public SlaveVarCommand C_SelectArchiveNew { get; set; }
        /// <summary>
        /// Selects the oldest archive record, the counterpart of C_SelectArchiveNew above.
        /// </summary>
        public SlaveVarCommand C_SelectArchiveOld { get; set; }
        /// <summary>
        /// Selects one archive record whose position is supplied as the command's parameter.
        /// </summary>
        public SlaveVarCommand C_SelectArchiveRow { get; set; }
        /// <summary>
        /// Holds the archive header as an undecoded byte block, read with ARCHIVE_H.
        /// </summary>
        public SlaveVarBytes R_GetArchiveHeader { get; set; }

        /// <summary>
        /// The order inside this method matters: each array is filled before it joins its group,
        /// each group is filled before it is registered, and the order of Add calls sets the order
        /// of values inside a group. Commands here only get a function code, with no payload
        /// configured.
        /// </summary>
        protected override void LoadMap()
        {
            // Each of these commands pairs a display label with one BelnoVex command code.
            C_OpenConnect = new SlaveVarCommand("Открыть соединение с устройством")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.CALL_CMD
            };
            C_ClosedConnect = new SlaveVarCommand("Закрыть соединение с устройством")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.END_CMD
            };
            C_Start = new SlaveVarCommand("Запуска поверочного накопления")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.START_CMD
            };
            C_Stop = new SlaveVarCommand("Остановка поверочного накоплени")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.STOP_CMD
            };
            C_SelectChannel = new SlaveVarCommand("Выделить канал устройства")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.VDN_CMD
            };
            C_NextChannel = new SlaveVarCommand("Переключить на следующий канал устройства")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.NEXT_CHANNEL_CMD
            };
            C_BackChannel = new SlaveVarCommand("Переключить на предыдущий канал устройства")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.BACK_CHANNEL_CMD
            };
            // Must be given the record position as its parameter, unlike the commands above, which
            // need none.
            C_SelectArchiveRow = new SlaveVarCommand("Указание прибору подготовить для передачи указанную в качестве параметра запись")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.ARCHIVE_SET_CMD
            };
            // Selects the newest archive record of the current virtual device, so reading can
            // start from the latest entry.
            C_SelectArchiveNew = new SlaveVarCommand("Указание прибору подготовить для передачи последнюю (самую новую) архивную запись текущего виртуального прибора.")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.ARCHIVE_NEW_CMD
            };
            C_SelectArchiveOld = new SlaveVarCommand("Указание прибору подготовить для передачи первую (самую старую) архивную запись текущего виртуального прибора.")
            {
                FunctionCodeCommand = (uint)FunctionCodeBelnoVex.ARCHIVE_OLD_CMD
            };

            // Kept as raw bytes, so any decoding of the header is left to the code that consumes
            // it.
            R_GetArchiveHeader = new SlaveVarBytes("Запрос заголовка архива текущего виртуального прибора")
            {
                FunctionCodeRead = (uint)FunctionCodeBelnoVex.ARCHIVE_H
            };
            // Time and date are two separate reads with their own function codes, and both use the
            // date-time variable type without InitOptions.
            R_Time = new SlaveVarDateTime("Время устройства")
            {
                FunctionCodeRead = (uint)FunctionCodeBelnoVex.TIME_READ
            };
            R_Date = new SlaveVarDateTime("Дата устройства")
            {
                FunctionCodeRead = (uint)FunctionCodeBelnoVex.DATE_READ
            };
            // The scale factor is stored as 100 with MathDiv. Because 100 is not below 9, MathDiv
            // uses it as a literal divisor: a raw value of 123 becomes 1.23. A stored coefficient
            // of 2 would give the same result, since 2 is turned into 10^2.
            R_DeviceVersion = new SlaveVarUInt32(InitOptions, "Версия устройства")
            {
                FunctionCodeRead = (uint)FunctionCodeBelnoVex.VER_READ,
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv
            };

            // Every array in this group pairs a 32-bit big-endian value with a one-byte precision
            // field, as the labels say, and carries a distinct power-of-two flag: 0x01 here, then
            // 0x02, 0x04 and so on up to 0x80 for energy.
            R_TotalHours = new SlaveVarArray(0x01);
            R_TotalHours.Add(new SlaveVarInt32(InitOptions, "Время наработки", "час."));
            R_TotalHours.Add(new SlaveVarByte("Точность представления времени наработки "));

            R_TotalFeedVolume = new SlaveVarArray(0x02);
            R_TotalFeedVolume.Add(new SlaveVarInt32(InitOptions, "Нарастающий итог подающего объёма", "м3"));
            R_TotalFeedVolume.Add(new SlaveVarByte("Точность представления подающего объёма "));

            R_TotalReverseVolume = new SlaveVarArray(0x04);
            R_TotalReverseVolume.Add(new SlaveVarInt32(InitOptions, "Нарастающий итог обратного объёма", "м3"));
            R_TotalReverseVolume.Add(new SlaveVarByte("Точность представления обратного объёма"));

            R_TotalRechargeVolume = new SlaveVarArray(0x08);
            R_TotalRechargeVolume.Add(new SlaveVarInt32(InitOptions, "Нарастающий итог объёма подпитки", "м3"));
            R_TotalRechargeVolume.Add(new SlaveVarByte("Точность представления объёма подпитки"));

            R_TotalFeedMass = new SlaveVarArray(0x10);
            R_TotalFeedMass.Add(new SlaveVarInt32(InitOptions, "Нарастающий итог подающей массы", "т"));
            R_TotalFeedMass.Add(new SlaveVarByte("Точность представления подающей массы"));

            R_TotalReverseMass = new SlaveVarArray(0x20);
            R_TotalReverseMass.Add(new SlaveVarInt32(InitOptions, "Нарастающий итог обратной массы", "т"));
            R_TotalReverseMass.Add(new SlaveVarByte("Точность представления обратной массы"));

            R_AccumulatingTotalFeed = new SlaveVarArray(0x40);
            R_AccumulatingTotalFeed.Add(new SlaveVarInt32(InitOptions, "Нарастающий итог массы подпитки", "т"));
            R_AccumulatingTotalFeed.Add(new SlaveVarByte("Точность представления массы подпитки"));

            // Energy is the only running total held as an unsigned 64-bit value rather than a
            // signed 32-bit one, so its slot in the group is wider than the others.
            R_Energy = new SlaveVarArray(0x80);
            R_Energy.Add(new SlaveVarUInt64(InitOptions, "Нарастающий итог тепловой энергии", "Гкал"));
            R_Energy.Add(new SlaveVarByte("Точность представления тепловой энергии"));

            // Reads every running total with function code MON_G. The arrays are added in ascending
            // flag order, which also keeps the layout order.
            G_Group = new GroupOfVariables("Параметры наработки прибора")
            {
                FunctionCodeRead = (uint)FunctionCodeBelnoVex.MON_G
            };
            // The eight flags 0x01 through 0x80 together fill exactly one byte, 0xFF, when all
            // totals are present.
            G_Group.Add(R_TotalHours);
            G_Group.Add(R_TotalFeedVolume);
            G_Group.Add(R_TotalReverseVolume);
            G_Group.Add(R_TotalRechargeVolume);
            G_Group.Add(R_TotalFeedMass);
            G_Group.Add(R_TotalReverseMass);
            G_Group.Add(R_AccumulatingTotalFeed);
            G_Group.Add(R_Energy);

            // The flags start again at 0x01 here, so the same numbers appear in both groups. The
            // two groups are read with different function codes.
            R_VolumetricServingRate = new SlaveVarArray(0x01);
            R_VolumetricServingRate.Add(new SlaveVarInt32(InitOptions, "Расход подающий объёмный", "м3/ч"));
            R_VolumetricServingRate.Add(new SlaveVarByte("Точность представления подающего расхода"));

            R_ReverseVolumetricFlowRate = new SlaveVarArray(0x02);
            R_ReverseVolumetricFlowRate.Add(new SlaveVarInt32(InitOptions, "Расход обратный объёмный", "м3/ч"));
            R_ReverseVolumetricFlowRate.Add(new SlaveVarByte("Точность представления обратного расхода "));

            R_VolumetricFeedRate = new SlaveVarArray(0x04);
            R_VolumetricFeedRate.Add(new SlaveVarInt32(InitOptions, "Расход подпитки объёмный", "м3/ч"));
            R_VolumetricFeedRate.Add(new SlaveVarByte("Точность представления расхода подпитки"));

            R_FeedMassFlowRate = new SlaveVarArray(0x08);
            R_FeedMassFlowRate.Add(new SlaveVarInt32(InitOptions, "Расход подающий массовый", "т/ч"));
            R_FeedMassFlowRate.Add(new SlaveVarByte("Точность представления подающего расхода"));

            R_ReverseMassFlowRate = new SlaveVarArray(0x10);
            R_ReverseMassFlowRate.Add(new SlaveVarInt32(InitOptions, "Расход обратный массовый", "т/ч"));
            R_ReverseMassFlowRate.Add(new SlaveVarByte("Точность представления обратного расхода"));

            R_MassFeedConsumption = new SlaveVarArray(0x20);
            R_MassFeedConsumption.Add(new SlaveVarInt32(InitOptions, "Расход подпитки массовый", "т/ч"));
            R_MassFeedConsumption.Add(new SlaveVarByte("Точность представления расхода подпитки"));

            // Temperatures are read as signed 16-bit values, like the matching archive averages.
            R_FlowTemperature = new SlaveVarArray(0x40);
            // Temperatures keep the value-plus-precision-byte pair, but the value is two bytes
            // wide rather than four.
            R_FlowTemperature.Add(new SlaveVarInt16(InitOptions, "Темпеpатуpа подающая", "°С"));
            R_FlowTemperature.Add(new SlaveVarByte("Точность представления подающей температуры"));

            R_ReverseTemperature = new SlaveVarArray(0x80);
            R_ReverseTemperature.Add(new SlaveVarInt16(InitOptions, "Темпеpатуpа обратная", "°С"));
            R_ReverseTemperature.Add(new SlaveVarByte("Точность представления обратной температуры"));

            R_TemperatureFeed = new SlaveVarArray(0x100);
            R_TemperatureFeed.Add(new SlaveVarInt16(InitOptions, "Темпеpатуpа подпитки", "°С"));
            R_TemperatureFeed.Add(new SlaveVarByte("Точность представления температуры подпитки "));

            R_AmbientTemperature = new SlaveVarArray(0x200);
            R_AmbientTemperature.Add(new SlaveVarInt16(InitOptions, "Темпеpатуpа окружающей среды", "°С"));
            R_AmbientTemperature.Add(new SlaveVarByte("Точность представления температуры окружающей среды"));

            // Pressures are single unsigned bytes in "ат", so each pressure array is two bytes
            // wide in total, and no byte order applies to either byte.
            R_SupplyPressure = new SlaveVarArray(0x400);
            R_SupplyPressure.Add(new SlaveVarByte("Давление подающее", "ат"));
            R_SupplyPressure.Add(new SlaveVarByte("Точность представления обратного давления"));

            R_ReversePressure = new SlaveVarArray(0x800);
            R_ReversePressure.Add(new SlaveVarByte("Давление обратное", "ат"));
            R_ReversePressure.Add(new SlaveVarByte("Точность представления обратного давления"));

            R_FeedPressure = new SlaveVarArray(0x1000);
            R_FeedPressure.Add(new SlaveVarByte("Давление подпитки", "ат"));
            R_FeedPressure.Add(new SlaveVarByte("Точность представления давления подпитки"));

            R_ThermalCapacity = new SlaveVarArray(0x2000);
            R_ThermalCapacity.Add(new SlaveVarInt32(InitOptions, "Тепловая мощность", "Гкал/ч "));
            R_ThermalCapacity.Add(new SlaveVarByte("Точность представления тепловой мощности"));

            // The error mask is the last of fifteen arrays, flag 0x4000. Its second element is an
            // unnamed byte that keeps the same two-element shape as every other array.
            R_MaskCurrentErrors = new SlaveVarArray(0x4000);
            R_MaskCurrentErrors.Add(new SlaveVarInt32(InitOptions, "Маска текущих ошибок"));
            R_MaskCurrentErrors.Add(new SlaveVarByte());


            // Reads all current readings with function code MON_C.
            G_CurrentGroup = new GroupOfVariables("Текущие параметры прибора")
            {
                FunctionCodeRead = (uint)FunctionCodeBelnoVex.MON_C
            };

            // These are added in ascending flag order, 0x01 through 0x4000, which matches the
            // order in which the arrays were built.
            G_CurrentGroup.Add(R_VolumetricServingRate);
            G_CurrentGroup.Add(R_ReverseVolumetricFlowRate);
            G_CurrentGroup.Add(R_VolumetricFeedRate);
            G_CurrentGroup.Add(R_FeedMassFlowRate);
            G_CurrentGroup.Add(R_ReverseMassFlowRate);
            G_CurrentGroup.Add(R_MassFeedConsumption);
            G_CurrentGroup.Add(R_FlowTemperature);
            G_CurrentGroup.Add(R_ReverseTemperature);
            G_CurrentGroup.Add(R_TemperatureFeed);
            G_CurrentGroup.Add(R_AmbientTemperature);
            G_CurrentGroup.Add(R_SupplyPressure);
            G_CurrentGroup.Add(R_ReversePressure);
            G_CurrentGroup.Add(R_FeedPressure);
            G_CurrentGroup.Add(R_ThermalCapacity);
            G_CurrentGroup.Add(R_MaskCurrentErrors);

            // Archive values are not wrapped in arrays and have no precision byte. Each variable
            // takes its flag directly as the first constructor argument. The flags run from 0x01
            // to 0x400000, and 0x100000 is assigned to no variable.
            R_TimeBetween = new SlaveVarByte(0x01, "Вpемя наpаботки", "час");
            R_AmountOfFeed = new SlaveVarInt32(0x02, InitOptions, "Объем подающий", "м3");
            R_AmountOfReverse = new SlaveVarInt32(0x04, InitOptions, "Объем обратный", "м3");
            R_QuantityOfRecharge = new SlaveVarInt32(0x08, InitOptions, "Объем подпитки", "м3");
            R_FeedWeight = new SlaveVarInt32(0x10, InitOptions, "Масса подающая", "т");
            R_ReverseWeight = new SlaveVarInt32(0x20, InitOptions, "Масса обратная", "т");
            R_FeedCharge = new SlaveVarInt32(0x40, InitOptions, "Масса подпитки", "т");
            // The archive temperature averages are signed 16-bit values, the same width as the
            // current temperatures.
            R_AverageFlowTemperature = new SlaveVarInt16(0x80, InitOptions, "Средняя темпеpатуpа подающая", "°С");
            R_AverageReturnTemperature = new SlaveVarInt16(0x100, InitOptions, "Средняя темпеpатуpа обратная", "°С");
            R_AverageMakeUpTemperature = new SlaveVarInt16(0x200, InitOptions, "Средняя темпеpатуpа подпитки", "°С");
            R_AverageAmbientTemperature = new SlaveVarInt16(0x400, InitOptions, "Средняя темпеpатуpа окружающей среды", "°С");
            // The archive pressure averages are single bytes in "ат", like the current pressures.
            R_MediumPressureFeed = new SlaveVarByte(0x800, "Среднее давление подающее", "ат");
            R_AverageReversePressure = new SlaveVarByte(0x1000, "Среднее давление обратное", "ат");
            R_MediumChargePressure = new SlaveVarByte(0x2000, "Среднее давление подпитки", "ат");
            R_ThermalEnergy = new SlaveVarInt32(0x4000, InitOptions, "Тепловая энергия", "Гкал");
            // Unlike the current error mask, which is read as a signed Int32, the archived error
            // mask is read as an unsigned 32-bit value.
            R_ArchiveMaskOfErrors = new SlaveVarUInt32(0x8000, InitOptions, "Маска ошибок");
            // From this point the flags go past 16 bits, so any mask that combines them needs more
            // than two bytes.
            R_ConsumptionTimeLessThanMin = new SlaveVarByte(0x10000, "Время расход меньше минимального", "час");
            R_ConsumptionTimeLessThanMax = new SlaveVarByte(0x20000, "Время расход больше максимального", "час");
            R_DeltaTimeLessThanMin = new SlaveVarByte(0x40000, "Время delta_T меньше минимальной", "час");
            R_AbsenceOfPowerSupply = new SlaveVarByte(0x80000, "Время отсутствия электропитания", "час");
            R_TotalRecordedTime = new SlaveVarByte(0x200000, "Общее учтённое время ( для разделённых систем)", "час");
            R_DownTime = new SlaveVarByte(0x400000, "Время простоя", "час");

            // Unlike the other two groups, this one gets no read function code here and is not
            // passed to AddGroupOfVariable below.
            G_ArchiveGroup = new GroupOfVariables("Архивные записи");
            G_ArchiveGroup.Add(R_TimeBetween);
            G_ArchiveGroup.Add(R_AmountOfFeed);
            G_ArchiveGroup.Add(R_AmountOfReverse);
            G_ArchiveGroup.Add(R_QuantityOfRecharge);
            G_ArchiveGroup.Add(R_FeedWeight);
            G_ArchiveGroup.Add(R_ReverseWeight);
            G_ArchiveGroup.Add(R_FeedCharge);
            G_ArchiveGroup.Add(R_AverageFlowTemperature);
            G_ArchiveGroup.Add(R_AverageReturnTemperature);
            G_ArchiveGroup.Add(R_AverageMakeUpTemperature);
            G_ArchiveGroup.Add(R_AverageAmbientTemperature);
            G_ArchiveGroup.Add(R_MediumPressureFeed);
            G_ArchiveGroup.Add(R_AverageReversePressure);
            G_ArchiveGroup.Add(R_MediumChargePressure);
            G_ArchiveGroup.Add(R_ThermalEnergy);
            G_ArchiveGroup.Add(R_ArchiveMaskOfErrors);
            G_ArchiveGroup.Add(R_ConsumptionTimeLessThanMin);
            G_ArchiveGroup.Add(R_ConsumptionTimeLessThanMax);
            G_ArchiveGroup.Add(R_DeltaTimeLessThanMin);
            G_ArchiveGroup.Add(R_AbsenceOfPowerSupply);
            G_ArchiveGroup.Add(R_TotalRecordedTime);
            G_ArchiveGroup.Add(R_DownTime);

            // Only the running-totals and current-readings groups are registered with this device,
            // and only after both are fully populated.
            SlaveDeviceUtilites.AddGroupOfVariable(G_Group, this);
            SlaveDeviceUtilites.AddGroupOfVariable(G_CurrentGroup, this);
        }

        /// <summary>
        /// The default link is a serial port built from 9600, Parity.None, StopBits.One and 8,
        /// passed in that order to the settings constructor.
        /// </summary>
        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }

        /// <summary>
        /// A new protocol instance is created on each call, so callers do not share protocol state
        /// through this method.
        /// </summary>
        public override AProtocol GetDefaultProtocol()
        {
            return new BelnoVexProtocol();
        }

        /// <summary>
        /// Only archive number 1 is supported. For any other archive number this method returns
        /// null, so callers must check for null before scheduling the task. The task receives this
        /// device together with the caller's archive arguments and optional progress object.
        /// </summary>
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            if (archiveModel.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_1)
                return new BelnoVexReadArchiveTask(this, archiveModel, taskProgress);
            return null;
        }
    }

    /// <summary>
    /// Scaling helpers for variable values. Each takes the raw value as an object and returns
    /// either a scaled double or the unchanged input.
    /// </summary>
    public static class VariableMathAction
    {
        /// <summary>
        /// A coefficient below 9 is treated as a power of ten, truncated to an int first: 2 becomes
        /// 100, 0.5 becomes 10^0 = 1, and -2 becomes 0.01, so the division then multiplies. A
        /// coefficient of 9 or more is used as the divisor itself. The value must parse as an int
        /// from its ToString text. A value such as 1.5, a null, or an unsigned number above
        /// 2147483647 fails the parse and is returned unchanged. Zero is also returned as the
        /// original object, not as 0.0.
        /// </summary>
        public static object MathDiv(object elm, double coefficient)
        {
            if (coefficient < 9)
                coefficient = Math.Pow(10, (int)coefficient);

            // The value is an int and the coefficient a double, so the division is done in
            // floating point: 7 / 100 gives 0.07, not 0.
            if (elm != null && int.TryParse(elm.ToString(), out var value))
            {
                if (value != 0)
                    return value / coefficient;
                return elm;
            }
            return elm;
        }

        /// <summary>
        /// Uses the same coefficient rule and the same fallbacks as MathDiv, but multiplies. With a
        /// coefficient of 2 and a raw value of 5, the coefficient becomes 100 and the result is
        /// 500.0. Unparseable, null or zero input comes back unchanged as the original object.
        /// </summary>
        public static object MathMul(object elm, double coefficient)
        {
            if (coefficient < 9)
                coefficient = Math.Pow(10, (int)coefficient);

            if (elm != null && int.TryParse(elm.ToString(), out var value))
            {
                if (value != 0)
                    return value * coefficient;
                return elm;
            }
            return elm;
        }
    }
}
