/*
 * Reports task progress through two events. Inizialization stores the maximum and raises
 * MaxProgressEvent, and each Progress call raises ValueProgressEvent carrying that stored maximum.
 */
using System;

namespace UniversalDeviceManager
{
    public class ProgressBarEvent : EventArgs
    {
        public int ProgressMax;
        public int Progress;

        public ProgressBarEvent(int progressMax, int progress)
        {
            ProgressMax = progressMax;
            Progress = progress;
        }

        /// <summary>
        /// Leaves Progress at 0.
        /// </summary>
        public ProgressBarEvent(int progressMax)
        {
            ProgressMax = progressMax;
        }
    }

    public class TaskProgress
    {
        public event EventHandler<ProgressBarEvent> MaxProgressEvent;
        public event EventHandler<ProgressBarEvent> ValueProgressEvent;
        private int _progressMax;

        internal void Inizialization(int progressMax)
        {
            _progressMax = progressMax;
            ProgressBarEvent eventArgs = new ProgressBarEvent(_progressMax);
            MaxProgressEvent?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Before Inizialization the maximum sent is 0. With no subscribers, nothing happens.
        /// </summary>
        internal void Progress(int value)
        {
            ProgressBarEvent eventArgs = new ProgressBarEvent(_progressMax, value);
            ValueProgressEvent?.Invoke(this, eventArgs);
        }
    }
}
