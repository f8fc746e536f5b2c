/*
 * Turns a data-only device description into a working device. DynamicDeviceDto holds named groups,
 * and each DynamicVariableGroupDto holds variable descriptions. The shared Set method walks them
 * and builds one GroupOfVariables per group and one typed slave variable per description. Create
 * builds a fresh DynamicSlaveDevice and fills it, while Update clears the existing device's groups
 * first and then refills them from the new description. A variable takes its read and write
 * function codes from its own description when given, and from its group otherwise. The device's
 * own LoadMap only prepares a date-time variable, and its defaults are the ZendadexNEO protocol
 * and a 9600 serial setting.
 */
using System;
using System.Collections.Generic;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Root of a device description; Set reads only its Groups list and walks it in list order.
    /// </summary>
    public class DynamicDeviceDto
    {
        public string Name { get; set; }
        /// <summary>
        /// Get-only and created in the constructor, so the list is never null; callers fill it
        /// rather than replace it.
        /// </summary>
        public List<DynamicVariableGroupDto> Groups { get; }
        public DateTime UpdatedAt { get; set; }

        public DynamicDeviceDto()
        {
            Groups = new List<DynamicVariableGroupDto>();
        }
    }

    /// <summary>
    /// One group description. Its read and write codes become the group's codes, and they are also
    /// the fallback for any readable or writable variable in it that has no code of its own.
    /// </summary>
    public class DynamicVariableGroupDto
    {
        public string Name { get; set; }
        public uint FunctionCodeRead { get; set; }
        public uint FunctionCodeWrite { get; set; }
        /// <summary>
        /// Get-only like Groups; each entry becomes one slave variable, added to the group in list
        /// order.
        /// </summary>
        public List<DynamicVariableDto> Variable { get; }

        public DynamicVariableGroupDto()
        {
            Variable = new List<DynamicVariableDto>();
        }
    }

    public class DynamicVariableDto
    {
        /// <summary>
        /// Passed unchanged as the first constructor argument of whichever slave variable class Set
        /// builds.
        /// </summary>
        public uint Mask { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MeasUnit { get; set; }
        public string VariableKey { get; set; }
        /// <summary>
        /// Selects the slave variable class in Set; a value with no branch there makes Set throw.
        /// </summary>
        public VariableDeviceType Type { get; set; }
        /// <summary>
        /// Used only by the multi-byte integer, float and double variables; byte, sbyte, bool, date
        /// and string variables are built without it.
        /// </summary>
        public VariableBytesOrder BytesOrder { get; set; }
        /// <summary>
        /// Применяется в DateTime
        /// </summary>
        public string MaskValue { get; set; }
        public object Default { get; set; }
        public int? MinValue { get; set; }
        public uint? MaxValue { get; set; }
        public bool IsInitial { get; set; }
        /// <summary>
        /// When false, Set leaves the variable's write code as its constructor set it, even if
        /// FunctionCodeWrite has a value.
        /// </summary>
        public bool IsWritable { get; set; }
        /// <summary>
        /// When false, Set leaves the variable's read code as its constructor set it, even if
        /// FunctionCodeRead has a value.
        /// </summary>
        public bool IsReadable { get; set; }
        public bool IsProtected { get; set; }
        /// <summary>
        /// Optional per-variable override; null means the group's code is used. For example, a
        /// group read code of 3 with null here gives the variable code 3.
        /// </summary>
        public uint? FunctionCodeRead { get; set; }
        public uint? FunctionCodeWrite { get; set; }
        public int ArraySize { get; set; }
        public int RecordingOrder { get; set; }
        /// <summary>
        /// Starts empty rather than null, though the public setter can still replace it.
        /// </summary>
        public Dictionary<string,string> EnumGroups { get; set; }

        public DynamicVariableDto()
        {
            this.EnumGroups = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Device whose variable groups are not fixed in code but built at run time from a
    /// DynamicDeviceDto.
    /// </summary>
    [Serializable]
    public class DynamicSlaveDevice : SlaveDevice
    {
        /// <summary>
        /// Built in LoadMap with the ZendadexNEO time read and write codes; LoadMap places it in no
        /// group.
        /// </summary>
        public SlaveVarDateTime R_DateTime;

        /// <summary>
        /// Параметры формата байт для переменных этого устройства.
        /// </summary>
        public readonly ByteOrderType InitOptions;

        /// <summary>
        /// Adds no groups; the groups of this class are added by Set.
        /// </summary>
        protected override void LoadMap()
        {
            R_DateTime = new SlaveVarDateTime((uint)MaskOfVar.DateTime, "Дата время")
            {
                FunctionCodeRead = (uint)FunctionCodeZendadexNEO.TimeRead,
                FunctionCodeWrite = (uint)FunctionCodeZendadexNEO.TimeWrite
            };
        }

        /// <summary>
        /// Обновить движочную информацию об устройстве.
        /// </summary>
        /// <param name="dynamicDevice"></param>
        public void Update(DynamicDeviceDto dynamicDevice)
        {
            // Clearing first keeps Set's Add calls from meeting group names left by the previous
            // description, and drops groups the new description no longer has.
            GroupOfVariables.Clear();
            Set(this, dynamicDevice);
        }

        /// <summary>
        /// Создает устройство на основе динамического описания.
        /// </summary>
        /// <param name="dynamicDevice"></param>
        /// <returns></returns>
        public static DynamicSlaveDevice Create(DynamicDeviceDto dynamicDevice)
        {
            // Built with the parameterless constructor, then filled by Set before it is returned.
            DynamicSlaveDevice device = new DynamicSlaveDevice();

            Set(device, dynamicDevice);

            return device;
        }
        
	    /// <summary>
	    /// Takes SlaveDevice rather than DynamicSlaveDevice, so it works only through the base
	    /// GroupOfVariables map. For each group description it first registers a new group under
	    /// the description's name. It then builds each variable by type, copies its key,
	    /// description, codes and CanInit, runs ZendadexVariable.ParameterSetting on it and adds it
	    /// to the group. An unknown type throws partway through, and the groups and variables added
	    /// up to that point stay on the device.
	    /// </summary>
	    private static void Set(SlaveDevice device, DynamicDeviceDto dynamicDevice)
	    {
		    foreach (var dynamicGroup in dynamicDevice.Groups)
		    {
			    var groupOfVariables = new GroupOfVariables(dynamicGroup.Name);
			    // Registered before its variables are built; the same object is filled below, so
			    // the device's map holds each variable as soon as it is added.
			    device.GroupOfVariables.Add(dynamicGroup.Name, groupOfVariables);
			    groupOfVariables.FunctionCodeRead = dynamicGroup.FunctionCodeRead;
			    groupOfVariables.FunctionCodeWrite = dynamicGroup.FunctionCodeWrite;

			    foreach (var dynamicVariable in dynamicGroup.Variable)
			    {
				    ASlaveVariable variableT = null;
				    // Multi-byte types take the DTO's BytesOrder, whose orders stand in the same
				    // places as ByteOrderType's.
				    VariableInitOptions initByte = VariableInitOptions.Create((ByteOrderType)dynamicVariable.BytesOrder);

				    // Maps each VariableDeviceType to one slave variable class. DATETIME and DATE
				    // share SlaveVarDateTime and differ only in the value type. The three string
				    // types share SlaveVarString with HEX, ASCII or UTF8.
				    if (dynamicVariable.Type == VariableDeviceType.SBYTE)
				    {
					    variableT = new SlaveVarSByte(dynamicVariable.Mask, dynamicVariable.Name,
						    dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.INT16)
				    {
					    variableT = new SlaveVarInt16(dynamicVariable.Mask, initByte,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.INT32)
				    {
					    variableT = new SlaveVarInt32(dynamicVariable.Mask, initByte,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.INT64)
				    {
					    variableT = new SlaveVarInt64(dynamicVariable.Mask, initByte,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.BYTE)
				    {
					    variableT = new SlaveVarByte(dynamicVariable.Mask, dynamicVariable.Name,
						    dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.UINT16)
				    {
					    variableT = new SlaveVarUInt16(dynamicVariable.Mask, initByte,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.UINT24)
				    {
					    variableT = new SlaveVarUInt24(dynamicVariable.Mask, initByte,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.UINT32)
				    {
					    variableT = new SlaveVarUInt32(dynamicVariable.Mask, initByte,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.UINT48)
				    {
					    variableT = new SlaveVarUInt48(dynamicVariable.Mask, initByte,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.UINT64)
				    {
					    variableT = new SlaveVarUInt64(dynamicVariable.Mask, initByte,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.BOOL)
				    {
					    // Bool gets null instead of initByte, so BytesOrder has no effect on it.
					    variableT = new SlaveVarBool(dynamicVariable.Mask, null, dynamicVariable.Name,
						    dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.FLOAT)
				    {
					    variableT = new SlaveVarFloat(dynamicVariable.Mask, initByte, dynamicVariable.Name,
						    dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.DOUBLE)
				    {
					    variableT = new SlaveVarDouble(dynamicVariable.Mask, initByte, dynamicVariable.Name,
						    dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.DATETIME)
				    {
					    // MaskValue is passed only to the two date variants.
					    variableT = new SlaveVarDateTime(dynamicVariable.Mask, dynamicVariable.Name,
						    dynamicVariable.MaskValue,
						    SlaveVarDateTime.ValueTypes.Normal, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.DATE)
				    {
					    variableT = new SlaveVarDateTime(dynamicVariable.Mask, dynamicVariable.Name,
						    dynamicVariable.MaskValue,
						    SlaveVarDateTime.ValueTypes.Date, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.STRING_HEX)
				    {
					    variableT = new SlaveVarString(dynamicVariable.Mask, SlaveVarString.ValueTypes.HEX,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.STRING_ANSII)
				    {
					    variableT = new SlaveVarString(dynamicVariable.Mask, SlaveVarString.ValueTypes.ASCII,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
				    else if (dynamicVariable.Type == VariableDeviceType.STRING_UTF8)
				    {
					    variableT = new SlaveVarString(dynamicVariable.Mask, SlaveVarString.ValueTypes.UTF8,
						    dynamicVariable.Name, dynamicVariable.MeasUnit);
				    }
					else
					{
						// Any type without a branch above ends the whole Set call here, so
						// variableT is never null past this point.
						throw new Exception($"Данный тип переменной не реализован {dynamicVariable.Type}!");
					}

				    // Key and description are copied for every variable, whatever its type.
				    variableT.VariableKey = dynamicVariable.VariableKey;
				    variableT.Description = dynamicVariable.Description;

				    // A variable gets a read code only if it is readable: its own code if set,
				    // else the group's. For example, IsReadable true, FunctionCodeRead null and
				    // group code 4 gives 4, while IsReadable false leaves the constructor's value.
				    if (dynamicVariable.IsReadable)
				    {
					    if (dynamicVariable.FunctionCodeRead.HasValue)
					    {
						    variableT.FunctionCodeRead = dynamicVariable.FunctionCodeRead.Value;
					    }
					    else
					    {
						    variableT.FunctionCodeRead = groupOfVariables.FunctionCodeRead;
					    }
				    }

				    // Same rule as for reading, applied to the write code.
				    if (dynamicVariable.IsWritable)
				    {
					    if (dynamicVariable.FunctionCodeWrite.HasValue)
					    {
						    variableT.FunctionCodeWrite = dynamicVariable.FunctionCodeWrite.Value;
					    }
					    else
					    {
						    variableT.FunctionCodeWrite = groupOfVariables.FunctionCodeWrite;
					    }
				    }

				    variableT.CanInit = dynamicVariable.IsInitial;

				    // Called after every value above is set and before the variable joins the
				    // group, so it receives the variable with all of those values.
				    ZendadexVariable.ParameterSetting(variableT);
				    groupOfVariables.Add(variableT);
			    }
		    }
        }

		public override AProtocol GetDefaultProtocol()
        {
            // Each call returns a new protocol instance.
            return new ZendadexNEOProtocol();
        }

        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
			// Serial defaults in constructor order: 9600, no parity, one stop bit and 8.
			return new LinkChannelSettingsSerialPort(9600, System.IO.Ports.Parity.None,
				System.IO.Ports.StopBits.One, 8);
        }
    }
}
