/*
 * Protocol class whose read-packet building and answer parsing both pass straight through to the
 * AProtocol base implementation, so it behaves just as the base protocol does.
 */
using System;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol.DLMS
{
    [Serializable]
    public class DLMSRussiaProtocol : AProtocol
    {
        /// <summary>
        /// Unlike KM5Protocol, the constructor leaves IsProtocolMultiReadVariable as the base sets
        /// it.
        /// </summary>
        public DLMSRussiaProtocol()
        {
        }

        public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            return base.MakePacketRead(in arg, sndBuf);
        }


        public override TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            return base.ParsePacket(variable, ref trNumber, sndBuf, sendedBytes, locRcvBuf, readedBytes);
        }
    }
}
