using System;
using UniversalDeviceManager;
using UniversalDeviceManager.Devices;

namespace DevicePoll
{
    /// <summary>
    /// The library's example: creates a device by its class name, reads every variable of its map
    /// and prints what came back.
    /// Usage: DevicePoll port className serialOrNetworkNumber [baud]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: DevicePoll <port> <device class> <serial or network number> [baud]");
                return 2;
            }

            SlaveDevice device = Device.CreateDeviceOrNull(args[1]);
            if (device == null)
            {
                Console.WriteLine($"Unknown device class: {args[1]}");
                return 2;
            }
            int baud = args.Length > 3 ? int.Parse(args[3]) : 9600;
            Device.Create(device, args[2], args[0], baud);

            using (var master = new UniversalMasterDevice())
            {
                master.AddDevice(device);
                foreach (var group in device.GroupOfVariables.Values)
                {
                    foreach (var variable in group)
                    {
                        VariableResult<string> result = Variable.GetValue(device, variable);
                        Console.WriteLine($"{group.Name} | {variable.Name} | {result.Value} | {variable.MeasUnitStr} | {result.ResultStatus}");
                    }
                }
                master.RemoveDevice(device);
            }
            return 0;
        }
    }
}
