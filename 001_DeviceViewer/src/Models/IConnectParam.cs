/*
 * Groups a port name with a baud rate, both settable.
 */
namespace DeviceViewer.Models
{
    public interface IConnectParam
    {
        string PortName { get; set; }

        int Baudrate { get; set; }

    }
}
