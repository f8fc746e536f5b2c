using System;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
#if SERVER
    using Server.Core.DataBase;
#endif
    [Serializable]
    public class MercuryThreePhaseProtocol : AProtocol
    {

        #region Работа со считываением по маске
        public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
        {
            byte devAdd = ProtocolMercuryThreePhaseUtilits.GetDeviceAddres(arg.Device);
            if (arg.Variable.Mask == null)
            {
                return 0;
            }
            List<byte> build = new List<byte>();
            build.Add(devAdd);
            build.Add((byte)arg.Variable.FunctionCodeRead);
            build.AddRange(ProtocolMercuryThreePhaseUtilits.GetMask(BitConverter.GetBytes(arg.Variable.Mask.Value)));
            if (arg.Param != null)
            {
                build.AddRange(arg.Param);
            }
            build.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(build.ToArray())));
            Buffer.BlockCopy(build.ToArray(), 0, sndBuf, 0, build.Count);
            return build.Count;
        }

        #endregion

        #region Работа с записью

        public override int MakePacketCommand(SlaveDevice device, ASlaveCommand variable, byte[] param, byte[] sndBuf)
        {
            byte devAdd = ProtocolMercuryThreePhaseUtilits.GetDeviceAddres(device);
            List<byte> build = new List<byte>();
            build.Add(devAdd);
            build.Add((byte)variable.FunctionCodeCommand);
            if (variable.Mask != null)
            {
                build.AddRange(ProtocolMercuryThreePhaseUtilits.GetMask(BitConverter.GetBytes(variable.Mask.Value)));
            }
            if (param != null)
            {
                build.AddRange(param);
            }
            build.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(build.ToArray())));
            Buffer.BlockCopy(build.ToArray(), 0, sndBuf, 0, build.Count);
            return build.Count;
        }

        public override TransactionResult ParsePacketCommand(ASlaveCommand variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            if (readedBytes == 0)
            {
                return TransactionResult.NoAnswer;
            }
            byte[] curAnswer = new byte[readedBytes];
            Buffer.BlockCopy(locRcvBuf, 0, curAnswer, 0, curAnswer.Length);
            if (curAnswer.Length < 2)
            {
                return TransactionResult.ProtocolError;
            }
            if (!CRCHash.CheckCrc16Package(curAnswer))
            {
                return TransactionResult.DataError;
            }
            if (sndBuf[1] == 0x03 || sndBuf[1] == 0x07)
            {
                TransactionResult result = ProtocolMercuryThreePhaseUtilits.GetErrorCode(curAnswer[1]);
                if (result != TransactionResult.Done)
                {
                    return result;
                }
            }
            else if (sndBuf[1] == 0x04 && readedBytes == 4)
            {
                return TransactionResult.WrProtectedError;
            }
            return TransactionResult.Done;
        }
        #endregion
        #region Работа со считыванием

        public override TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
        {
            if (readedBytes == 0)
            {
                return TransactionResult.NoAnswer;
            }
            byte[] curAnswer = new byte[readedBytes];
            Buffer.BlockCopy(locRcvBuf, 0, curAnswer, 0, curAnswer.Length);
            if (curAnswer.Length < 2)
            {
                return TransactionResult.ProtocolError;
            }
            if (!CRCHash.CheckCrc16Package(curAnswer))
            {
                return TransactionResult.DataError;
            }
            if (sndBuf[1] == 0x03 || sndBuf[1] == 0x07)
            {
                return ProtocolMercuryThreePhaseUtilits.GetErrorCode(curAnswer[1]);
            }
            if (variable is SlaveVarDateTime)
            {
                byte[] dateTime = ProtocolMercuryThreePhaseUtilits.ConvertDateTime(curAnswer);
                if (dateTime == null)
                {
                    return ProtocolMercuryThreePhaseUtilits.GetErrorCode(curAnswer[1]);
                }
                else
                {
                    if (!variable.LoadDataFromBuffer(dateTime, 0, dateTime.Length))
                    {
                        return TransactionResult.ProtocolError;
                    }
                }
                return TransactionResult.Done;
            }
            byte[] body = ProtocolMercuryThreePhaseUtilits.GetBody(curAnswer, variable.DataSize);
            if (body == null)
            {
                return ProtocolMercuryThreePhaseUtilits.GetErrorCode(curAnswer[1]);
            }
            if (!variable.LoadDataFromBuffer(body, 0, body.Length))
            {
                return TransactionResult.ProtocolError;
            }
            return TransactionResult.Done;
        }

        #endregion
    }
}
