/*
 * Contract for objects raising a plain EventHandler event on variable change.
 */
using System;

namespace UniversalDeviceManager.Variables
{
    public interface INotifyVariableChanged
    {
        event EventHandler VariableChangedEvent;
    }
}
