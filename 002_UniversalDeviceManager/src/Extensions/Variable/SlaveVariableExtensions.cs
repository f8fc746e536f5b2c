/*
 * Loads raw bytes into a SlaveVarArray, or fills each element from its own Mask.
 */
using System;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Extensions.Variable
{
    public static class SlaveVariableExtensions
    {
        public static bool SetBytes(this SlaveVarArray variable, byte[] buff)
        {
            return variable.LoadBytesFromBuffer(buff);
        }

        /// <summary>
        /// Stops at the first element that lacks a Mask or fails to load and returns false.
        /// Elements before it keep their new values.
        /// </summary>
        public static bool SetMaskToValue(this SlaveVarArray variable)
        {
            foreach (ASlaveVariable itr in variable)
            {
                if (itr.Mask == null)
                {
                    return false;
                }

                byte[] bytes = new byte[itr.DataSize];
                // Takes the first DataSize bytes of the mask in machine byte order. BlockCopy
                // throws if DataSize exceeds that byte count.
                Buffer.BlockCopy(BitConverter.GetBytes(itr.Mask.Value), 0, bytes, 0, bytes.Length);

                if (!itr.LoadBytesFromBuffer(bytes))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
