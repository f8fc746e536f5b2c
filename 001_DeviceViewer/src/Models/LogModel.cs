/*
 * Log entry pairing a message with the status that selects its icon.
 */
namespace DeviceViewer.Models
{
    public class LogModel
    {
        public string Message { get; set; }
        public DeviceFlashStatus Status { get; set; }
    }
}
