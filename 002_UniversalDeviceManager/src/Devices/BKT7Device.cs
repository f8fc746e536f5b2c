/*
 * Defines a Modbus RTU slave device with two measurement channels, labelled ТВ 1 and ТВ 2, and the
 * variable map used to poll it. LoadMap creates the date/time and device-info variables, the unit
 * and decimal-place parameter variables, and the per-channel data variables. It links each data
 * variable to its parameter pair through a BKT7VariableTag stored on its Tag, and gathers data,
 * parameters and status variables into G_AllCurrentVariableGroup. Initialization runs a
 * property-init task and waits for its callback, then reads the device-info array and passes the
 * upper bits of each measurement-scheme word to InitTW1 and InitTW2, which rename data variables
 * to match the scheme. Three counters shared by those two methods number repeated names across
 * both channels, and InitTW1 runs first, so ТВ 1 takes the lower numbers. The remaining overrides
 * supply the Modbus RTU protocol, serial-port defaults and the archive task.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Linq;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Devices
{
    [Serializable()]
    public class BKT7Device : SlaveDevice
    {
        #region Internal variable tag
        /// <summary>
        /// Pairs two parameter variables for one data variable. LoadMap always passes a unit
        /// variable (labelled "ед. измерения") as Measure, and as Accuracy either a decimal-places
        /// variable (labelled "кол-во знаков после запятой" or "резерв") or null. Instances go into
        /// a data variable's Tag. Several tags point at the same parameter objects, so a single
        /// read of one parameter serves every data variable that shares it.
        /// </summary>
        internal class BKT7VariableTag
        {
            public BKT7VariableTag(ASlaveVariable measure, ASlaveVariable accuracy)
            {
                Measure = measure;
                Accuracy = accuracy;
            }
            internal ASlaveVariable Measure;
            /// <summary>
            /// Null for the Qg and Qnt tags, which have no decimal-places variable, so any code
            /// that reads Accuracy has to allow for null.
            /// </summary>
            internal ASlaveVariable Accuracy;

        }
        #endregion
        #region Variables
        /// <summary>
        /// Device clock, read from 16379 with Modbus function 3 (Read Holding Registers). It is
        /// decoded with the given format string in big-endian order.
        /// </summary>
        public SlaveVarDateTime R_DateTime;
        /// <summary>
        /// Composite read at 16377. Its elements follow the order of the Add calls in LoadMap, and
        /// Initialization finds the two scheme words inside it by NameKey.
        /// </summary>
        public SlaveVarArray R_DeviceInfo;
        #endregion
        #region RM_VT_IT_ParametersVariables
        /// <summary>
        /// Array at 16380, read with function 3, made of one Int32 followed by one Int16.
        /// </summary>
        public SlaveVarArray M_ReadParamDevice;
        #endregion
        #region Tasks
        /// <summary>
        /// Последовательность обычных транзакций, необходимых для опроса текущих значений
        /// </summary>
        public SequentialTransactions TaskReadCurrentValue;
        #endregion
        /// <summary>
        /// Holds every data, parameter and status variable created in LoadMap, but not R_DateTime,
        /// R_DeviceInfo or M_ReadParamDevice. Only LoadMap assigns it, so it stays null until
        /// LoadMap has run.
        /// </summary>
        internal GroupOfVariables G_AllCurrentVariableGroup;

        /// <summary>
        /// Channel ТВ 1 data variables, at addresses 0x40000000 to 0x40000015 in LoadMap.
        /// R_tswTypeP and R_taTypeP sit in this block even though their labels name no channel.
        /// </summary>
        private SlaveVarInt16 R_T1_1Type;
        private SlaveVarInt16 R_T2_1Type;
        private SlaveVarInt16 R_T3_1Type;
        private SlaveVarInt32 R_V1_1Type;
        private SlaveVarInt32 R_V2_1Type;
        private SlaveVarInt32 R_V3_1Type;
        private SlaveVarInt32 R_M1_1Type;
        private SlaveVarInt32 R_M2_1Type;
        private SlaveVarInt32 R_M3_1Type;
        private SlaveVarInt16 R_P1_1Type;
        private SlaveVarInt16 R_P2_1Type;
        private SlaveVarInt32 R_Mg_1TypeP;
        private SlaveVarInt32 R_Qo_1TypeP;
        private SlaveVarInt32 R_Qg_1TypeP;
        private SlaveVarInt16 R_dt_1TypeP;
        private SlaveVarInt32 R_tswTypeP;
        private SlaveVarInt32 R_taTypeP;
        private SlaveVarInt32 R_QntType_1HIP;
        private SlaveVarInt32 R_QntType_1P;
        private SlaveVarInt32 R_G1Type;
        private SlaveVarInt32 R_G2Type;
        private SlaveVarInt32 R_G3Type;

        /// <summary>
        /// Channel ТВ 2 data variables, at 0x40000016 to 0x4000002B. InitTW2 renames the t, V and P
        /// variables among them according to the scheme.
        /// </summary>
        private SlaveVarInt16 R_t1_2Type;
        private SlaveVarInt16 R_t2_2Type;
        private SlaveVarInt32 R_t3_2Type;
        private SlaveVarInt32 R_V1_2Type;
        private SlaveVarInt32 R_V2_2Type;
        private SlaveVarInt32 R_V3_2Type;
        private SlaveVarInt32 R_M1_2Type;
        private SlaveVarInt32 R_M2_2Type;
        private SlaveVarInt32 R_M3_2Type;
        private SlaveVarInt16 R_P1_2Type;
        private SlaveVarInt16 R_P2_2Type;
        private SlaveVarInt32 R_Mg_2TypeP;
        private SlaveVarInt32 R_Qo_2TypeP;

        private SlaveVarInt32 R_Qg_2TypeP;
        private SlaveVarInt16 R_dt_2TypeP;
        private SlaveVarInt32 R_tsw_2TypeP;
        private SlaveVarInt32 R_ta_2TypeP;
        private SlaveVarInt32 R_Qnt_2TypeHIP;
        private SlaveVarInt32 R_Qnt_2TypeP;
        private SlaveVarInt32 R_G1_2Type;
        private SlaveVarInt32 R_G2_2Type;
        private SlaveVarInt32 R_G3_2Type;


        /// <summary>
        /// Unit parameters, one per quantity, shared by both channels through the tags.
        /// R_QntTypeHIM is an Int32 while all the others are single bytes.
        /// </summary>
        private SlaveVarByte R_tTypeM;
        private SlaveVarByte R_GTypeM;
        private SlaveVarByte R_VTypeM;
        private SlaveVarByte R_MTypeM;
        private SlaveVarByte R_PTypeM;
        private SlaveVarByte R_dtTypeM;
        private SlaveVarByte R_tswTypeM;
        private SlaveVarByte R_taTypeM;
        private SlaveVarByte R_MgTypeM;
        private SlaveVarByte R_QoTypeM;
        private SlaveVarByte R_QgTypeM;
        private SlaveVarInt32 R_QntTypeHIM;
        private SlaveVarByte R_QntTypeM;

        /// <summary>
        /// Decimal-place parameters referenced by the channel ТВ 1 tags. The temperature tags of
        /// both channels use R_tTypeFractDiNum.
        /// </summary>
        private SlaveVarInt32 R_tTypeFractDiNum;
        private SlaveVarInt32 R_GTypeFractDigNum1;
        private SlaveVarInt32 R_VTypeFractDigNum1;
        private SlaveVarInt32 R_MTypeFractDigNum1;
        private SlaveVarInt32 R_PTypeFractDigNum1;
        private SlaveVarInt32 R_dtTypeFractDigNum1;
        private SlaveVarInt32 R_tswTypeFractDigNum1;
        private SlaveVarInt32 R_taTypeFractDigNum1;
        private SlaveVarInt32 R_MgTypeFractDigNum1;
        private SlaveVarInt32 R_QoTypeFractDigNum1;

        /// <summary>
        /// Decimal-place parameters referenced by the channel ТВ 2 tags, except for temperature,
        /// whose ТВ 2 tags also point at R_tTypeFractDiNum.
        /// </summary>
        private SlaveVarInt32 R_tTypeFractDigNum2;
        private SlaveVarInt32 R_GTypeFractDigNum2;
        private SlaveVarInt32 R_VTypeFractDigNum2;
        private SlaveVarInt32 R_MTypeFractDigNum2;
        private SlaveVarInt32 R_PTypeFractDigNum2;
        private SlaveVarInt32 R_dtTypeFractDigNum2;
        private SlaveVarInt32 R_tswTypeFractDigNum2;
        private SlaveVarInt32 R_taTypeFractDigNum2;
        private SlaveVarInt32 R_MgTypeFractDigNum2;
        private SlaveVarInt32 R_QoTypeFractDigNum2;

        /// <summary>
        /// Status variables outside the tagged map, at 0x40000035 to 0x4000003A. R_P3P_Type is the
        /// one variable that both InitTW1 and InitTW2 rename.
        /// </summary>
        private SlaveVarByte R_NSPrintTypeM_1;
        private SlaveVarByte R_NSPrintTypeM_2;
        private SlaveVarInt16 R_QntNS_1;
        private SlaveVarInt16 R_QntNS_2;
        private SlaveVarInt32 R_DopInpImpP_Type;
        private SlaveVarInt16 R_P3P_Type;


        /// <summary>
        /// One tag per channel ТВ 1 data variable. Each is built in LoadMap and assigned to that
        /// variable's Tag, and tags for the same quantity hold the same two parameter objects.
        /// </summary>
        private BKT7VariableTag R_T1_1TypeTag;
        private BKT7VariableTag R_T2_1TypeTag;
        private BKT7VariableTag R_T3_1TypeTag;
        private BKT7VariableTag R_V1_1TypeTag;
        private BKT7VariableTag R_V2_1TypeTag;
        private BKT7VariableTag R_V3_1TypeTag;
        private BKT7VariableTag R_M1_1TypeTag;
        private BKT7VariableTag R_M2_1TypeTag;
        private BKT7VariableTag R_M3_1TypeTag;
        private BKT7VariableTag R_P1_1TypeTag;
        private BKT7VariableTag R_P2_1TypeTag;
        private BKT7VariableTag R_Mg_1TypePTag;
        private BKT7VariableTag R_Qo_1TypePTag;
        private BKT7VariableTag R_Qg_1TypePTag;
        private BKT7VariableTag R_dt_1TypePTag;
        private BKT7VariableTag R_tswTypePTag;
        private BKT7VariableTag R_taTypePTag;
        private BKT7VariableTag R_QntType_1HIPTag;
        private BKT7VariableTag R_QntType_1PTag;
        private BKT7VariableTag R_G1TypeTag;
        private BKT7VariableTag R_G2TypeTag;
        private BKT7VariableTag R_G3TypeTag;

        /// <summary>
        /// One tag per channel ТВ 2 data variable, built the same way as the ТВ 1 tags. They share
        /// unit objects with ТВ 1 but mostly use the ...Num2 decimal-place objects.
        /// </summary>
        private BKT7VariableTag R_T1_2TypeTag;
        private BKT7VariableTag R_T2_2TypeTag;
        private BKT7VariableTag R_T3_2TypeTag;
        private BKT7VariableTag R_V1_2TypeTag;
        private BKT7VariableTag R_V2_2TypeTag;
        private BKT7VariableTag R_V3_2TypeTag;
        private BKT7VariableTag R_M1_2TypeTag;
        private BKT7VariableTag R_M2_2TypeTag;
        private BKT7VariableTag R_M3_2TypeTag;
        private BKT7VariableTag R_P1_2TypeTag;
        private BKT7VariableTag R_P2_2TypeTag;
        private BKT7VariableTag R_Mg_2TypePTag;
        private BKT7VariableTag R_Qo_2TypePTag;
        private BKT7VariableTag R_Qg_2TypePTag;
        private BKT7VariableTag R_dt_2TypePTag;
        private BKT7VariableTag R_tsw_2TypePTag;
        private BKT7VariableTag R_ta_2TypePTag;
        private BKT7VariableTag R_Qnt_2TypeHIPTag;
        private BKT7VariableTag R_Qnt_2TypePTag;
        private BKT7VariableTag R_G1_2TypeTag;
        private BKT7VariableTag R_G2_2TypeTag;
        private BKT7VariableTag R_G3_2TypeTag;
        #region Constructor

        public byte? VersionServer;
        public byte? SchemeNumber;

        /// <summary>
        /// Word-cell, LE_12345678 options passed to every Int16, UInt16 and Int32 variable in the
        /// map. Single-byte variables are built without them.
        /// </summary>
        public readonly VariableInitOptions InitOptionsWord = new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.LE_12345678);

        /// <summary>
        /// Next suffix for extra supply-temperature names. It starts at 1, is advanced by InitTW1
        /// and then InitTW2, and is never reset, so a second Initialization on the same instance
        /// continues from the last number. For example, after scheme 0x08 on both channels it
        /// stands at 5.
        /// </summary>
        private ushort _temperatureFlowChannel = 1;
        /// <summary>
        /// Same numbering for extra volume names. Scheme 0x09 advances it by two without touching
        /// the other two counters.
        /// </summary>
        private ushort _flowVolumeWater = 1;
        /// <summary>
        /// Same numbering for extra overpressure names. Most schemes spend one value on R_P3P_Type,
        /// the only pressure variable that both channels rename.
        /// </summary>
        private ushort _flowOverpressure = 1;

        /// <summary>
        /// Sets the preamble model, the I/O timing limits and the current-value poll task. The
        /// variable map itself is built by LoadMap, not here.
        /// </summary>
        public BKT7Device() : base()
        {
            PreambleModel = new PreambleModel(
                255,
                2,
                PreambleModel.PreambleEnum.INCLUDES);

            // Answer timeout of 1500 ms, with 100 ms allowed for processing a request and 100 ms
            // between packets. Because base() has already run, this overwrites whatever IOTimings
            // the base constructor set.
            base.IOTimings = new SlaveIOTimings
            {
                MaxWaitAnswerMS = 1500,
                MinimumTimeToProcessRequestMS = 100,
                PacketToPacketIntervalMS = 100
            };
            // Poll sequence for current values, built around a BKT7DeviceReadCurrentVariableTask
            // bound to this device.
            TaskReadCurrentValue = new SequentialTransactions(this, new BKT7DeviceReadCurrentVariableTask(this));
        }
        #endregion
        /// <summary>
        /// Builds the whole variable map, and the order of its steps matters. The parameter
        /// variables must exist before the tags that reference them, and the tags must exist before
        /// the data variables that take them as Tag. Building them in any other order would store
        /// null references, because each constructor and initializer captures the field's value at
        /// that moment.
        /// </summary>
        protected override void LoadMap()
        {
            // Function code 3 is Modbus Read Holding Registers. The format string and the
            // BigEndian value tell SlaveVarDateTime how the fields are laid out.
            this.R_DateTime = new SlaveVarDateTime(16379, "Дата и время", "dd-MM-yy-hh-mm-ss-NN-NN", SlaveVarDateTime.ValueTypes.BigEndian)
            {
                NameKey = VariableName.DATE_TIME,
                FunctionCodeRead = 3,
            };

            this.R_DeviceInfo = new SlaveVarArray(16377)
            {
                FunctionCodeRead = 3,
            };
            // IsBCD marks the firmware byte as binary-coded decimal, so each nibble is one decimal
            // digit and a raw 0x21 reads as 21.
            this.R_DeviceInfo.Add(new SlaveVarByte("Номер версии ПО") { NameKey = VariableName.FIRMWARE_VERSION, IsBCD = true });
            // The NameKey values on this element and the next are how Initialization finds the two
            // scheme words. Changing or removing either makes Initialization return
            // ProtocolException.
            this.R_DeviceInfo.Add(new SlaveVarUInt16(InitOptionsWord, "Схема измерения по ТВ1×2") { NameKey = VariableName.MEASUREMENT_SCHEME_1 });
            this.R_DeviceInfo.Add(new SlaveVarUInt16(InitOptionsWord, "Схема измерения по ТВ2×2") { NameKey = VariableName.MEASUREMENT_SCHEME_2 });
            // Eight reserved bytes that keep the following elements at their offsets within the
            // array.
            this.R_DeviceInfo.Add(new SlaveVarReserve(8, "8 байт формата ANSCI"));
            this.R_DeviceInfo.Add(new SlaveVarByte("Cетевой номер прибора"));
            this.R_DeviceInfo.Add(new SlaveVarByte("Дата отчета"));
            this.R_DeviceInfo.Add(new SlaveVarByte("Модель исполнения"));

            //Params
            R_tTypeM = new SlaveVarByte(0x400000AC, "ед. измерения по t (температуре) ");
            // Together with R_tTypeM above, the unit parameters occupy consecutive addresses
            // 0x400000AC to 0x400000B8.
            R_GTypeM = new SlaveVarByte(0x400000AD, "ед. измерения по G (расходу) свойство");
            R_VTypeM = new SlaveVarByte(0x400000AE, "ед. измерения по V (объему) свойство");
            R_MTypeM = new SlaveVarByte(0x400000AF, "ед. измерения по M (массе) свойство");
            R_PTypeM = new SlaveVarByte(0x400000B0, "ед. измерения по P (давлению) свойство");
            R_dtTypeM = new SlaveVarByte(0x400000B1, "ед. измерения по dt (температуре) свойство");
            R_tswTypeM = new SlaveVarByte(0x400000B2, "ед. измерения по tx (температуре) свойство");
            R_taTypeM = new SlaveVarByte(0x400000B3, "ед. измерения по ta (температуре) свойство");
            R_MgTypeM = new SlaveVarByte(0x400000B4, "ед. измерения по M (массе) свойство");
            R_QoTypeM = new SlaveVarByte(0x400000B5, "ед. измерения по Q (теплу) свойство");
            R_QgTypeM = new SlaveVarByte(0x400000B6, "ед. измерения по Q (теплу)");
            R_QntTypeHIM = new SlaveVarInt32(0x400000B7, InitOptionsWord, "ед. измерения по BНP (времени)");

            R_QntTypeM = new SlaveVarByte(0x400000B8, @"ед. измерения по ВОС (времени)* (см. прим.)");


            // Decimal-place parameters for ТВ 1 occupy 0x400000B9 to 0x400000C2, and those for ТВ
            // 2 follow at 0x400000C3 to 0x400000CC.
            R_tTypeFractDiNum = new SlaveVarInt32(0x400000B9, InitOptionsWord, "кол-во знаков после запятой для t свойство");
            R_GTypeFractDigNum1 = new SlaveVarInt32(0x400000BA, InitOptionsWord, "резерв свойство");
            R_VTypeFractDigNum1 = new SlaveVarInt32(0x400000BB, InitOptionsWord, "кол-во знаков после запятой для V по Тв1 свойство");
            R_MTypeFractDigNum1 = new SlaveVarInt32(0x400000BC, InitOptionsWord, "кол-во знаков после запятой для M по Тв1 свойство");
            R_PTypeFractDigNum1 = new SlaveVarInt32(0x400000BD, InitOptionsWord, "кол-во знаков после запятой для P свойство");
            R_dtTypeFractDigNum1 = new SlaveVarInt32(0x400000BE, InitOptionsWord, "кол-во знаков после запятой для dt свойство");
            R_tswTypeFractDigNum1 = new SlaveVarInt32(0x400000BF, InitOptionsWord, "кол-во знаков после запятой для tx свойство");
            R_taTypeFractDigNum1 = new SlaveVarInt32(0x400000C0, InitOptionsWord, "кол-во знаков после запятой для ta свойство");
            R_MgTypeFractDigNum1 = new SlaveVarInt32(0x400000C1, InitOptionsWord, "кол-во знаков после запятой для Mг свойство");
            R_QoTypeFractDigNum1 = new SlaveVarInt32(0x400000C2, InitOptionsWord, "кол-во знаков после запятой для Q по Тв1 свойство");

            R_tTypeFractDigNum2 = new SlaveVarInt32(0x400000c3, InitOptionsWord, "резерв свойство");
            R_GTypeFractDigNum2 = new SlaveVarInt32(0x400000C4, InitOptionsWord, "резерв свойство");
            R_VTypeFractDigNum2 = new SlaveVarInt32(0x400000C5, InitOptionsWord, "кол-во знаков после запятой для V по Тв2 свойство");
            R_MTypeFractDigNum2 = new SlaveVarInt32(0x400000C6, InitOptionsWord, "кол-во знаков после запятой для M по Тв2 свойство");
            R_PTypeFractDigNum2 = new SlaveVarInt32(0x400000C7, InitOptionsWord, "кол-во знаков после запятой для P свойство");
            R_dtTypeFractDigNum2 = new SlaveVarInt32(0x400000C8, InitOptionsWord, "кол-во знаков после запятой для dt свойство");
            R_tswTypeFractDigNum2 = new SlaveVarInt32(0x400000C9, InitOptionsWord, "кол-во знаков после запятой для tx свойство");
            R_taTypeFractDigNum2 = new SlaveVarInt32(0x400000CA, InitOptionsWord, "кол-во знаков после запятой для ta свойство");
            R_MgTypeFractDigNum2 = new SlaveVarInt32(0x400000CB, InitOptionsWord, "кол-во знаков после запятой для Mг свойство");
            R_QoTypeFractDigNum2 = new SlaveVarInt32(0x400000CC, InitOptionsWord, "кол-во знаков после запятой для Q по Тв2");

            // The tags are built only after every parameter variable they point at exists, so each
            // stores a live reference.
            R_T1_1TypeTag = new BKT7VariableTag(R_tTypeM, R_tTypeFractDiNum);
            R_T2_1TypeTag = new BKT7VariableTag(R_tTypeM, R_tTypeFractDiNum);
            R_T3_1TypeTag = new BKT7VariableTag(R_tTypeM, R_tTypeFractDiNum);
            R_V1_1TypeTag = new BKT7VariableTag(R_VTypeM, R_VTypeFractDigNum1);
            R_V2_1TypeTag = new BKT7VariableTag(R_VTypeM, R_VTypeFractDigNum1);
            R_V3_1TypeTag = new BKT7VariableTag(R_VTypeM, R_VTypeFractDigNum1);
            R_M1_1TypeTag = new BKT7VariableTag(R_MTypeM, R_MTypeFractDigNum1);
            R_M2_1TypeTag = new BKT7VariableTag(R_MTypeM, R_MTypeFractDigNum1);
            R_M3_1TypeTag = new BKT7VariableTag(R_MTypeM, R_MTypeFractDigNum1);
            R_P1_1TypeTag = new BKT7VariableTag(R_PTypeM, R_PTypeFractDigNum1);
            R_P2_1TypeTag = new BKT7VariableTag(R_PTypeM, R_PTypeFractDigNum1);
            R_Mg_1TypePTag = new BKT7VariableTag(R_MgTypeM, R_MgTypeFractDigNum1);
            R_Qo_1TypePTag = new BKT7VariableTag(R_QoTypeM, R_QoTypeFractDigNum1);

            // Qg has a unit but no decimal-places variable, so Accuracy is null. The same holds
            // for the two Qnt tags below and for their ТВ 2 counterparts.
            R_Qg_1TypePTag = new BKT7VariableTag(R_QgTypeM, null);

            R_dt_1TypePTag = new BKT7VariableTag(R_dtTypeM, R_dtTypeFractDigNum1);
            R_tswTypePTag = new BKT7VariableTag(R_tswTypeM, R_tswTypeFractDigNum1);
            R_taTypePTag = new BKT7VariableTag(R_taTypeM, R_taTypeFractDigNum1);

            R_QntType_1HIPTag = new BKT7VariableTag(R_QntTypeHIM, null);
            R_QntType_1PTag = new BKT7VariableTag(R_QntTypeM, null);
            R_G1TypeTag = new BKT7VariableTag(R_GTypeM, R_GTypeFractDigNum1);
            R_G2TypeTag = new BKT7VariableTag(R_GTypeM, R_GTypeFractDigNum1);
            R_G3TypeTag = new BKT7VariableTag(R_GTypeM, R_GTypeFractDigNum1);

            // The ТВ 2 temperature tags reuse R_tTypeFractDiNum, while the other ТВ 2 tags use the
            // ...Num2 parameters.
            R_T1_2TypeTag = new BKT7VariableTag(R_tTypeM, R_tTypeFractDiNum);
            R_T2_2TypeTag = new BKT7VariableTag(R_tTypeM, R_tTypeFractDiNum);
            R_T3_2TypeTag = new BKT7VariableTag(R_tTypeM, R_tTypeFractDiNum);
            R_V1_2TypeTag = new BKT7VariableTag(R_VTypeM, R_VTypeFractDigNum2);
            R_V2_2TypeTag = new BKT7VariableTag(R_VTypeM, R_VTypeFractDigNum2);
            R_V3_2TypeTag = new BKT7VariableTag(R_VTypeM, R_VTypeFractDigNum2);
            R_M1_2TypeTag = new BKT7VariableTag(R_MTypeM, R_MTypeFractDigNum2);
            R_M2_2TypeTag = new BKT7VariableTag(R_MTypeM, R_MTypeFractDigNum2);
            R_M3_2TypeTag = new BKT7VariableTag(R_MTypeM, R_MTypeFractDigNum2);
            R_P1_2TypeTag = new BKT7VariableTag(R_PTypeM, R_PTypeFractDigNum2);
            R_P2_2TypeTag = new BKT7VariableTag(R_PTypeM, R_PTypeFractDigNum2);
            R_Mg_2TypePTag = new BKT7VariableTag(R_MgTypeM, R_MgTypeFractDigNum2);
            R_Qo_2TypePTag = new BKT7VariableTag(R_QoTypeM, R_QoTypeFractDigNum2);

            R_Qg_2TypePTag = new BKT7VariableTag(R_QgTypeM, null);

            R_dt_2TypePTag = new BKT7VariableTag(R_dtTypeM, R_dtTypeFractDigNum2);
            R_tsw_2TypePTag = new BKT7VariableTag(R_tswTypeM, R_tswTypeFractDigNum2);
            R_ta_2TypePTag = new BKT7VariableTag(R_taTypeM, R_taTypeFractDigNum2);

            R_Qnt_2TypeHIPTag = new BKT7VariableTag(R_QntTypeHIM, null);
            R_Qnt_2TypePTag = new BKT7VariableTag(R_QntTypeM, null);
            R_G1_2TypeTag = new BKT7VariableTag(R_GTypeM, R_GTypeFractDigNum2);
            R_G2_2TypeTag = new BKT7VariableTag(R_GTypeM, R_GTypeFractDigNum2);
            R_G3_2TypeTag = new BKT7VariableTag(R_GTypeM, R_GTypeFractDigNum2);


            //Data
            R_T1_1Type = new SlaveVarInt16(0x40000000, InitOptionsWord, "Температура 1 ТВ 1") { Tag = R_T1_1TypeTag };
            // Each data variable receives its tag in the object initializer, which is why the tags
            // above must already be built.
            R_T2_1Type = new SlaveVarInt16(0x40000001, InitOptionsWord, "Температура 2 ТВ 1") { Tag = R_T2_1TypeTag };
            R_T3_1Type = new SlaveVarInt16(0x40000002, InitOptionsWord, "Температура 3 ТВ 1") { Tag = R_T3_1TypeTag };
            R_V1_1Type = new SlaveVarInt32(0x40000003, InitOptionsWord, "Объем воды 1 ТВ 1") { Tag = R_V1_1TypeTag };
            R_V2_1Type = new SlaveVarInt32(0x40000004, InitOptionsWord, "Объем воды 2 ТВ 1") { Tag = R_V2_1TypeTag };
            R_V3_1Type = new SlaveVarInt32(0x40000005, InitOptionsWord, "Объем воды 3 ТВ 1") { Tag = R_V3_1TypeTag };
            R_M1_1Type = new SlaveVarInt32(0x40000006, InitOptionsWord, "Масса воды 1 ТВ 1") { Tag = R_M1_1TypeTag };
            R_M2_1Type = new SlaveVarInt32(0x40000007, InitOptionsWord, "Масса воды 2 ТВ 1") { Tag = R_M2_1TypeTag };
            R_M3_1Type = new SlaveVarInt32(0x40000008, InitOptionsWord, "Масса воды 3 ТВ 1") { Tag = R_M3_1TypeTag };
            R_P1_1Type = new SlaveVarInt16(0x40000009, InitOptionsWord, "Избыточное давление 1 ТВ 1") { Tag = R_P1_1TypeTag };
            R_P2_1Type = new SlaveVarInt16(0x4000000A, InitOptionsWord, "Избыточное давление 2 ТВ 1") { Tag = R_P2_1TypeTag };
            R_Mg_1TypeP = new SlaveVarInt32(0x4000000B, InitOptionsWord, "Масса воды, отобранной из системы  ТВ 1") { Tag = R_Mg_1TypePTag };
            R_Qo_1TypeP = new SlaveVarInt32(0x4000000C, InitOptionsWord, "Тепловая энергия полная ТВ 1") { Tag = R_Qo_1TypePTag };

            R_Qg_1TypeP = new SlaveVarInt32(0x4000000D, InitOptionsWord, "Тепловая энергия в трубопроводе ТВ 1") { Tag = R_Qg_1TypePTag };
            R_dt_1TypeP = new SlaveVarInt16(0x4000000E, InitOptionsWord, "Разность температур воды t1 – t2 ТВ 1") { Tag = R_dt_1TypePTag };
            R_tswTypeP = new SlaveVarInt32(0x4000000F, InitOptionsWord, "Температура холодной воды") { Tag = R_tswTypePTag };
            R_taTypeP = new SlaveVarInt32(0x40000010, InitOptionsWord, "Температура воздуха") { Tag = R_taTypePTag };
            R_QntType_1HIP = new SlaveVarInt32(0x40000011, InitOptionsWord, "Время нормальной работы ТВ 1") { Tag = R_QntType_1HIPTag };
            R_QntType_1P = new SlaveVarInt32(0x40000012, InitOptionsWord, "Время отсутствия счета ТВ 1") { Tag = R_QntType_1PTag };
            R_G1Type = new SlaveVarInt32(0x40000013, InitOptionsWord, "Объемный расход 1 ТВ 1") { Tag = R_G1TypeTag };
            R_G2Type = new SlaveVarInt32(0x40000014, InitOptionsWord, "Объемный расход 2 ТВ 1") { Tag = R_G2TypeTag };
            R_G3Type = new SlaveVarInt32(0x40000015, InitOptionsWord, "Объемный расход 3 ТВ 1") { Tag = R_G3TypeTag };

            // ТВ 2 data continue directly after ТВ 1, starting at 0x40000016, and take the ТВ 2
            // tags.
            R_t1_2Type = new SlaveVarInt16(0x40000016, InitOptionsWord, "Температура воды 1 ТВ 2") { Tag = R_T1_2TypeTag };
            R_t2_2Type = new SlaveVarInt16(0x40000017, InitOptionsWord, "Температура воды 2 ТВ 2") { Tag = R_T2_2TypeTag };
            R_t3_2Type = new SlaveVarInt32(0x40000018, InitOptionsWord, "Температура воды 3 ТВ 2") { Tag = R_T3_2TypeTag };
            R_V1_2Type = new SlaveVarInt32(0x40000019, InitOptionsWord, "Объем воды 1 ТВ 2") { Tag = R_V1_2TypeTag };
            R_V2_2Type = new SlaveVarInt32(0x4000001A, InitOptionsWord, "Объем воды 2 ТВ 2") { Tag = R_V2_2TypeTag };
            R_V3_2Type = new SlaveVarInt32(0x4000001B, InitOptionsWord, "Объем воды 3 ТВ 2") { Tag = R_V3_2TypeTag };
            R_M1_2Type = new SlaveVarInt32(0x4000001C, InitOptionsWord, "Масса воды 1 ТВ 2") { Tag = R_M1_2TypeTag };
            R_M2_2Type = new SlaveVarInt32(0x4000001D, InitOptionsWord, "Масса воды 2 ТВ 2") { Tag = R_M2_2TypeTag };
            R_M3_2Type = new SlaveVarInt32(0x4000001E, InitOptionsWord, "Масса воды 3 ТВ 2") { Tag = R_M3_2TypeTag };
            R_P1_2Type = new SlaveVarInt16(0x4000001F, InitOptionsWord, "Избыточное давление 1 ТВ 2") { Tag = R_P1_2TypeTag };
            R_P2_2Type = new SlaveVarInt16(0x40000020, InitOptionsWord, "Избыточное давление 2 ТВ 2") { Tag = R_P2_2TypeTag };
            R_Mg_2TypeP = new SlaveVarInt32(0x40000021, InitOptionsWord, "Масса воды, отобранной из системы ТВ 2") { Tag = R_Mg_2TypePTag };
            R_Qo_2TypeP = new SlaveVarInt32(0x40000022, InitOptionsWord, "Тепловая энергия полная ТВ 2") { Tag = R_Qo_2TypePTag };


            R_Qg_2TypeP = new SlaveVarInt32(0x40000023, InitOptionsWord, "Тепловая энергия в трубопроводе ТВ 2") { Tag = R_Qg_2TypePTag };
            R_dt_2TypeP = new SlaveVarInt16(0x40000024, InitOptionsWord, "Разность температур воды t1 – t2 ТВ 2") { Tag = R_dt_2TypePTag };
            // This variable and the next are labelled as reserve in the map but are still tagged
            // and grouped like the others.
            R_tsw_2TypeP = new SlaveVarInt32(0x40000025, InitOptionsWord, "резерв") { Tag = R_tsw_2TypePTag };
            R_ta_2TypeP = new SlaveVarInt32(0x40000026, InitOptionsWord, "резерв") { Tag = R_ta_2TypePTag };
            R_Qnt_2TypeHIP = new SlaveVarInt32(0x40000027, InitOptionsWord, "Время нормальной работы ТВ 2") { Tag = R_Qnt_2TypeHIPTag };
            R_Qnt_2TypeP = new SlaveVarInt32(0x40000028, InitOptionsWord, "Время отсутствия счета ТВ 2") { Tag = R_Qnt_2TypePTag };
            R_G1_2Type = new SlaveVarInt32(0x40000029, InitOptionsWord, "Объемный расход 1 ТВ 2") { Tag = R_G1_2TypeTag };
            R_G2_2Type = new SlaveVarInt32(0x4000002A, InitOptionsWord, "Объемный расход 2 ТВ 2") { Tag = R_G2_2TypeTag };
            R_G3_2Type = new SlaveVarInt32(0x4000002B, InitOptionsWord, "Объемный расход 3 ТВ 2") { Tag = R_G3_2TypeTag };

            // Status variables carry no tag. The addresses jump here from 0x4000002B to
            // 0x40000035.
            R_NSPrintTypeM_1 = new SlaveVarByte(0x40000035, "Наличие нештатной ситуации по ТВ1");
            R_NSPrintTypeM_2 = new SlaveVarByte(0x40000036, "Наличие нештатной ситуации по ТВ2");
            R_QntNS_1 = new SlaveVarInt16(0x40000037, InitOptionsWord, "Длительность НС по параметрам Тв1");
            R_QntNS_2 = new SlaveVarInt16(0x40000038, InitOptionsWord, "Длительность НС по параметрам Тв2");
            R_DopInpImpP_Type = new SlaveVarInt32(0x40000039, InitOptionsWord, "DI");
            // Its name is set first by InitTW1 and then by InitTW2. When both schemes rename it,
            // the ТВ 2 name is the one that remains.
            R_P3P_Type = new SlaveVarInt16(0x4000003A, InitOptionsWord, "Избыточное давление 3 ТВ 2");


            // Read with function 3 and laid out as the two elements added below, in that order.
            this.M_ReadParamDevice = new SlaveVarArray(16380, "Запрос на чтение перечня активных элементов данных")
            {
                FunctionCodeRead = 3,
            };
            this.M_ReadParamDevice.Add(new SlaveVarInt32(InitOptionsWord, "Условный адрес элемента"));
            this.M_ReadParamDevice.Add(new SlaveVarInt16(InitOptionsWord, "Размер элемента в байтах "));

            #region Group
            // The group holds ТВ 1 data, then ТВ 2 data, then parameters and status variables. It
            // is built last so that every variable it adds already exists.
            G_AllCurrentVariableGroup = new GroupOfVariables();
            G_AllCurrentVariableGroup.Add(R_T1_1Type);
            G_AllCurrentVariableGroup.Add(R_T2_1Type);
            G_AllCurrentVariableGroup.Add(R_T3_1Type);
            G_AllCurrentVariableGroup.Add(R_V1_1Type);
            G_AllCurrentVariableGroup.Add(R_V2_1Type);
            G_AllCurrentVariableGroup.Add(R_V3_1Type);
            G_AllCurrentVariableGroup.Add(R_M1_1Type);
            G_AllCurrentVariableGroup.Add(R_M2_1Type);
            G_AllCurrentVariableGroup.Add(R_M3_1Type);
            G_AllCurrentVariableGroup.Add(R_P1_1Type);
            G_AllCurrentVariableGroup.Add(R_P2_1Type);
            G_AllCurrentVariableGroup.Add(R_Mg_1TypeP);
            G_AllCurrentVariableGroup.Add(R_Qo_1TypeP);
            G_AllCurrentVariableGroup.Add(R_Qg_1TypeP);
            G_AllCurrentVariableGroup.Add(R_dt_1TypeP);
            G_AllCurrentVariableGroup.Add(R_tswTypeP);
            G_AllCurrentVariableGroup.Add(R_taTypeP);
            G_AllCurrentVariableGroup.Add(R_QntType_1HIP);
            G_AllCurrentVariableGroup.Add(R_QntType_1P);
            G_AllCurrentVariableGroup.Add(R_G1Type);
            G_AllCurrentVariableGroup.Add(R_G2Type);
            G_AllCurrentVariableGroup.Add(R_G3Type);

            G_AllCurrentVariableGroup.Add(R_t1_2Type);
            G_AllCurrentVariableGroup.Add(R_t2_2Type);
            G_AllCurrentVariableGroup.Add(R_t3_2Type);
            G_AllCurrentVariableGroup.Add(R_V1_2Type);
            G_AllCurrentVariableGroup.Add(R_V2_2Type);
            G_AllCurrentVariableGroup.Add(R_V3_2Type);
            G_AllCurrentVariableGroup.Add(R_M1_2Type);
            G_AllCurrentVariableGroup.Add(R_M2_2Type);
            G_AllCurrentVariableGroup.Add(R_M3_2Type);
            G_AllCurrentVariableGroup.Add(R_P1_2Type);
            G_AllCurrentVariableGroup.Add(R_P2_2Type);
            G_AllCurrentVariableGroup.Add(R_Mg_2TypeP);
            G_AllCurrentVariableGroup.Add(R_Qo_2TypeP);

            G_AllCurrentVariableGroup.Add(R_Qg_2TypeP);
            G_AllCurrentVariableGroup.Add(R_dt_2TypeP);
            G_AllCurrentVariableGroup.Add(R_tsw_2TypeP);
            G_AllCurrentVariableGroup.Add(R_ta_2TypeP);
            G_AllCurrentVariableGroup.Add(R_Qnt_2TypeHIP);
            G_AllCurrentVariableGroup.Add(R_Qnt_2TypeP);
            G_AllCurrentVariableGroup.Add(R_G1_2Type);
            G_AllCurrentVariableGroup.Add(R_G2_2Type);
            G_AllCurrentVariableGroup.Add(R_G3_2Type);
            //Params
            G_AllCurrentVariableGroup.Add(R_tTypeM);
            G_AllCurrentVariableGroup.Add(R_GTypeM);
            G_AllCurrentVariableGroup.Add(R_VTypeM);
            G_AllCurrentVariableGroup.Add(R_MTypeM);
            G_AllCurrentVariableGroup.Add(R_PTypeM);
            G_AllCurrentVariableGroup.Add(R_dtTypeM);
            G_AllCurrentVariableGroup.Add(R_tswTypeM);
            G_AllCurrentVariableGroup.Add(R_taTypeM);
            G_AllCurrentVariableGroup.Add(R_MgTypeM);
            G_AllCurrentVariableGroup.Add(R_QoTypeM);
            G_AllCurrentVariableGroup.Add(R_QgTypeM);
            G_AllCurrentVariableGroup.Add(R_QntTypeHIM);
            G_AllCurrentVariableGroup.Add(R_QntTypeM);
            G_AllCurrentVariableGroup.Add(R_tTypeFractDiNum);
            G_AllCurrentVariableGroup.Add(R_GTypeFractDigNum1);
            G_AllCurrentVariableGroup.Add(R_VTypeFractDigNum1);
            G_AllCurrentVariableGroup.Add(R_MTypeFractDigNum1);
            G_AllCurrentVariableGroup.Add(R_PTypeFractDigNum1);
            G_AllCurrentVariableGroup.Add(R_dtTypeFractDigNum1);
            G_AllCurrentVariableGroup.Add(R_tswTypeFractDigNum1);
            G_AllCurrentVariableGroup.Add(R_taTypeFractDigNum1);
            G_AllCurrentVariableGroup.Add(R_MgTypeFractDigNum1);
            G_AllCurrentVariableGroup.Add(R_QoTypeFractDigNum1);

            G_AllCurrentVariableGroup.Add(R_tTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_GTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_VTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_MTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_PTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_dtTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_tswTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_taTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_MgTypeFractDigNum2);
            G_AllCurrentVariableGroup.Add(R_QoTypeFractDigNum2);

            // Status variables join the group even though they carry no tag.
            G_AllCurrentVariableGroup.Add(R_NSPrintTypeM_1);
            G_AllCurrentVariableGroup.Add(R_NSPrintTypeM_2);
            G_AllCurrentVariableGroup.Add(R_QntNS_1);
            G_AllCurrentVariableGroup.Add(R_QntNS_2);
            G_AllCurrentVariableGroup.Add(R_DopInpImpP_Type);
            G_AllCurrentVariableGroup.Add(R_P3P_Type);
            #endregion
        }

        /// <summary>
        /// Runs the property-init task synchronously, then reads device info and applies the two
        /// measurement schemes to variable names. It returns the device-info read status if that
        /// read fails, and ProtocolException if a scheme word is missing. Otherwise it returns the
        /// result reported by the init task.
        /// </summary>
        public override TransactionResult Initialization()
        {
            // Stays TaskLifeTimeout if the task's callback does not arrive before the wait below
            // ends.
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;

            var resetEvent = new ManualResetEventSlim();
            var reader = new BKT7DevicePropertyInitTask(this);
            // The callback records the task's result in the captured local and then releases the
            // wait.
            reader.CallBackReport = (s, arg) =>
            {
                resultStatus = arg.TrResult;
                resetEvent.Set();
            };
            reader.Start();
            // Blocks for at most TaskMaxTimeToLifeSec seconds. The Wait return value is ignored,
            // so a timeout shows only as resultStatus keeping its default.
            resetEvent.Wait(TimeSpan.FromSeconds(reader.TaskMaxTimeToLifeSec));

            // Device info is read whatever the init task returned, so scheme naming still runs
            // after a failed or timed-out init.
            var ra = Variable.GetVariables(this, R_DeviceInfo);
            if (ra.ResultStatus != TransactionResult.Done)
            {
                return ra.ResultStatus;
            }
            // The as cast yields null both when no element has this NameKey and when the element
            // is not a SlaveVarUInt16. Either case returns ProtocolException before any renaming.
            var scheme1 = ra.Value.FirstOrDefault(r => r.NameKey == VariableName.MEASUREMENT_SCHEME_1) as SlaveVarUInt16;
            if (scheme1 == null)
            {
                return TransactionResult.ProtocolException;
            }
            var scheme1Value = scheme1.Value;
            // The scheme number is the word shifted right by 9 bits: a word of 0x0600 (1536) gives
            // 3 and selects case 0x03. A ushort shifted by 9 is at most 127, so the byte cast
            // loses nothing.
            InitTW1((byte)(scheme1Value >> 9));

            // Checked only after InitTW1 has run, so if the second scheme word is missing, channel
            // ТВ 1 is still left renamed.
            var scheme2 = ra.Value.FirstOrDefault(r => r.NameKey == VariableName.MEASUREMENT_SCHEME_2) as SlaveVarUInt16;
            if (scheme2 == null)
            {
                return TransactionResult.ProtocolException;
            }
            var scheme2Value = scheme2.Value;
            // Must follow InitTW1, because both methods share the counters and R_P3P_Type. This
            // order gives ТВ 1 the lower suffixes and leaves the ТВ 2 name on R_P3P_Type.
            InitTW2((byte)(scheme2Value >> 9));

            // The device-info read is known to be Done at this point, so the status returned is
            // the init task's.
            return resultStatus;
        }



        #region SchemeMethod

        /// <summary>
        /// Renames channel ТВ 1 data variables for schemes 0x01 to 0x09, while 0x02 and any
        /// unlisted value leave every name unchanged. The first variable of a kind gets a plain
        /// name and each extra one a suffix from the shared counters. For example, scheme 0x01 on a
        /// fresh instance names R_T3_1Type "Температура подачи 1" and moves that counter to 2.
        /// </summary>
        public void InitTW1(byte scheme)
        {
            switch (scheme)
            {
                // Schemes 0x01 and 0x03 apply exactly the same names and advance each counter
                // once.
                case 0x01:
                    R_T1_1Type.Name = "Температура подачи";
                    R_T2_1Type.Name = "Температура обратки";
                    R_T3_1Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;

                    R_V1_1Type.Name = "Прямой обьем воды";
                    R_V2_1Type.Name = "Обратный обьем воды";
                    R_V3_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_1Type.Name = "Прямое избыточное давление";
                    R_P2_1Type.Name = "Обратное избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;

                    break;

                case 0x02:

                    break;
                case 0x03:
                    R_T1_1Type.Name = "Температура подачи";
                    R_T2_1Type.Name = "Температура обратки";
                    R_T3_1Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;

                    R_V1_1Type.Name = "Прямой обьем воды";
                    R_V2_1Type.Name = "Обратный обьем воды";
                    R_V3_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_1Type.Name = "Прямое избыточное давление";
                    R_P2_1Type.Name = "Обратное избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    break;

                // Like 0x01, except that V2 keeps its name and only V1 and V3 are renamed.
                case 0x04:

                    R_T1_1Type.Name = "Температура подачи";
                    R_T2_1Type.Name = "Температура обратки";
                    R_T3_1Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;

                    R_V1_1Type.Name = "Прямой обьем воды";
                    R_V3_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;


                    R_P1_1Type.Name = "Прямое избыточное давление";
                    R_P2_1Type.Name = "Обратное избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;


                    break;

                // Like 0x01, except that V2 is renamed as return volume and V1 keeps its name.
                case 0x05:
                    R_T1_1Type.Name = "Температура подачи";
                    R_T2_1Type.Name = "Температура обратки";
                    R_T3_1Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;

                    R_V2_1Type.Name = "Обратный обьем воды";
                    R_V3_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_1Type.Name = "Прямое избыточное давление";
                    R_P2_1Type.Name = "Обратное избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    break;

                // Leaves the second temperature, volume and pressure names as they were, and
                // renames the first and third of each kind.
                case 0x06:
                    R_T1_1Type.Name = "Температура подачи";
                    R_T3_1Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_V1_1Type.Name = "Прямой обьем воды";
                    R_V3_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_1Type.Name = "Прямое избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;

                    break;

                // Names the second variable of each kind as a supply one and leaves the first ones
                // untouched.
                case 0x07:
                    R_T2_1Type.Name = "Температура подачи";
                    R_T3_1Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_V2_1Type.Name = "Прямой обьем воды";
                    R_V3_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P2_1Type.Name = "Прямое избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    break;

                // Treats all three variables of each kind as supply, so every counter advances
                // twice. Starting from 1, T2 and T3 get suffixes 1 and 2 and the counter ends at
                // 3.
                case 0x08:
                    R_T1_1Type.Name = "Температура подачи";
                    R_T2_1Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_T3_1Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_V1_1Type.Name = "Прямой обьем воды";
                    R_V2_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;
                    R_V3_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_1Type.Name = "Прямое избыточное давление";
                    R_P2_1Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;

                    break;

                // Renames only the volumes, so the temperature and pressure counters stay where
                // they were.
                case 0x09:
                    R_V1_1Type.Name = "Прямой обьем воды";
                    R_V2_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;
                    R_V3_1Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;
                    break;



            }
        }
        /// <summary>
        /// Applies the same scheme table as InitTW1 to the ТВ 2 variables, continuing the counters
        /// InitTW1 left. With scheme 0x01 on both channels, R_T3_1Type gets suffix 1 and R_t3_2Type
        /// gets suffix 2. It also renames R_P3P_Type, replacing the name InitTW1 gave it.
        /// </summary>
        public void InitTW2(byte scheme)
        {
            switch (scheme)
            {
                case 0x01:
                    R_t1_2Type.Name = "Температура подачи";
                    R_t2_2Type.Name = "Температура обратки";
                    R_t3_2Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_V1_2Type.Name = "Прямой обьем воды";
                    R_V2_2Type.Name = "Обратный обьем воды";
                    R_V3_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_2Type.Name = "Прямое избыточное давление";
                    R_P2_2Type.Name = "Обратное избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    break;

                // No renaming for 0x02, as in InitTW1.
                case 0x02:
                    break;

                case 0x03:
                    R_t1_2Type.Name = "Температура подачи";
                    R_t2_2Type.Name = "Температура обратки";
                    R_t3_2Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;

                    R_V1_2Type.Name = "Прямой обьем воды";
                    R_V2_2Type.Name = "Обратный обьем воды";
                    R_V3_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_2Type.Name = "Прямое избыточное давление";
                    R_P2_2Type.Name = "Обратное избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    break;

                case 0x04:

                    R_t1_2Type.Name = "Температура подачи";
                    R_t2_2Type.Name = "Температура обратки";
                    R_t3_2Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_V1_2Type.Name = "Прямой обьем воды";
                    R_V3_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_2Type.Name = "Прямое избыточное давление";
                    R_P2_2Type.Name = "Обратное избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;

                    break;

                case 0x05:
                    R_t1_2Type.Name = "Температура подачи";
                    R_t2_2Type.Name = "Температура обратки";
                    R_t3_2Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;

                    R_V2_2Type.Name = "Обратный обьем воды";
                    R_V3_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_2Type.Name = "Прямое избыточное давление";
                    R_P2_2Type.Name = "Обратное избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    break;

                case 0x06:
                    R_t1_2Type.Name = "Температура подачи";
                    R_t3_2Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_V1_2Type.Name = "Прямой обьем воды";
                    R_V3_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_2Type.Name = "Прямое избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;

                    break;

                case 0x07:
                    R_t2_2Type.Name = "Температура подачи";
                    R_t3_2Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_V2_2Type.Name = "Прямой обьем воды";
                    R_V3_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;
                    R_P2_2Type.Name = "Прямое избыточное давление";
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;

                    break;

                // The two extra temperature names take consecutive suffixes. If ТВ 1 also used
                // scheme 0x08, they are 3 and 4.
                case 0x08:
                    R_t1_2Type.Name = "Температура подачи";
                    R_t2_2Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;
                    R_t3_2Type.Name = $"Температура подачи {_temperatureFlowChannel}";
                    _temperatureFlowChannel++;

                    R_V1_2Type.Name = "Прямой обьем воды";
                    R_V2_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;
                    R_V3_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    R_P1_2Type.Name = "Прямое избыточное давление";
                    R_P2_2Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    R_P3P_Type.Name = $"Прямое избыточное давление {_flowOverpressure}";
                    _flowOverpressure++;
                    break;

                case 0x09:
                    R_V1_2Type.Name = "Прямой обьем воды";
                    R_V2_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;
                    R_V3_2Type.Name = $"Прямой обьем воды {_flowVolumeWater}";
                    _flowVolumeWater++;

                    break;

                
                   
            }
        }
        #endregion


        /// <summary>
        /// Empty override: the map built by the parameterless LoadMap is the same whatever the
        /// firmware version.
        /// </summary>
        public override void LoadMap(FirmwareVersion version)
        {
        }

        /// <summary>
        /// The default protocol is Modbus RTU, which matches the function-code-3 reads set on the
        /// variables in the map.
        /// </summary>
        public override Protocol.AProtocol GetDefaultProtocol()
        {
            return new ModbusRTUProtocol();
        }

        /// <summary>
        /// The default serial link passes 9600 and 8 together with Parity.None and StopBits.Two.
        /// </summary>
        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            return new LinkChannelSettingsSerialPort(
                9600,
                Parity.None,
                StopBits.Two,
                8);
        }

        /// <summary>
        /// Archive reads are delegated to BKT7DeviceArchiveTask, which receives this device, the
        /// archive arguments and the optional progress tracker. The tracker defaults to null when
        /// not supplied.
        /// </summary>
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            return new BKT7DeviceArchiveTask(this, archiveModel, taskProgress);
        }

    }
}
