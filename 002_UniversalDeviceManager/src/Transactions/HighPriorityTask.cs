/*
 * Base for device tasks that build a request in WriteCommandToSndBuf and parse its reply in
 * ProcessAnswer, which also picks the next transaction number. Start marks the task running,
 * records a start timestamp and queues it on its device, which returns the TaskID. StartAsync
 * wraps Start in a completion source that is completed elsewhere with the task's result. The
 * generic subclass exposes DeviceSource as the concrete device type.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Extensions;
using UniversalDeviceManager.Exceptions;

namespace UniversalDeviceManager.Transactions
{
  
    public abstract class HighPriorityTask<TDevice> :HighPriorityTask where TDevice : SlaveDevice

    {
        public HighPriorityTask(TDevice device,TaskProgress taskProgress=null, CancellationToken cancellationToken=default(CancellationToken)) : base(device, taskProgress, cancellationToken)
        {
            DeviceSource = device;
        }
        /// <summary>
        /// Hides the base property with a typed one; both constructors set it to the same device.
        /// </summary>
        public new TDevice DeviceSource { get; private set; }
    }

    public abstract class HighPriorityTask
    {

        private CancellationToken _cancellationToken;

        public double TaskMaxTimeToLifeSec { get; set; } = 15;

        public HighPriorityTaskEventDLG CallBackReport;

        public uint TaskID { get;   private set; }


        public string LastTrResultTxt { get; set; } = string.Empty;

        /// <summary>
        /// Stopwatch tick timestamp taken by StartInternal; -1 until then.
        /// </summary>
        public long CreateTaskTS = -1;

        public AProtocol ProtocolData
        {
            get
            {
                return DeviceSource.GetConnectionInfo().ProtocolData;
            }
        }

        public volatile bool TaskWorkEnabled = true;

        public bool TaskIsRunning;

        public SlaveDevice DeviceSource { get; private set; }
        public TaskProgress TaskProgress { get; set; }

        public HighPriorityTask(SlaveDevice taskSource,TaskProgress taskProgress=null, CancellationToken cancellationToken=default(CancellationToken))
        {
            DeviceSource = taskSource;
            TaskProgress = taskProgress;
            _cancellationToken = cancellationToken;
        }


        internal TaskCompletionSource<HighPriorityTaskEventArgs> Task { get;   private set; }


        internal void StartInternal()
        {
            TaskIsRunning = true;
            CreateTaskTS = Stopwatch.GetTimestamp();
        }

        public void Start()
        {
            // A nonzero TaskID means the task is already queued, so an instance can start only
            // once.
            if (TaskID != default)
                throw new TransactionWasPerformedEarlierException(TaskID);

            StartInternal();
            TaskID = DeviceSource.AddTransactionTask(this);

        }

        public async Task<HighPriorityTaskEventArgs> StartAsync(CancellationToken cansel = default(CancellationToken), Int32 timeoutMs = Timeout.Infinite)
        {
            // The reporter thread completes the source; the caller's continuation must not run on
            // it, or a blocking call made there would wait for its own report.
            Task = new TaskCompletionSource<HighPriorityTaskEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            try
            {
                Start();
            }
            catch (Exception e)
            {
                // A start failure is stored in the source, so the await below rethrows it.
                Task.SetException(e);
            }

         return   await Task.WaitAsync(cansel, timeoutMs, false);

        }



        /// <summary>
        /// Both archive tasks return the request length in bytes here, or 0 when there is nothing
        /// to send.
        /// </summary>
        protected internal abstract int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize);


        protected internal virtual int GetLastDataBlockSize(int trNumber, byte[] sndbuf,byte[] rcvbuf,int firstReadedDataSize)
        {
            return ProtocolData.GetLastDataBlockSize(sndbuf, rcvbuf,firstReadedDataSize);
        }

   
        /// <summary>
        /// Implementations set newTrNumber to the next transaction; the archive tasks set 0 after
        /// their last step.
        /// </summary>
        protected internal abstract TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes);


        public TransactionResult LastTransactionResult { get; internal set; }

        public string Message { get; internal set; }



        internal virtual void TaskOnCompleted()
        { }

        /// <summary>
        /// проверка токена на отмену задачи, если отмена была запрошена - сгенерируется исключение
        /// </summary>
        internal void IsTaskCancel()
        {
            // A default token can never be cancelled, so the check is skipped for it.
            if (_cancellationToken != default(CancellationToken) )
            _cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// For ProcessAnswer implementations: sets newTrNumber to 0 and passes the result through.
        /// </summary>
        protected TransactionResult Return(TransactionResult result, ref int newTrNumber)
        {
            newTrNumber = 0;
            return result;
        }

    }
}
