// Console host of the device stand-in (see StandIn.cs): a stand-in for the field devices, not a device.
// Usage: dotnet run --project stubs/DeviceStandIn -- <port path> <table file>
// e.g. socat pty,raw,echo=0,link=/tmp/ttyA pty,raw,echo=0,link=/tmp/ttyB  then  -- /tmp/ttyB samples/zendadex.json

using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: DeviceStandIn <port path> <table file>");
                return 2;
            }
            var standIn = new StandIn(StandInTable.Load(args[1])) { Log = Console.WriteLine };
            var cts = new CancellationTokenSource(); // not disposed: ProcessExit may fire after Main returns
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; cts.Cancel(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => cts.Cancel();

            // Baud rate has no effect on a pseudo-terminal; 9600 8N1, no handshake.
            using var port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One) { Handshake = Handshake.None };
            port.Open();
            foreach (var d in standIn.Table.Devices)
                Console.WriteLine($"stand-in ({d.Protocol}) serial {d.Serial} on {args[0]}");
            await standIn.RunAsync(port, cts.Token);
            return 0;
        }
    }
}
