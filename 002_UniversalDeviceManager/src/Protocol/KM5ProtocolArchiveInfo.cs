/*
 * Plain holder for an archive's state byte, its first and last row numbers with their timestamps,
 * and its line count.
 */
using System;

namespace UniversalDeviceManager.Protocol
{
    public class KM5ProtocolArchiveInfo
    {
        public byte State;
        public ushort RowNumberFirst;
        public DateTime DateTimeFirst;
        public ushort RowNumberLast;
        public DateTime DateTimeLast;
        public ushort NumberOfLines;
    }
}
