/*
 * Adds each variable of a list to a group in list order through Add. Duplicates are kept, and a
 * null list throws when enumerated.
 */
using System.Collections.Generic;
using UniversalDeviceManager.Groups;

namespace UniversalDeviceManager.Variables
{
    public static class GroupOfVariablesExtension
    {
        public static void AddRange(this GroupOfVariables group, List<ASlaveVariable> variable)
        {
            foreach (var v in variable)
            {
                group.Add(v);
            }
        }
    }
}
