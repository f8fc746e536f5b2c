/*
 * Read-only Value of type T, plus the inherited change-notification event.
 */
namespace UniversalDeviceManager.Variables
{
    public interface IVariableValue<T> : INotifyVariableChanged
    {
        T Value { get; }
    }
}
