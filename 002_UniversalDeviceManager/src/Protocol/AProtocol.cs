using System;
using System.Collections.Generic;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
    /// <summary>
    /// Base for device protocols; packet builders throw unless a derived protocol overrides them.
    /// </summary>
    [Serializable]
    public abstract class AProtocol
    {
        protected AProtocol()
        {
        }

        /// <summary>
        /// These flags choose between one packet for a whole group and one transaction per variable
        /// in the list tasks.
        /// </summary>
        public bool IsProtocolMultiReadVariable = false;
        public bool IsProtocolMultiWriteVariable = false;

        /// <summary>
        /// Each Make method fills sndBuf and returns the number of bytes to send.
        /// </summary>
        public virtual int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            throw new NotImplementedException();
        }

        /// <summary>Создать пакет для записи</summary>
        public virtual int MakePacketWrite(SlaveDevice device, ASlaveVariable variable, byte[] sndBuf, byte[] writeBuff)
        {
            throw new NotImplementedException();
        }

        /// <summary>Создать пакет для множественной записи</summary>
        public virtual int MakePacetMultiWrite(SlaveDevice device, GroupOfVariables group, byte[] sndBuf)
        {
            throw new NotImplementedException();
        }

        /// <summary>Создать пакет команды для записи</summary>
        public virtual int MakePacketCommand(SlaveDevice device, ASlaveCommand variable, byte[] param, byte[] sndBuf)
        {
            throw new NotImplementedException();
        }

        /// <summary>Создать пакет для множественного чтения</summary>
        public virtual int MakePacketMultiRead(SlaveDevice device, GroupOfVariables group, byte[] sndBuf)
        {
            throw new NotImplementedException();
        }

        /// <summary>Части группы, каждая из которых читается одним пакетом MakePacketMultiRead; по умолчанию вся группа</summary>
        public virtual IList<GroupOfVariables> GetReadParts(GroupOfVariables group)
        {
            return new[] { group };
        }

        /// <summary>
        /// Parse methods may change trNumber to tell the task which step comes next.
        /// </summary>
        public virtual TransactionResult ParsePacketCommand(ASlaveCommand variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            throw new NotImplementedException();
        }

        /// <summary> Разбор ответного пакета одиночной переменной </summary>
        public virtual TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            throw new NotImplementedException();
        }

        public virtual TransactionResult ParsePacketMulti(GroupOfVariables group, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Прочитаны только первые 13 байт, длину данных чтения мы узнаем в них. Возможно требуют дочитать вторую часть кадра
        /// </summary>
        /// <param name="sndbuf">Буфер передачи</param>
        /// <param name="rcvbuf">Буфер приема, содержим первые N байт опроса</param>
        /// <param name="firstReadedDataSize">Байт прочтено</param>
        public virtual int GetLastDataBlockSize(byte[] sndbuf, byte[] rcvbuf, int firstReadedDataSize)
        {
            // Zero means no second part of the frame is expected after the first block.
            return 0;
        }

        /// <summary>Сгененрировать специальную команду</summary>
        public virtual byte[] GetUsefulDataForSend(DateTime dateTime)
        {
            throw new NotImplementedException();
        }

        /// <summary> Размер данных до полезной части пакета для ожидаемого ответа </summary>
        public virtual int GetPositionPackageSize()
        {
            // Zero by default, which is used as the size of the first answer block.
            return 0;
        }

        /// <summary>
        /// A hook called with the final status; it does nothing by default.
        /// </summary>
        public virtual void Completed(TransactionResult status)
        {
        }

    }
}
