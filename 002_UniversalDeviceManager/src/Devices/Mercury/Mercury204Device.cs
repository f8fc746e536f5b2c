/*
 * Defines a meter whose defaults are a 9600-baud serial line with 8 data bits, no parity and one
 * stop bit, spoken to with DLMSRussiaProtocol; its map holds one date-time variable.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Protocol.DLMS;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices.Mercury
{
    [Serializable]
	public class Mercury204Device : SlaveDevice
	{
        public SlaveVarDateTime R_DateTime = null;

        public Mercury204Device()
		{
            // Waits up to 2500 ms for an answer, allows 350 ms for the device to process a
            // request, and spaces packets 150 ms apart.
            this.IOTimings= new SlaveIOTimings() { MaxWaitAnswerMS = 2500, MinimumTimeToProcessRequestMS = 350, PacketToPacketIntervalMS = 150 };
        }
        protected override void LoadMap()
		{
            R_DateTime = new SlaveVarDateTime("Дата и время");
        }
		public override LinkChannelSettingsA GetDefaultChannelSettings()
		{
			return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
		}
		public override AProtocol GetDefaultProtocol()
		{
			return new DLMSRussiaProtocol();
		}
	}
}
