// A&D weighing scale part of the device stand-in (see StandIn.cs): a stand-in for the field devices, not a device.

using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>Scale: mass on the pan in grams; the display shows it less ScaleZeroGrams.</summary>
        public double ScaleGrams { get; set; }

        /// <summary>Scale: zero point in grams, set by Z.</summary>
        public double ScaleZeroGrams { get; set; }

        /// <summary>Scale: display unit "g" or "kg", switched by U.</summary>
        public string ScaleUnit { get; set; } = "g";

        /// <summary>Scale: header of the weight answer: ST stable, US unstable, OL overload.</summary>
        public string ScaleState { get; set; } = "ST";

        /// <summary>Scale: how many times CAL was run.</summary>
        public int ScaleCalibrations { get; set; }
    }

    /// <summary>
    /// A&amp;D standard format scale: text commands ended by CR LF. Q answers the weight as
    /// "ST,+01234.50  g" CR LF (header, comma, sign and 8 characters of data, 3 characters of unit);
    /// overload is "OL,+9999999E+19". U (unit), Z (zero) and CAL are acknowledged with ACK (06);
    /// another command (capital letters) with "EC,E01" CR LF.
    /// </summary>
    public sealed class ScaleAnswerer : IProtocolAnswerer
    {
        public string Name => "AndScale";

        public byte[] Answer(StandInDevice device, byte[] request)
        {
            var text = Encoding.ASCII.GetString(request);
            if (!text.EndsWith("\r\n", StringComparison.Ordinal)) return null;
            switch (text.Substring(0, text.Length - 2))
            {
                case "Q":
                    return Encoding.ASCII.GetBytes(Weight(device) + "\r\n");
                case "U":
                    device.ScaleUnit = device.ScaleUnit == "g" ? "kg" : "g";
                    return new byte[] { 0x06 };
                case "Z":
                    device.ScaleZeroGrams = device.ScaleGrams;
                    return new byte[] { 0x06 };
                case "CAL":
                    device.ScaleCalibrations++;
                    return new byte[] { 0x06 };
                case var other when other.Length > 0 && other.All(ch => ch >= 'A' && ch <= 'Z'):
                    return Encoding.ASCII.GetBytes("EC,E01\r\n");
                default:
                    return null;
            }
        }

        static string Weight(StandInDevice dev)
        {
            if (dev.ScaleState == "OL")
                return "OL,+9999999E+19";
            double shown = dev.ScaleGrams - dev.ScaleZeroGrams;
            bool kg = dev.ScaleUnit == "kg";
            if (kg)
                shown /= 1000;
            var data = Math.Abs(shown).ToString(kg ? "F5" : "F2", CultureInfo.InvariantCulture).PadLeft(8, '0');
            return dev.ScaleState + "," + (shown < 0 ? "-" : "+") + data + (kg ? " kg" : "  g");
        }
    }
}
