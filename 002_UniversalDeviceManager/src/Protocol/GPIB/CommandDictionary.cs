/*
 * Maps function codes to SCPI command templates, each with a {0} parameter slot and a trailing CR
 * LF, and looks them up in either direction.
 */
using System;
using System.Collections.Generic;

namespace UniversalDeviceManager.Protocol.GPIB
{
    internal static class CommandDictionary
    {
        private static readonly Dictionary<SCPIFunctionProtocol, string> _pairs =
        new Dictionary<SCPIFunctionProtocol, string>()
        {
            [SCPIFunctionProtocol.MEASure] = ":MEASure:CURRent:DC? {0}\r\n",
            [SCPIFunctionProtocol.SENSeRangeCMD] = "SENSe:CURRent:DC:RANGe {0}\r\n",
            [SCPIFunctionProtocol.SENSeCMD] = "SENSe:CURRent:DC:NPLC {0}\r\n",
        };

        /// <summary>
        /// The number is cast straight to the enum, so a code with no template throws
        /// KeyNotFoundException.
        /// </summary>
        public static string Get(uint fun) => _pairs[(SCPIFunctionProtocol)fun];
        public static string Get(SCPIFunctionProtocol fun) => _pairs[fun];
        /// <summary>
        /// Linear scan that needs the exact raw template, {0} and CR LF included; no match throws
        /// ArgumentException.
        /// </summary>
        public static SCPIFunctionProtocol Get(string cmd)
        {
            foreach (var item in _pairs)
            {
                if (item.Value == cmd)
                {
                    return item.Key;
                }
            }

            throw new ArgumentException();
        }
    }
}
