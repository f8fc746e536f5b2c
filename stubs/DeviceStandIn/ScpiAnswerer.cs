// SCPI multimeter part of the device stand-in (see StandIn.cs): a stand-in for the field devices, not a device.

using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>SCPI multimeter: the DC current it measures, in amperes.</summary>
        public double ScpiCurrentDC { get; set; }

        /// <summary>SCPI multimeter: DC current range as last set (text as sent).</summary>
        public string ScpiRange { get; set; } = "DEF";

        /// <summary>SCPI multimeter: integration time in power line cycles as last set (text as sent).</summary>
        public string ScpiNplc { get; set; } = "DEF";
    }

    /// <summary>
    /// SCPI multimeter (as a Rigol DM3068 on its serial port): one command a line, ended by LF or
    /// CR LF; keywords in long or short form, any case, [:SENSe] optional.
    /// :MEASure:CURRent:DC? [range] answers the current as "+1.234500E-03" LF;
    /// [:SENSe]:CURRent:DC:RANGe and :NPLC take their parameter and answer nothing, as an
    /// instrument does. A line it does not know gets no answer.
    /// </summary>
    public sealed class ScpiAnswerer : IProtocolAnswerer
    {
        public string Name => "SCPI";

        public byte[] Answer(StandInDevice device, byte[] request)
        {
            var text = Encoding.ASCII.GetString(request);
            if (!text.EndsWith("\n", StringComparison.Ordinal)) return null;
            text = text.TrimEnd('\n').TrimEnd('\r');
            int space = text.IndexOf(' ');
            var header = space < 0 ? text : text.Substring(0, space);
            var param = space < 0 ? "" : text.Substring(space + 1).Trim();

            if (Is(header, "MEASure:CURRent:DC?"))
            {
                if (param.Length > 0)
                    device.ScpiRange = param;
                var value = device.ScpiCurrentDC.ToString("+0.000000E+00;-0.000000E+00", CultureInfo.InvariantCulture);
                return Encoding.ASCII.GetBytes(value + "\n");
            }
            if (param.Length > 0 && Is(header, "SENSe:CURRent:DC:RANGe"))
                device.ScpiRange = param;
            else if (param.Length > 0 && Is(header, "SENSe:CURRent:DC:NPLC"))
                device.ScpiNplc = param;
            return null;
        }

        /// <summary>Header against a pattern of long-form keywords (capitals = short form); a leading SENSe may be left out.</summary>
        static bool Is(string header, string pattern)
        {
            var sent = header.TrimStart(':').Split(':');
            var keys = pattern.Split(':');
            if (sent.Length == keys.Length - 1 && keys[0] == "SENSe")
                keys = keys.Skip(1).ToArray();
            return sent.Length == keys.Length && sent.Zip(keys, Keyword).All(ok => ok);
        }

        static bool Keyword(string sent, string key)
        {
            bool query = key.EndsWith("?");
            if (query != sent.EndsWith("?")) return false;
            sent = sent.TrimEnd('?');
            key = key.TrimEnd('?');
            var shortForm = string.Concat(key.Where(c => !char.IsLower(c)));
            return string.Equals(sent, key, StringComparison.OrdinalIgnoreCase) || string.Equals(sent, shortForm, StringComparison.OrdinalIgnoreCase);
        }
    }
}
