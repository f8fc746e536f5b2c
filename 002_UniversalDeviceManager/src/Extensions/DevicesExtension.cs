/*
 * Extends SlaveDevice with variable lookup by reflection and with value conditions. The lookups
 * walk the device's public instance fields, keep those whose declared type is exactly TVariable,
 * and return the first non-null one whose key or name matches. AddConditional places the variable
 * in one shared auto-update group and hooks its change event to IsConditional. It hands back a
 * ConditionalUnit that starts, stops or tears down the watch.
 */
using System;
using System.Linq;
using System.Reflection;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Extensions
{
    public static class DevicesExtension
    {
        /// <summary>
        /// Name of the one group that every condition on a device shares. The group is found again
        /// by this name, so a user group with the same name would be reused.
        /// </summary>
        private static readonly String GROUP_CONDITIONAL = "$##conditional##_tag::\r\n";

        /// <summary>
        /// A field declared as a base or derived type of TVariable is not matched. With several
        /// matches the first in reflection order wins, and no match returns null.
        /// </summary>
        public static TVariable GetVariableOrDefault<TVariable>(this SlaveDevice device,
            VariableName nameKey)
            where TVariable : ASlaveVariable
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            foreach (FieldInfo variableFieldInfo in device.GetType()
                .GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (variableFieldInfo.FieldType == typeof(TVariable))
                {
                    ASlaveVariable itr = (ASlaveVariable)variableFieldInfo.GetValue(device);

                    if (itr != null && itr.NameKey == nameKey)
                    {
                        return (TVariable)itr;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan, but it matches Name with string ==. The match is case-sensitive, and a null
        /// name finds a variable whose Name is null.
        /// </summary>
        public static TVariable GetVariableOrDefault<TVariable>(this SlaveDevice device,
            String name)
            where TVariable : ASlaveVariable
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            foreach (FieldInfo variableFieldInfo in device.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (variableFieldInfo.FieldType == typeof(TVariable))
                {
                    ASlaveVariable itr = (ASlaveVariable)variableFieldInfo.GetValue(device);

                    if (itr != null && itr.Name == name)
                    {
                        return (TVariable)itr;
                    }
                }
            }

            return null;
        }

        public static IConditionalExpressions AddConditional<TVariable, TValue>(this SlaveDevice device
            , TVariable variable, TValue value, IdentityOperator @operator)
            where TVariable : ASlaveVariable, IVariableValue<TValue>
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            if (variable == null)
            {
                throw new ArgumentNullException("variable");
            }

            var group = device.AutoUpdateGroups.FirstOrDefault(
                r => r.Name == GROUP_CONDITIONAL);

            // The group is created on first use with updates enabled. Later calls reuse it, so all
            // conditions on the device refresh together.
            if (group == null)
            {
                group = new Groups.AutoUpdatingGroup(GROUP_CONDITIONAL);
                group.UpdateEnabled = true;

                device.AutoUpdateGroups.Add(group);
            }

            group.Add(variable);

            // Run by ConditionalUnit.Dispose: it switches auto update off and takes the variable
            // out of the shared group.
            Action unload = () =>
            {
                variable.AutoUpdateEnabled = false;
                group.Remove(variable);
            };

            var unit = new ConditionalUnit<TValue>(variable, unload);

            // Evaluated on every value change. The event fires each time the value matches, not
            // just on the first transition. IsConditional(a, b, More) holds when b > a.
            variable.VariableChangedEvent += (sender, e) =>
            {
                if (ConditionalMatching.IsConditional(value
                    , variable.Value
                    , @operator))
                {
                    unit.OnExpressionEvent();
                }
            };

            return unit;
        }

        /// <summary>
        /// Handle returned by AddConditional. Start and Stop only toggle the variable's
        /// AutoUpdateEnabled, and the variable stays in the group until Dispose.
        /// </summary>
        private class ConditionalUnit<TValue> : IConditionalExpressions, IDisposable
        {
            private readonly Action _dispose;
            private readonly ASlaveVariable _variable;

            public event EventHandler ExpressionEvent;

            public ConditionalUnit(ASlaveVariable variable, Action dispose)
            {
                this._variable = variable;
                this._dispose = dispose;
            }

            internal void OnExpressionEvent()
            {
                ExpressionEvent?.Invoke(this, EventArgs.Empty);
            }

            public void Dispose()
            {
                _dispose?.Invoke();

                // Removing each delegate from the invocation list leaves ExpressionEvent empty, so
                // no caller's handler runs after Dispose.
                if (ExpressionEvent != null)
                {
                    foreach (var d in ExpressionEvent.GetInvocationList())
                    {
                        ExpressionEvent -= (EventHandler)d;
                    }
                }
            }

            public void Start()
            {
                _variable.AutoUpdateEnabled = true;
            }

            public void Stop()
            {
                _variable.AutoUpdateEnabled = false;
            }
        }
    }
}
