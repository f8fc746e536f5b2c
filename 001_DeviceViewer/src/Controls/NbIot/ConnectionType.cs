/*
 * Connection types are numbered 1 to 4, so the default value 0 matches no member. The IPv4 entry
 * carries the label MQTT rather than IPv4.
 */
using System.ComponentModel;

namespace DeviceViewer.Controls.NbIot
{
    /// <summary>
    /// 1 - IPv4 (MQTT)
    /// 2 - IPv6
    /// 3 - IPv4v6
    /// 4 - NIDD
    /// </summary>
    public enum ConnectionType
    {
        [Description("MQTT")]
        CONNECTION_TYPE_IPV4 = 1,
        [Description("IPv6")]
        CONNECTION_TYPE_IPV6 = 2,
        [Description("IPv4v6")]
        CONNECTION_TYPE_IPV4V6 = 3,
        [Description("NIDD")]
        CONNECTION_TYPE_NONIP = 4,
    }
}
