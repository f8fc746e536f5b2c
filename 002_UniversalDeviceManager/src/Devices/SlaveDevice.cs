/*
 * Base for every slave device on a master-slave network. It holds identity, addressing, passwords,
 * I/O timings and named variable groups, and its constructor builds the variable map through the
 * abstract LoadMap. Work for the device is queued on the scheduler working set it is attached to
 * through AddTransactionTask, and transaction outcomes are turned into a device state by
 * UpdateDeviceState. The protocol comes from ConnectionInfo when that is set, otherwise from the
 * subclass default.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UniversalDeviceManager.Exceptions;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public abstract class SlaveDevice
    {
        #region Fields
        /// <summary>
        /// Является ли устройство подключенным к какому-либо КОМ-порту
        /// </summary>
        [field: NonSerialized]
        public bool IsAddedToChannel
        {
            // The [field: NonSerialized] attribute applies to the property's backing field, so
            // after deserialization this reads false until it is set again.
            get; internal set;
        }

        /// <summary>
        /// Для внутреннего механизма
        /// </summary>
        internal int DeviceMasterId;
        #endregion

        /// <summary>
        /// Stays null until the device is attached to a scheduler; both AddTransactionTask
        /// overloads throw DeviceChannalMissedException while it is null.
        /// </summary>
        internal SingleNetMasterWorkingSet ShedulerWorkingSet;

        #region Свойства для взаимоействия с сетью Master-Slave

        /// <summary>
        /// Версия прошивки в устройстве. Оно должно выполняться при инициализации и при подключении к сети Modbus.
        /// </summary>
        public FirmwareVersion DeviceVersionMap;

        /// <summary>
        /// Пинальный цилок трасмиссии устройства в сети
        /// </summary>
        [field: NonSerialized]
        public long TimeOfLastTransaction
        {
            // Also not serialized, so it reads 0 after deserialization.
            get; internal set;
        }

        public PreambleModel PreambleModel;

        public Guid DeviceId;
        #endregion

        /// <summary>
        /// Changes only through SetDeviceStatus and UpdateDeviceState.
        /// </summary>
        public SlaveDeviceState DeviceState
        {
            get; private set;
        }

        public string SerialNumber;

        /// <summary>
        /// Сетевой номер устройства при использовании Modbus и др. протоколов
        /// </summary>
        public byte? NetworkNumber;

        public TypeOfNetworkAddressing TypeOfNetworkAddressing;

        public string DeviceName;

        public string PasswordLvl1;
        public string PasswordLvl2;

        public string PasswordLvl3;

        public List<AutoUpdatingGroup> AutoUpdateGroups;
        public List<TimeUpdatingGroup> TimeUpdateGroups;

        public SlaveIOTimings IOTimings;

        /// <summary>
        /// Ключом словаря является <see cref="Groups.GroupOfVariables.Name"/>
        /// </summary>
        public Dictionary<string, GroupOfVariables> GroupOfVariables;

        protected abstract void LoadMap();

        public abstract LinkChannelSettingsA GetDefaultChannelSettings();

        public abstract AProtocol GetDefaultProtocol();

        #region Methods
        /// <summary>
        /// The collections are created before LoadMap because subclasses fill GroupOfVariables
        /// inside it; with a null dictionary, AddGroupOfVariable would just return false. A
        /// subclass's field initializers have already run at this point, but its constructor body
        /// has not.
        /// </summary>
        public SlaveDevice()
        {
            AutoUpdateGroups = new List<AutoUpdatingGroup>();
            TimeUpdateGroups = new List<TimeUpdatingGroup>();
            GroupOfVariables = new Dictionary<string, Groups.GroupOfVariables>();
            IOTimings = new SlaveIOTimings();
            PreambleModel = new PreambleModel();

            LoadMap();

            // Assigned after LoadMap, so during LoadMap DeviceId is still Guid.Empty and
            // SerialNumber is still null.
            DeviceId = Guid.NewGuid();
            SerialNumber = string.Empty;
        }


        /// <summary>
        /// Queues a priority task on the attached scheduler and returns a local id from the counter
        /// shared with the other overload. When the increment reaches int.MaxValue, that value is
        /// returned and the counter is reset to 0: a counter at int.MaxValue - 1 yields
        /// int.MaxValue now and 1 on the next call.
        /// </summary>
        internal uint AddTransactionTask(HighPriorityTask task)
        {
            if (ShedulerWorkingSet == null)
            {
                throw new DeviceChannalMissedException();
            }

            int id = Interlocked.Increment(ref ShedulerWorkingSet.LastLocalTakId);
            if (id == int.MaxValue)
            {
                Volatile.Write(ref ShedulerWorkingSet.LastLocalTakId, 0);
            }

            ShedulerWorkingSet.TaskListOfCommands.Enqueue(new MasterDeviceCommand(ServiceCommand.PerformPriorityTask, task));
            ShedulerWorkingSet.Set();
            return (uint)id;
        }

        /// <summary>
        /// Same numbering and queueing as the overload above, but wraps a sequential transaction
        /// and returns the id as int.
        /// </summary>
        internal int AddTransactionTask(SequentialTransactions transaction)
        {
            if (ShedulerWorkingSet == null)
            {
                throw new DeviceChannalMissedException();
            }

            int id = Interlocked.Increment(ref ShedulerWorkingSet.LastLocalTakId);
            if (id == int.MaxValue)
            {
                Volatile.Write(ref ShedulerWorkingSet.LastLocalTakId, 0);
            }
            var command = new MasterDeviceCommand(ServiceCommand.SequentialTransactions, transaction);
            ShedulerWorkingSet.TaskListOfCommands.Enqueue(command);
            ShedulerWorkingSet.Set();
            return id;
        }

        /// <summary>
        /// Первоначальная проверка устройства, выбор прошивки, прочтения имени устройства.
        /// Механизм трансимиссии должен быть запущен.
        /// </summary>
        public virtual TransactionResult Initialization()
        {
            // The default does no probing and reports Undefined.
            return TransactionResult.Undefined;
        }

        public virtual void LoadMap(FirmwareVersion version)
        {
            // Records the firmware version; an override replaces this unless it calls base.
            DeviceVersionMap = version;
        }

        public void SetDeviceStatus(SlaveDeviceState state)
        {
            DeviceState = state;
        }

        /// <summary>
        /// Done gives ReadyAllOK. ChannelNotReady and NoAnswer give NotConnected. BadAnswer,
        /// ProtocolError and DataError give ReadyWithProtoExcep. ProtocolException and any other
        /// result keep the current state. A channel that is not ready forces NotConnected whatever
        /// the result.
        /// </summary>
        public void UpdateDeviceState(TransactionResult lastTrResult, bool ioChannelReady)
        {
            if (ioChannelReady)
            {
                SlaveDeviceState state = DeviceState;

                switch (lastTrResult)
                {
                    case TransactionResult.Done:
                        state = SlaveDeviceState.ReadyAllOK;
                        break;
                    case TransactionResult.ChannelNotReady:
                    case TransactionResult.NoAnswer:
                        state = SlaveDeviceState.NotConnected;
                        break;
                    case TransactionResult.BadAnswer:
                    case TransactionResult.ProtocolError:
                    case TransactionResult.DataError:
                        state = SlaveDeviceState.ReadyWithProtoExcep;
                        break;
                    case TransactionResult.ProtocolException:
                        break;
                    default:
                        break;
                }

                DeviceState = state;
            }
            else
            {
                DeviceState = SlaveDeviceState.NotConnected;
            }
        }

        public SlaveDeviceConnectionInfo GetConnectionInfo()
        {
            return ConnectionInfo;
        }

        public void SetConfiguration(SlaveDeviceConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
        }

        public SlaveDeviceConnectionInfo ConnectionInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Returns ConnectionInfo.ProtocolData whenever ConnectionInfo is set, even if that field
        /// is null; the default protocol is used only when ConnectionInfo itself is null.
        /// </summary>
        public virtual AProtocol GetProtocol()
        {
            if (ConnectionInfo != null)
            {
                return ConnectionInfo.ProtocolData;
            }

            return GetDefaultProtocol();
        }

        internal virtual HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            // Devices without archive support inherit this and throw; overrides return a task or
            // null.
            throw new NotSupportedException();
        }
        #endregion

        public SlaveDevice Clone()
        {
            // MemberwiseClone is shallow: the clone shares the same GroupOfVariables dictionary,
            // update-group lists, IOTimings, PreambleModel and ConnectionInfo objects with the
            // original.
            return MemberwiseClone() as SlaveDevice;
        }
    }
}
