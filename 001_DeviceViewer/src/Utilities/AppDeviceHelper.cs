/*
 * Helpers that put serial-port settings on UniversalDeviceManager slave devices, identify the
 * model of a connected device, and read its archive. SetConfig and IsConfigEquals work only on the
 * port name and baud rate. DefineOrDefaultAsync queries the type through an existing device and
 * builds a fresh device of the matched class, configured by SetConfig with the same link. Both
 * archive readers build an ArchiveArgForTask over the device's archive variable group.
 * ReadArchiveAsync then turns the callback-driven archive task into an awaitable pair of rows and
 * transaction status.
 */
using System;
using DeviceViewer.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniversalDeviceManager;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using DeviceViewer.ViewModels;

namespace DeviceViewer.Utilities
{
    internal static class AppDeviceHelper
    {
        /// <summary>
        /// Starts from the device's default channel settings and default protocol and overrides
        /// only the port name and baud rate, which assumes the default channel is a serial port.
        /// </summary>
        public static void SetConfig(SlaveDevice slaveDevice, string portName, int baudrate)
        {
            if (slaveDevice == null)
            {
                throw new ArgumentNullException(nameof(slaveDevice));
            }
            LinkChannelSettingsSerialPort settings = slaveDevice.GetDefaultChannelSettings() as LinkChannelSettingsSerialPort;
            settings.PortName = portName;
            settings.Baudrate = baudrate;
            slaveDevice.SetConfiguration(new SlaveDeviceConnectionInfo
            {
                LinkChannelSettings = settings,
                ProtocolData = slaveDevice.GetDefaultProtocol()
            });
        }

        /// <summary>
        /// Only the port name and baud rate are compared, so devices that differ in other link or
        /// protocol settings still count as equal.
        /// </summary>
        public static bool IsConfigEquals(SlaveDevice slaveDevice, IConnectParam connectParam)
        {
            if (slaveDevice == null)
            {
                throw new ArgumentNullException(nameof(slaveDevice));
            }
            if (connectParam == null)
            {
                throw new ArgumentNullException(nameof(connectParam));
            }
            SlaveDeviceConnectionInfo info = slaveDevice.GetConnectionInfo();
            if (info == null)
            {
                throw new InvalidOperationException("Параметры подключения не заданы для устройства!");
            }

            // The cast throws InvalidCastException when the channel settings are not serial-port
            // settings.
            LinkChannelSettingsSerialPort param = (LinkChannelSettingsSerialPort)info.LinkChannelSettings;
            return param.PortName == connectParam.PortName && param.Baudrate == connectParam.Baudrate;
        }

        /// <summary>
        /// Asks the device for its type and returns a new, configured device of the matching model.
        /// Returns null for an unlisted type value or for any status other than Done or NoAnswer.
        /// </summary>
        public static async Task<SlaveDevice> DefineOrDefaultAsync(SlaveDevice slaveDevice)
        {
            SlaveDevice device = null;
            SlaveVarUInt32 deviceType = ZendadexVariable.CreateDeviceTypeParam();
            // The query goes through the device passed in, whose connection must already be
            // configured. That device is only used for probing and is not the one returned.
            var valueResult = await Variable.GetValueAsync(slaveDevice, deviceType);
            if (valueResult.ResultStatus == TransactionResult.Done)
            {

                // 128 maps to a generic BasicDevice with a loader label, and 0 to 6 map to the
                // specific model classes below.
                if (valueResult.Value == 128u)
                {
                    device = new BasicDevice
                    {
                        DeviceName = "Загрузчик устройства!"
                    };
                }
                else if (valueResult.Value == 0u)
                {
                    device = new MarsSTKNeoHMDevice
                    {
                        DeviceName = "Mars Neo HM"
                    };
                }
                else if (valueResult.Value == 1u)
                {
                    device = new MarsNeoWMDevice
                    {
                        DeviceName = "Mars Neo WM"
                    };
                }
                else if (valueResult.Value == 2u)
                {
                    device = new MarsSTKNeoWM2TDevice
                    {
                        DeviceName = "Mars Neo WM2T"
                    };
                }
                else if (valueResult.Value == 3u)
                {
                    device = new IWanRSDevice
                    {
                        DeviceName = "iWAN RS"
                    };
                }
                else if (valueResult.Value == 4u)
                {
                    device = new IWanNBIotDevice
                    {
                        DeviceName = "iWAN NB-IoT"
                    };
                }
                else if (valueResult.Value == 5u)
                {
                    device = new MidRSDevice
                    {
                        DeviceName = "MID RS"
                    };
                }
                else if (valueResult.Value == 6u)
                {
                    device = new RmiNBIotDevice
                    {
                        DeviceName = "RMI NB-IoT"
                    };
                }
            }
            else if (valueResult.ResultStatus == TransactionResult.NoAnswer)
            {
                // A device that does not answer the type query at all is taken to be Mars STK.
                device = new MarsSTKDevice
                {
                    DeviceName = "Mars STK"
                };
            }

            if (device != null)
            {
                // The new device gets the probing device's port and baud rate, so it talks over
                // the same serial link.
                LinkChannelSettingsSerialPort settings = slaveDevice.GetConnectionInfo().LinkChannelSettings as LinkChannelSettingsSerialPort;
                SetConfig(device, settings.PortName, settings.Baudrate);
            }

            return device;
        }

