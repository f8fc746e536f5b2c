using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using UniversalDeviceManager.Devices;

namespace UniversalDeviceManager.Tests
{
    /// <summary>
    /// A serial line for one test: a pty pair, the device stand-in answering on one end from its
    /// table, and a master whose devices are created on the other end.
    /// </summary>
    public sealed class StandInLine : IDisposable
    {
        private readonly PtyPair _pty = new PtyPair();
        private readonly SerialPort _port;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly Task _run;

        public StandIn StandIn { get; }

        public UniversalMasterDevice Master { get; } = new UniversalMasterDevice();

        public string Port => _pty.LibraryPort;

        public StandInLine(params StandInDevice[] devices)
        {
            StandIn = new StandIn(new StandInTable { Devices = new System.Collections.Generic.List<StandInDevice>(devices) });
            _port = new SerialPort(_pty.DevicePort, 9600, Parity.None, 8, StopBits.One);
            _port.Open();
            _run = StandIn.RunAsync(_port, _stop.Token);
        }

        /// <summary>
        /// Creates a device as a caller does and adds it to the master.
        /// </summary>
        public TDevice Add<TDevice>(string serialNumber) where TDevice : SlaveDevice, new()
        {
            TDevice device = Device.Create<TDevice>(serialNumber, Port);
            Master.AddDevice(device);
            return device;
        }

        public void Dispose()
        {
            Master.Dispose();
            _stop.Cancel();
            try
            {
                _run.Wait(2000);
            }
            catch (AggregateException)
            {
            }
            _port.Close();
            _pty.Dispose();
        }

        /// <summary>
        /// An iWAN NB-IoT modem of the Zendadex family, as the sample table describes one.
        /// </summary>
        public static StandInDevice Zendadex(uint serial = 12345678)
        {
            var device = new StandInDevice
            {
                Serial = serial,
                Password = "1234",
                Clock = "2026-01-02T03:04:05",
            };
            device.Current["0x80"] = "00004841";
            device.Current["0x100"] = "0000803E";
            device.Parameters["64"] = "04000000";
            device.Parameters["67"] = "03000000";
            device.Parameters["383"] = "00000000";
            return device;
        }
    }
}
