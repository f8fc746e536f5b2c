/*
 * Attribute that carries one OBIS code string, stored unchanged in a public readonly field.
 */
using System;

namespace UniversalDeviceManager.VariableIdentification
{
    public class ObisCodeAttribute : Attribute
    {
        public readonly string ObisCode;

        public ObisCodeAttribute(string obisCode)
        {
            ObisCode = obisCode;
        }
    }
}
