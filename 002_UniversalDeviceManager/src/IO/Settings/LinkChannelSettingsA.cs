/*
 * Serializable base for link settings. Channel type and direction are fixed at construction, and
 * the settings carry echo and retry options. CreateIOChannel acts as a factory that each concrete
 * type implements to build its matching IOChannelA.
 */
using System;
using System.Threading;

namespace UniversalDeviceManager.IO.Settings
{
    [Serializable]
    public abstract class LinkChannelSettingsA : ICloneable
    {
        public readonly bool IsOut;
        /// <summary>
        /// volatile, so a change made on one thread is seen by threads using the channel.
        /// </summary>
        public volatile bool IsEcho = false;
        public int NumbRepeatsNotRespond = 3;

        public IOChannelType ChannelType;

        internal readonly int MinDataTransferDelayMS = 1;

        protected LinkChannelSettingsA(IOChannelType channelType, bool isOut)
        {
            ChannelType = channelType;
            IsOut = isOut;
        }

        public virtual bool IsReconnectChannel(LinkChannelSettingsA other)
        {
            return false;
        }

        public abstract string ShortInfo { get; }

        /// <summary>
        /// Clones the current object.
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            // Shallow copy; reference-type fields are shared with the source.
            return this.MemberwiseClone();
        }

        public abstract IOChannelA CreateIOChannel(CancellationToken cancellation);
    }
}
