/*
 * Pairs a slave command with its argument encoded as a byte array. Numeric arguments go through
 * BitConverter and so follow the host's byte order, while strings are encoded as ASCII, one byte
 * per character.
 */
using System;
using System.Text;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager
{
    public class VariableCommandParam
    {
        public readonly ASlaveCommand VariableCommand;
        /// <summary>
        /// Null when built from the command alone; the byte[] constructor keeps the caller's array
        /// itself, so later changes to that array show here.
        /// </summary>
        public readonly byte[] Param;

        public VariableCommandParam(ASlaveCommand cmd)
        {
            VariableCommand = cmd;
        }

        public VariableCommandParam(ASlaveCommand cmd, byte param)
        {
            VariableCommand = cmd;
            Param = new[] { param };
        }

        public VariableCommandParam(ASlaveCommand cmd, byte[] param)
        {
            VariableCommand = cmd;
            Param = param; 
        }

        public VariableCommandParam(ASlaveCommand cmd, ushort param)
        {
            VariableCommand = cmd;
            // 258 gives {0x02, 0x01} on a little-endian host and {0x01, 0x02} on a big-endian one.
            Param = BitConverter.GetBytes(param);
        }

        public VariableCommandParam(ASlaveCommand cmd, uint param)
        {
            VariableCommand = cmd;
            Param = BitConverter.GetBytes(param);
        }

        public VariableCommandParam(ASlaveCommand cmd, ulong param)
        {
            VariableCommand = cmd;
            Param = BitConverter.GetBytes(param);
        }

        public VariableCommandParam(ASlaveCommand cmd, short param)
        {
            VariableCommand = cmd;
            Param = BitConverter.GetBytes(param);
        }

        public VariableCommandParam(ASlaveCommand cmd, int param)
        {
            VariableCommand = cmd;
            Param = BitConverter.GetBytes(param);
        }

        public VariableCommandParam(ASlaveCommand cmd, long param)
        {
            VariableCommand = cmd;
            Param = BitConverter.GetBytes(param);
        }

        public VariableCommandParam(ASlaveCommand cmd, float param)
        {
            VariableCommand = cmd;
            // Holds the 4-byte IEEE 754 single form; 1.0f gives {0x00, 0x00, 0x80, 0x3F} on a
            // little-endian host.
            Param = BitConverter.GetBytes(param);
        }

        public VariableCommandParam(ASlaveCommand cmd, double param)
        {
            VariableCommand = cmd;
            Param = BitConverter.GetBytes(param);
        }

        public VariableCommandParam(ASlaveCommand cmd, string param)
        {
            VariableCommand = cmd;
            // Characters outside ASCII become '?', and a null string throws ArgumentNullException.
            Param = Encoding.ASCII.GetBytes(param);
        }
    }
}
