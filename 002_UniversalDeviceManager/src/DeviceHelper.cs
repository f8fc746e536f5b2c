/*
 * Finds a device's variable objects by reflection over its public instance fields and properties,
 * matching each by NameKey. GetVariables collects every match for a set of keys, while
 * GetVariableOrDefault returns the first object of one exact variable type with one key. Both read
 * fields before properties and skip members whose value is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager
{
    public class DeviceHelper
    {
        /// <summary>
        /// Получить переменные устройства.
        /// </summary>
        /// <param name="device">Индификатор устройства</param>
        /// <param name="keys">Идинфикаторы переменных</param>
        /// <returns>Список переменных.</returns>
        /// <exception cref="ArgumentNullException">Устройство не существует.</exception>
        public static List<ASlaveVariable> GetVariables(SlaveDevice device, IList<VariableName> keys)
        {
            if (device == null) { throw new ArgumentNullException(nameof(device)); }

            List<ASlaveVariable> list = new List<ASlaveVariable>();
            var typeDevice = device.GetType();

            //Поиск по полям
            foreach (var field in typeDevice.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // IsSubclassOf is false for ASlaveVariable itself, so a member declared exactly as
                // that base type is skipped. Only members declared as a derived type are read.
                if (field.FieldType.IsSubclassOf(typeof(ASlaveVariable)))
                {
                    var variable = (ASlaveVariable)field.GetValue(device);
                    // Keys are compared with the == operator of VariableName. An object reachable
                    // through both a field and a property is added once per member, so it can
                    // appear twice.
                    if (variable != null && keys.Any(r => r == variable.NameKey))
                    {
                        list.Add(variable);
                    }
                }
            }

            //Поиск по свойствам
            foreach (var property in typeDevice.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType.IsSubclassOf(typeof(ASlaveVariable)))
                {
                    var variable = (ASlaveVariable)property.GetValue(device);
                    if (variable != null && keys.Any(r => r == variable.NameKey))
                    {
                        list.Add(variable);
                    }
                }
            }

            // The list is empty when nothing matches. Order is fields first, then properties, each
            // in the order reflection returns them.
            return list;
        }

        /// <summary>
        /// Получить переменную.
        /// </summary>
        /// <param name="device">Устройства.</param>
        /// <param name="nameKey">Монимальный код переменной.</param>
        /// <returns>Переменная.</returns>
        /// <exception cref="ArgumentNullException">Устройства не существует.</exception>
        public static TVariable GetVariableOrDefault<TVariable>(SlaveDevice device, VariableName nameKey)
            where TVariable : ASlaveVariable
        {
            if (device == null) { throw new ArgumentNullException(nameof(device)); }

            var typeDevice = device.GetType();

            //Поиск по полям
            foreach (var field in typeDevice.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // The declared type must equal TVariable exactly. A member declared as a base type
                // or a further derived type is not considered, even when its value would fit.
                if (field.FieldType == typeof(TVariable))
                {
                    var variable = (ASlaveVariable)field.GetValue(device);
                    if (variable != null && variable.NameKey == nameKey)
                    {
                        return (TVariable)variable;
                    }
                }
            }

            //Поиск по свойствам
            foreach (var property in typeDevice.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType == typeof(TVariable))
                {
                    var variable = (ASlaveVariable)property.GetValue(device);
                    if (variable != null && variable.NameKey == nameKey)
                    {
                        return (TVariable)variable;
                    }
                }
            }

            // Reached when no field or property matched, so the caller gets null rather than an
            // exception.
            return null;
        }
    }
}
