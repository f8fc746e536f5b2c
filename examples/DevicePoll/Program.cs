using System;
using System.Linq;
using UniversalDeviceManager;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Variables;

namespace DevicePoll
{
    /// <summary>
    /// The library's example: creates a device by its class name, runs the commands named after the
    /// baud (command fields of its map, e.g. a session's C_OpenConnect), reads every variable of its
    /// map and prints what came back. A protocol that reads a group in one frame reads each group of
    /// the map at once; a map without groups has its variable fields read one by one.
    /// Usage: DevicePoll port className serialOrNetworkNumber [baud [command...]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: DevicePoll <port> <device class> <serial or network number> [baud [command...]]");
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
                foreach (var name in args.Skip(4))
                {
                    if (!(device.GetType().GetField(name)?.GetValue(device) is SlaveVarCommand command))
                    {
                        Console.WriteLine($"Unknown command: {name}");
                        return 2;
                    }
                    Console.WriteLine($"{name} | {command.Name} | {Variable.RunCommand(device, command).ResultStatus}");
                }

                var groups = device.GroupOfVariables.Values.ToList();
                if (groups.Count == 0)
                {
                    var fields = new GroupOfVariables("Переменные карты");
                    fields.AddRange(device.GetType().GetFields().Select(f => f.GetValue(device)).OfType<ASlaveVariable>().ToList());
                    groups.Add(fields);
                }
                foreach (var group in groups)
                {
                    // The fields of a map hold no contiguous block: they are read one by one.
                    if (device.GetConnectionInfo().ProtocolData.IsProtocolMultiReadVariable && device.GroupOfVariables.Count > 0)
                    {
                        var result = Variable.ReadGroup(device, group);
                        foreach (var variable in group)
                            Print(group, variable, result.ResultStatus);
                        continue;
                    }
                    foreach (var variable in group)
                        Print(group, variable, Variable.GetValue(device, variable).ResultStatus);
                }
                master.RemoveDevice(device);
            }
            return 0;
        }

        /// <summary>
        /// An array prints member by member, its reserved bytes left out.
        /// </summary>
        private static void Print(GroupOfVariables group, ASlaveVariable variable, TransactionResult status)
        {
            if (variable is SlaveVarArray array)
            {
                foreach (var member in array.Where(m => !(m is SlaveVarReserve)))
                    Print(group, member, status);
                return;
            }
            string value = variable.IsLoaded ? variable.GetMathValueToString() : "";
            Console.WriteLine($"{group.Name} | {variable.Name} | {value} | {variable.MeasUnitStr} | {status}");
        }
    }
}
