/*
 * Static factories build Zendadex variables already set up with fixed addresses, names, NameKey
 * values and function codes. Each call returns a new instance, so devices never share a variable
 * object. ParameterSetting applies an adjustment by key to a variable that already exists and
 * reports whether it changed anything.
 */
using System;

using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.VariableIdentification;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public static class ZendadexVariable
    {
        /// <summary>
        /// Same byte order as BasicDevice.InitOptions; the date-time factory does not use it.
        /// </summary>
        public static readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.LE_12345678);


        public static SlaveVarUInt32 CreateDeviceTypeParam()
        {
            return new SlaveVarUInt32(64, InitOptions, "Тип прибора")
            {
                NameKey = VariableName.DEVICE_TYPE,
                FunctionCodeRead = 0x0A,
                FunctionCodeWrite = 0x0B
            };
        }

        public static SlaveVarUInt32 CreateVersionParam()
        {
            return new SlaveVarUInt32(5, InitOptions, "Версия ПО")
            {
                NameKey = VariableName.FIRMWARE_VERSION,
                FunctionCodeRead = 0x0A
            };
        }

        /// <summary>
        /// Unlike the other factories it uses read 0x04 and write 0x05 and takes no init options.
        /// </summary>
        public static SlaveVarDateTime CreateDateTime()
        {
            return new SlaveVarDateTime(44, "Дата время")
            {
                NameKey = VariableName.DATE_TIME,
                FunctionCodeRead = 0x04,
                FunctionCodeWrite = 0x05
            };
        }

        public static SlaveVarUInt32 CreateAdress()
        {
            return new SlaveVarUInt32(2, InitOptions, "Адрес")
            {
                NameKey = VariableName.DEVICE_ADDRESS,
                FunctionCodeRead = 0x0A,
                FunctionCodeWrite = 0x0B
            };
        }

        /// <summary>
        /// Returns true only when the key is "neo_verification_date" and the variable is a
        /// SlaveVarDateTime, after setting the format "hh-dd-MM-yy". A matching key on any other
        /// type, or any other key, returns false and leaves the variable unchanged. A null argument
        /// throws on the VariableKey access.
        /// </summary>
        public static bool ParameterSetting(ASlaveVariable variable)
        {
          
            if (variable.VariableKey == "neo_verification_date")
            {
                SlaveVarDateTime varDateTime = variable as SlaveVarDateTime;

                if (varDateTime != null)
                {
                    varDateTime.SetFormat(@"hh-dd-MM-yy");
                    return true;
                }
            }

            return false;
        }
    }
}
