/*
 * Pairs link channel settings with the protocol that GetProtocol prefers over the default.
 */
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Devices
{
    public class SlaveDeviceConnectionInfo
    {
        public LinkChannelSettingsA LinkChannelSettings;

        public AProtocol ProtocolData;
    }
}
