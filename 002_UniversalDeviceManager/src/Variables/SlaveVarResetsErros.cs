/*
 * A 32-bit unsigned variable whose only change is its text form, which splits the value into two
 * 16-bit halves.
 */
using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public class SlaveVarResetsErros : SlaveVarUInt32
    {
        public SlaveVarResetsErros(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(mask, initOptions, name, measUnitStr)
        { }

        public SlaveVarResetsErros(VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(initOptions, name, measUnitStr)
        { }

        /// <summary>
        /// The high half is written in decimal and the low half as 16 binary digits, with no
        /// separator between them. Example: 0x00030005 gives "3" followed by "0000000000000101".
        /// Value is used here, so any BCD decoding and GetValueOrDefault apply first.
        /// </summary>
        string ResetsErrosToString()
        {
            var val = this.Value;
            var lowVal = val & 0x0000FFFF;
            var highVal = (val & 0xFFFF0000) >> 16;
            return highVal + Convert.ToString(lowVal, 2).PadLeft(16, '0');
        }

        public override string GetValueToString()
        {
            if (!IsLoaded) return string.Empty;

            return ResetsErrosToString();
        }
    }
}
