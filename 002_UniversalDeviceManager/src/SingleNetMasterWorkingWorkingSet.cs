/*
 * Defines a queued service command with a tag object, and the per-thread data a channel loop works
 * with: the shared working set, two stopwatches, the IO channel and fixed-size send and receive
 * buffers.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using UniversalDeviceManager.Devices;

namespace UniversalDeviceManager
{
    internal class MasterDeviceCommand
    {
        internal readonly ServiceCommand Command;
        internal readonly object Tag;

        internal MasterDeviceCommand(ServiceCommand command, object tag)
        {
            Command = command;
            Tag = tag;
        }
    }

    internal class ThreadFunDataInfo
    {
        internal SingleNetMasterWorkingSet WorkingParam;

        //Измеритель времени выполнения операций в сотнях наносекунд
        public Stopwatch HpetWatcherGlobal;

        //Измеритель времени выполнения условия иницилизации пакета
        public Stopwatch HpetWatcherPacketToPacket;
        public IO.IOChannelA IOChannel;
        public readonly byte[] SndBuf;
        public readonly byte[] RcvBuf;

        /// <summary>
        /// Both buffers get the same size once. The references are readonly, but their bytes can be
        /// overwritten.
        /// </summary>
        public ThreadFunDataInfo(int bufSize)
        {
            SndBuf = new byte[bufSize];
            RcvBuf = new byte[bufSize];
        }
    }
}
