/*
 * Defines the common contract for a communication channel: derived classes open and close the
 * link, send bytes, wait for and receive answers and clear the receive buffer, while the base
 * keeps the connection state and the cancellation token handed in at construction.
 */
using System;
using System.Threading;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.IO.Settings;

namespace UniversalDeviceManager.IO
{
    [Serializable]
    public abstract class IOChannelA
    {
        public ConnectionStateEnum ConnectionState { get; protected set; }
        public readonly LinkChannelSettingsA ChannelSettingsRef;

        public bool IsConnected => ConnectionState == ConnectionStateEnum.Connected;
        protected CancellationToken CanselToken;
        public abstract void Open();
        public abstract void CloseChannelAndDispose();
        public abstract void ClearRxBuffer();
        public abstract int Send(byte[] dataBuf, int offset, int bytesToWrite, int additionalTimeoutMS);
        /// <summary>
        /// Convenience overload that forwards to the abstract Send with an additional timeout of 0
        /// ms.
        /// </summary>
        public int Send(byte[] dataBuf, int offset, int bytesToWrite)
        {
            return Send(dataBuf, offset, bytesToWrite, 0);
        }
        public abstract int WaitAnswer(int waitAnswerTimeoutMS);
        public abstract int Receive(byte[] dataBuf, int offset, int maxWaitAnswerMS);
        /// <summary>
        /// These optional operations default to doing nothing: ReceiveNext reads no bytes,
        /// UpdateSettingsWithoutSwitch reports false and SetTiming ignores the timings.
        /// </summary>
        public virtual int ReceiveNext(byte[] dataBuf, int offset, int bytesToRead)
        {
            return 0;
        }
        public virtual bool UpdateSettingsWithoutSwitch(LinkChannelSettingsA other)
        {
            return false;
        }

        public virtual void SetTiming(SlaveIOTimings timings)
        {
            return;
        }

        protected IOChannelA(CancellationToken canselToken)
        {
            CanselToken = canselToken;
        }
    }
}
