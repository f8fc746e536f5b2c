/*
 * Lets a control decide from a given device whether it applies.
 */
using UniversalDeviceManager.Devices;

namespace DeviceViewer.Controls
{
    public interface IControlManager
    {
        bool InVisibility(SlaveDevice device);
    }
}
