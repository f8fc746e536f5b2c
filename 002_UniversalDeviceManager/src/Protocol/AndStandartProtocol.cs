/*
 * Builds ASCII request packets and reads replies for a scale protocol in which each request is
 * just a function code followed by CR LF, leaving the byte work to AndStandartUtility. For the Q
 * read, a reply is accepted only when it carries the stable-value prefix. Its number is then
 * stored either as read or converted to the variable's unit. Other read codes return Done without
 * loading anything.
 */
using System;
using System.Text;
using UniversalDeviceManager;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
	[Serializable]
	public class AndStandartProtocol : AProtocol
	{
		public override int MakePacketRead(in MakeCmdReadArg arg, byte[] sndBuf)
		{
			return AndStandartUtility.MakePacet(arg.Variable.FunctionCodeRead, sndBuf);
		}

		public override TransactionResult ParsePacket(ASlaveVariable variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
		{
			// An empty read is reported as NoAnswer before any copying, so the helpers below get
			// at least one byte.
			if ((readedBytes == 0))
				return TransactionResult.NoAnswer;

			var localBuffer = new byte[readedBytes];
			System.Buffer.BlockCopy(locRcvBuf, 0, localBuffer, 0, localBuffer.Length);


			if (variable.FunctionCodeRead == (uint)FunctionCodeAndGP.Q) {

				var checkStab = AndStandartUtility.IsValueStability(localBuffer);

				if (checkStab != TransactionResult.Done)
					return checkStab;

				// With the MASSA unit the number is stored with no unit check. Any other unit
				// parses the reply's unit field and converts, and GetConvertValue throws for pairs
				// other than grams and kilograms.
				if (variable.UnitKey == VariableIdentification.VariableUnit.MASSA) {
					var MyfloatVar = AndStandartUtility.GetValueMass(localBuffer);

					if (!variable.LoadBytesFromBuffer(BitConverter.GetBytes(MyfloatVar)))
						return TransactionResult.BadAnswer;
				} else {

					var measure = AndStandartUtility.GetUnitOfMeasure(localBuffer);

					var Mass = AndStandartUtility.GetValueMass(localBuffer);

					var Value = AndStandartUtility.GetConvertValue(Mass, variable.UnitKey, measure);

					if (!variable.LoadBytesFromBuffer(BitConverter.GetBytes(Value)))
						return TransactionResult.BadAnswer;
				}
			}

			return TransactionResult.Done;
		}

		public override int MakePacketCommand(SlaveDevice device, ASlaveCommand variable, byte[] param, byte[] sndBuf)
		{
			return AndStandartUtility.MakePacet(variable.FunctionCodeCommand, sndBuf);
		}

		public override TransactionResult ParsePacketCommand(ASlaveCommand variable, ref int trNumber, byte[] sndBuf, int sendedBytes, byte[] locRcvBuf, int readedBytes)
		{
			// U, CAL and Z count as done without looking at the reply; any other command code
			// throws NotImplementedException.
			if(
				variable.FunctionCodeCommand == (uint)FunctionCodeAndGP.U
				|| variable.FunctionCodeCommand == (uint)FunctionCodeAndGP.CAL
				|| variable.FunctionCodeCommand == (uint)FunctionCodeAndGP.Z
				) {
				return TransactionResult.Done;
			}

			throw new NotImplementedException();
		}
	}
}
