/*
 * Static helpers that add, find and remove variable groups and variables in a SlaveDevice's
 * GroupOfVariables dictionary. The lookup and removal helpers return false or null when the device
 * or its dictionary is null, and AddGroupOfVariable returns false when the dictionary is null. The
 * enum overloads turn the value into a key with GetDescription and delegate to the string
 * versions. GetFlagIndex is unrelated to groups and finds the lowest set bit of a flag word.
 */
using System.Collections.Generic;
using UniversalDeviceManager.Extensions;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    public static class SlaveDeviceUtilites
    {
		#region Группы по опросу
		#region С более сложной структурой описания
		public static bool AddGroupOfVariable(GroupOfVariables group, SlaveDevice slaveDevice)
		{
			// A group whose name is already present is kept, not replaced.
			if (slaveDevice.GroupOfVariables == null || slaveDevice.GroupOfVariables.ContainsKey(group.Name))
			{
				return false;
			}

			slaveDevice.GroupOfVariables.Add(group.Name, group);
			return true;
		}

        /// <returns><see langword="false"/> - если группа не была найдена</returns>
        public static bool AddVariableOfGroup(ASlaveVariable variable, System.Enum groupType, SlaveDevice slaveDevice)
		{
			var key = groupType.GetDescription();

			return AddVariableOfGroup(variable, key, slaveDevice);
		}

		/// <returns><see langword="false"/> - если группа не была найдена</returns>
		public static bool AddVariableOfGroup(ASlaveVariable variable, string groupKey, SlaveDevice slaveDevice)
		{
			if (IsNullGroup(slaveDevice))
			{
				return false;
			}

			// Groups are matched by scanning their Name rather than by dictionary key. The result
			// is false when no group has that name or when the group already holds the variable.
			foreach (var gr in slaveDevice.GroupOfVariables.Values)
			{
				if (gr.Name == groupKey && !gr.IsExisting(variable))
				{
					gr.Add(variable);
					return true;
				}
			}

			return false;
		}

		public static GroupOfVariables GetGroupOfVariables(string groupKey, SlaveDevice slaveDevice)
		{
			if (IsNullGroup(slaveDevice))
			{
				return null;
			}

			if (slaveDevice.GroupOfVariables.ContainsKey(groupKey))
			{
				return slaveDevice.GroupOfVariables[groupKey];
			}

			return null;
		}

		public static GroupOfVariables GetGroupOfVariables(System.Enum groupType, SlaveDevice slaveDevice)
		{
			return GetGroupOfVariables(groupType.GetDescription(), slaveDevice);
		}

		public static ASlaveVariable GetVariableOfGroup(string variableKey, SlaveDevice slaveDevice)
		{
			if (IsNullGroup(slaveDevice))
			{
				return null;
			}

			// Returns the first variable with that key in dictionary enumeration order, so a key
			// present in two groups resolves to whichever group comes first.
			foreach (var @group in slaveDevice.GroupOfVariables.Values)
			{
				foreach (var variable in @group)
				{
					if (variable.VariableKey == variableKey)
					{
						return variable;
					}
				}
			}

			return null;
		}

		public static TVariable GetVariableOfGroup<TVariable>(string variableKey, SlaveDevice slaveDevice)
			where TVariable : AVariable
		{
			if (IsNullGroup(slaveDevice))
			{
				return null;
			}

			// The search stops at the first key match. If that variable is not a TVariable, the as
			// cast gives null, even when a later group holds a matching variable of the right
			// type.
			foreach (var @group in slaveDevice.GroupOfVariables.Values)
			{
				foreach (var ivar in @group)
				{
					if (ivar.VariableKey == variableKey)
					{
						return ivar as TVariable;
					}
				}
			}

			return null;
		}

		public static bool RemoveVariableFromGroup(string variableKey, SlaveDevice slaveDevice)
		{
			if (IsNullGroup(slaveDevice))
			{
				return false;
			}

			// Removes the key from every group that holds it. The result is that of the last
			// removal, false as soon as any removal fails, and false when the key is not found.
			bool result = false;
			foreach (var gr in slaveDevice.GroupOfVariables.Values)
			{
				foreach (var variable in gr)
				{
					if (variable.VariableKey == variableKey)
					{
						result = gr.Remove(variable);
						if (!result)
						{
							return false;
						}
					}
				}
			}

			return result;
		}

		public static bool RemoveVariableFromGroup(ASlaveVariable variable, SlaveDevice slaveDevice)
		{
			if (IsNullGroup(slaveDevice))
			{
				return false;
			}

			// Removes only from the first group found holding a variable equal to the argument.
			foreach (var gr in slaveDevice.GroupOfVariables.Values)
			{
				foreach (var variable2 in gr)
				{
					if (variable2.Equals(variable))
					{
						return gr.Remove(variable);
					}
				}
			}

			return false;
		}

		public static bool IsNullGroup(SlaveDevice slaveDevice)
		{
			return slaveDevice == null || slaveDevice.GroupOfVariables == null;
		}
		#endregion
		#endregion
		/// <summary>
		/// Index of the lowest set bit, or -1 when no bit is set. For example, 12 (binary 1100)
		/// gives 2, and 0x80000000 gives 31, since the cast keeps the top bit and 1 &lt;&lt; 31
		/// tests it.
		/// </summary>
		public static int GetFlagIndex(uint flag)
		{
			int result = -1;
			for (int idx = 0; idx < 32; idx++)
			{
				if (((int)flag & (1 << idx)) != 0)
				{
					result = idx;
					break;
				}
			}

			return result;
		}
	}
}
