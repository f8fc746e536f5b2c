using System.IO;
using System.Collections.Generic;

namespace UniversalDeviceManager.Protocol
{
    /// <summary>
    /// Единицы величины по первичному VIF (EN 13757-3)
    /// </summary>
    public enum UnitsVariableData : byte
    {
        Other = 0,
        EnergyWh,
        EnergyJ,
        Volume,
        Mass,
        OnTime,
        OperatingTime,
        PowerW,
        PowerJh,
        VolumeFlow,
        VolumeFlowExtMinute,
        VolumeFlowExtSecond,
        MassFlow,
        FlowTemperature,
        ReturnTemperature,
        TemperatureDifference,
        ExternalTemperature,
        Pressure,
        TimePoint,
        HCAUnits,
        AveragingDuration,
        ActualityDuration,
        FabricationNo,
        Identification,
        BusAddress,
    }

    /// <summary>
    /// Value information block of an M-Bus record: the VIF and the VIFE bytes that follow it while
    /// bit 7 is set.
    /// </summary>
    public class VIFVariableInfoBlock
    {
        /// <summary>
        /// Код VIF без бита расширения, 0x6D - дата и время (тип F)
        /// </summary>
        public uint Mask { get; }

        public UnitsVariableData Units { get; }

        /// <summary>
        /// Поле степени (nnn) кода VIF; для TimePoint 0 - дата, 1 - дата и время
        /// </summary>
        public byte Magnitude { get; }

        public byte[] Extensions { get; }

        // The code with its exponent bits cleared, how many low bits are the exponent, the unit.
        private static readonly (byte Code, byte ExponentBits, UnitsVariableData Units)[] PrimaryCodes =
        {
            (0x00, 0x07, UnitsVariableData.EnergyWh),
            (0x08, 0x07, UnitsVariableData.EnergyJ),
            (0x10, 0x07, UnitsVariableData.Volume),
            (0x18, 0x07, UnitsVariableData.Mass),
            (0x20, 0x03, UnitsVariableData.OnTime),
            (0x24, 0x03, UnitsVariableData.OperatingTime),
            (0x28, 0x07, UnitsVariableData.PowerW),
            (0x30, 0x07, UnitsVariableData.PowerJh),
            (0x38, 0x07, UnitsVariableData.VolumeFlow),
            (0x40, 0x07, UnitsVariableData.VolumeFlowExtMinute),
            (0x48, 0x07, UnitsVariableData.VolumeFlowExtSecond),
            (0x50, 0x07, UnitsVariableData.MassFlow),
            (0x58, 0x03, UnitsVariableData.FlowTemperature),
            (0x5C, 0x03, UnitsVariableData.ReturnTemperature),
            (0x60, 0x03, UnitsVariableData.TemperatureDifference),
            (0x64, 0x03, UnitsVariableData.ExternalTemperature),
            (0x68, 0x03, UnitsVariableData.Pressure),
            (0x6C, 0x01, UnitsVariableData.TimePoint),
            (0x6E, 0x00, UnitsVariableData.HCAUnits),
            (0x70, 0x03, UnitsVariableData.AveragingDuration),
            (0x74, 0x03, UnitsVariableData.ActualityDuration),
            (0x78, 0x00, UnitsVariableData.FabricationNo),
            (0x79, 0x00, UnitsVariableData.Identification),
            (0x7A, 0x00, UnitsVariableData.BusAddress),
        };

        public VIFVariableInfoBlock(BinaryReader source)
        {
            byte vif = source.ReadByte();
            Mask = (uint)(vif & 0x7F);

            foreach (var code in PrimaryCodes)
            {
                if ((Mask & ~(uint)code.ExponentBits) == code.Code)
                {
                    Units = code.Units;
                    Magnitude = (byte)(Mask & code.ExponentBits);
                    break;
                }
            }

            var extensions = new List<byte>();
            byte last = vif;
            while ((last & 0x80) != 0)
            {
                last = source.ReadByte();
                extensions.Add(last);
            }
            Extensions = extensions.ToArray();
        }
    }
}
