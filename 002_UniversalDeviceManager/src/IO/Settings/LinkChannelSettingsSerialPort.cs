/*
 * Serial-port link settings: port name, line format and optional DTR and RTS states. The factory
 * builds an IODirectSerialPort over this same object, so that channel reads these fields and later
 * writes back baud, parity and stop bits. Both constructors mark the channel as RS-422 and
 * outbound. IODirectSerialPort applies its RS-232 handshake path only after ChannelType is set to
 * that value. Equality looks at the port name alone.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace UniversalDeviceManager.IO.Settings
{
    [Serializable]
    public class LinkChannelSettingsSerialPort : LinkChannelSettingsA
    {
        public string PortName;
        public int Baudrate = 9600;
        public Parity Parity;
        public StopBits StopBits;
        public Handshake Handshake;
        public ushort DataBits = 8;
        public bool? DtrEnable;
        public bool? RtsEnable;

        public LinkChannelSettingsSerialPort(string portName, int baudrate,
            Parity parity, StopBits stopBits, ushort dataBits = 8) : base(IOChannelType.SerialPortRS422, true)
        {
            PortName = portName;
            Baudrate = baudrate;
            Parity = parity;
            StopBits = stopBits;
            DataBits = dataBits;
        }

        /// <summary>
        /// PortName stays null here, so GetHashCode and Equals throw until a name is assigned.
        /// </summary>
        public LinkChannelSettingsSerialPort(int baudrate,
            Parity parity, StopBits stopBits, ushort dataBits = 8) : base(IOChannelType.SerialPortRS422, true)
        {
            Baudrate = baudrate;
            Parity = parity;
            StopBits = stopBits;
            DataBits = dataBits;
        }

        /// <summary>
        /// Bytes per second: baud divided by a frame of 9 bits, plus 1 if parity is used, plus 1 or
        /// 2 stop bits. For example, 9600 baud with no parity and one stop bit gives 9600 / 10 =
        /// 960. Division is integer, OnePointFive counts as one stop bit, and a non-positive baud
        /// returns 0.
        /// </summary>
        protected float CalculateBytesSpeed()
        {
            float bytesPerSeconds = 0;
            if (Baudrate > 0)
            {
                uint onechar = (uint)(9 + ((Parity != Parity.None) ? (1) : (0)) + ((StopBits == StopBits.Two) ? (2) : (1)));
                bytesPerSeconds = (Baudrate / onechar);
            }
            return bytesPerSeconds;
        }

        public override IOChannelA CreateIOChannel(CancellationToken cancellation)
        {
            return new IODirectSerialPort(this, cancellation);
        }

        public override string ShortInfo => $"{PortName}:{Baudrate}";

        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                LinkChannelSettingsSerialPort other = obj as LinkChannelSettingsSerialPort;

                if (other != null)
                {
                    // Compares only PortName hash codes, so settings differing in baud or parity
                    // are equal when the port names match.
                    return other.GetHashCode() == GetHashCode();
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            return PortName.GetHashCode();
        }
    }
}
