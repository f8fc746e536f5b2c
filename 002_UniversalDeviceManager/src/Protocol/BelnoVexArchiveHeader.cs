using System;

namespace UniversalDeviceManager.Protocol
{
    /// <summary>
    /// Fields filled by BelnoVexUtilites.GetHeader from an archive reply.
    /// </summary>
    public class BelnoVexArchiveHeader
    {
        public sbyte VirtlNum;
        public VariablePeriodType ArchiveType;
        public uint Mask;
        public ushort NumRec;
        public ushort NewRec;
        public ushort MaxRec;
        public DateTime DateTime;
    }
}