        /// <summary>
        /// Pairs the rows with the transaction status, so a caller can tell a failed read from an
        /// archive that had no records.
        /// </summary>
        public class ResultListTask<T>
        {
            public List<T> Values;
            public TransactionResult TransactionResult;
            public ResultListTask(List<T> values, TransactionResult transactionResult)
            {
                this.Values = values;
                this.TransactionResult = transactionResult;
            }
        }

        public static async Task<ResultListTask<ArchiveGroupParamModel>> ReadDeviceArchiveAsync(SlaveDevice device, VariablePeriodType variablePeriodType, DateTime dateStart, DateTime dateEnd)
        {
            // Reads every variable in the device's archive group and uses the first archive task
            // number.
            GroupOfVariables group = SlaveDeviceUtilites.GetGroupOfVariables(MainGroupsOfVariables.ArchiveValue, device);
            ArchiveArgForTask archiveTask = new ArchiveArgForTask(variablePeriodType, dateStart, dateEnd,
                group, NumberOfArchiveTasks.NUMBER_ARCHIVE_1);
            return await ReadArchiveAsync(device, archiveTask);
        }

        /// <summary>
        /// Reads only those archive variables whose name matches an entry with IsVariable set. Rows
        /// follow the group's order, and duplicate names in archiveds add nothing.
        /// </summary>
        public static async Task<ResultListTask<ArchiveGroupParamModel>> ReadDeviceArchiveAsync(SlaveDevice device, VariablePeriodType variablePeriodType, List<ArchivedParamModel> archiveds, DateTime dateStart, DateTime dateEnd)
        {
            GroupOfVariables group = SlaveDeviceUtilites.GetGroupOfVariables(MainGroupsOfVariables.ArchiveValue, device);
            // Matching is by variable name only, against entries with IsVariable set. If no entry
            // matches, the request covers an empty group.
            List<ASlaveVariable> variables = group.Where(r => archiveds.Any(i => i.IsVariable && i.Name == r.Name)).ToList();
            // The new group copies the mask, name and read/write function codes, so the request is
            // addressed like the full archive group but holds only the chosen variables.
            GroupOfVariables select = new GroupOfVariables(group.Mask, group.Name)
            {
                FunctionCodeRead = group.FunctionCodeRead,
                FunctionCodeWrite = group.FunctionCodeWrite
            };

            select.AddRange(variables);
            ArchiveArgForTask archiveTask = new ArchiveArgForTask(variablePeriodType, dateStart, dateEnd,
                select, NumberOfArchiveTasks.NUMBER_ARCHIVE_1);

            return await ReadArchiveAsync(device, archiveTask);
        }

        private static async Task<ResultListTask<ArchiveGroupParamModel>> ReadArchiveAsync(SlaveDevice device, ArchiveArgForTask archive)
        {
            // The TaskCompletionSource turns the task's completion callback into something the
            // caller can await.
            TaskCompletionSource<ResultListTask<ArchiveGroupParamModel>> task = new TaskCompletionSource<ResultListTask<ArchiveGroupParamModel>>();
            try
            {
                HighPriorityTask taskArchive = DeviceTask.CreateTaskReadingArchives(device, archive, null);
                // The handler must be attached before Start so the completion report is not
                // missed.
                taskArchive.CallBackReport += (object sender, UniversalDeviceManager.TransactionReport.HighPriorityTaskEventArgs e) =>
                {
                    List<ArchiveDataModel> datas = new List<ArchiveDataModel>();
                    // ArchiveRecordNotPresented still takes the data block. Any other status leaves the list
                    // empty and is passed on in TransactionResult.
                    switch (e.TrResult)
                    {
                        case TransactionResult.Done:
                        case TransactionResult.ArchiveRecordNotPresented:
                            // The rows are read from the same ArchiveArgForTask that was given to
                            // the task, which fills ArchiveDataBlock.
                            datas = archive.ArchiveDataBlock;
                            break;
                    }

                    // Each record becomes one row holding its timestamp and one ParamModel per
                    // variable, with the scaled value as text plus its unit.
                    List<ArchiveGroupParamModel> result = datas.Select(r => new ArchiveGroupParamModel
                    {
                        DateValue = r.DateTime,
                        Params = r.Variables.Select(i => new ParamModel
                        {
                            Name = i.Name,
                            Value = i.GetMathValueToString(),
                            MeasUnit = i.MeasUnitStr
                        }).ToList()
                    }).ToList();

                    // The raw status goes with the rows, so a failure still completes the task
                    // normally, with an empty list rather than an exception.
                    task.SetResult(new ResultListTask<ArchiveGroupParamModel>(result, e.TrResult));
                };
                taskArchive.Start();
            }
            catch (Exception ex)
            {
                // Exceptions raised while creating or starting the task end up on the awaited
                // task, so the caller's await rethrows them.
                task.SetException(ex);
            }

            return await task.Task;
        }

        /// <summary>
        /// One entry per archive variable, in group order.
        /// </summary>
        public static List<ArchivedParamModel> GetArchivedParams(SlaveDevice device)
        {
            // The names produced here are the ones that the filtering overload of
            // ReadDeviceArchiveAsync matches against.
            GroupOfVariables group = SlaveDeviceUtilites.GetGroupOfVariables(MainGroupsOfVariables.ArchiveValue, device);
            return group.Select(r => new ArchivedParamModel(r.Name)).ToList();
        }
    }
}
