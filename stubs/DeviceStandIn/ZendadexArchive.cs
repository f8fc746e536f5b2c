// Zendadex NEO archive and bootloader state of the device stand-in (see StandIn.cs): a stand-in
// for the field devices, not a device.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>
        /// Archives (fc 6) keyed by type: "hour", "day", "month". A type the table lacks is refused
        /// as a missing archive type.
        /// </summary>
        public Dictionary<string, StandInArchive> Archives { get; set; } = new Dictionary<string, StandInArchive>();

        /// <summary>Time the bootloader takes to store a block write (param 52) before it answers, in ms.</summary>
        public int BlockWriteMs { get; set; }

        /// <summary>Firmware image written by the bootloader's block writes (param 52); null until a session starts (param 51).</summary>
        [JsonIgnore]
        public byte[] Firmware { get; set; }

        /// <summary>Device id of the firmware session (param 51, third byte).</summary>
        [JsonIgnore]
        public byte FirmwareDeviceId { get; set; }

        /// <summary>CRC written by the finalizing step (param 53); null until then.</summary>
        [JsonIgnore]
        public ushort? FirmwareCrc { get; set; }

        /// <summary>The archive of a type as the request gives it (1 hour, 2 day, 3 month), or null.</summary>
        public StandInArchive Archive(int type)
        {
            string name = type == 1 ? "hour" : type == 2 ? "day" : type == 3 ? "month" : null;
            return Archives?.FirstOrDefault(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }

    /// <summary>One archive type: records per 4-byte mask, one hex record per step from Start.</summary>
    public sealed class StandInArchive
    {
        /// <summary>Time of each mask's first record, "yyyy-MM-ddTHH:mm:ss".</summary>
        public string Start { get; set; }

        /// <summary>Records keyed by mask ("0x80" or "128"), in wire order, one per hour/day/month.</summary>
        public Dictionary<string, List<string>> Records { get; set; } = new Dictionary<string, List<string>>();

        /// <summary>The records of a mask, or null when the archive has no such mask.</summary>
        public List<byte[]> Get(uint mask)
        {
            foreach (var kv in Records)
                if (StandInTable.ParseKey(kv.Key) == mask)
                    return kv.Value.Select(StandInTable.ParseHex).ToList();
            return null;
        }

        /// <summary>Steps of the archive's unit (1 hour, 2 day, 3 month) from Start to time, rounded down.</summary>
        public int Index(int type, DateTime time)
        {
            var start = DateTime.Parse(Start, CultureInfo.InvariantCulture, DateTimeStyles.None);
            if (type == 3)
                return (time.Year - start.Year) * 12 + time.Month - start.Month;
            var span = time - start;
            return (int)Math.Floor(type == 1 ? span.TotalHours : span.TotalDays);
        }
    }
}
