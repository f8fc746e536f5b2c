/*
 * Probes serial links for devices. It reads the address of the single device on a port by
 * broadcast, checks whether a given address answers, tests that a port opens and lists port names.
 * The address probe sends an 11-byte frame through a WriteByteHighPriorityTask and blocks up to
 * five seconds on an event set by the task's callback. It then checks the reply's trailing CRC16
 * and decodes the address from BCD. The obsolete variants repeat this probe with uint.MaxValue as
 * the failure value, and the async methods run the synchronous ones on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager
{
    public static class NetworkUtilities
    {
        /// <summary>
        /// Попытаться считать адрес устройства. Широковещательный запрос 
        /// (испльзуется только, когда к порту подключено одно устройство)
        /// </summary>
        public static bool TryReadDeviceAddress(SlaveDevice slaveDevice, out uint serialNumber)
        {
            // Stays 0 on every false return, including after any exception caught below.
            serialNumber = 0;
            try
            {
                List<byte> wrBuffer = new List<byte>();
                // The frame is the four bytes of this constant in BitConverter (platform) order,
                // then five zero bytes, then the CRC16 of those nine bytes in platform order,
                // giving 11 bytes.
                wrBuffer.AddRange(BitConverter.GetBytes(0xF00F0FF0));
                wrBuffer.AddRange(new byte[5]);
                wrBuffer.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(wrBuffer.ToArray())));

                // Starts as a timeout so that, if the callback does not fire within the wait, the
                // check below fails without any extra flag.
                TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
                ManualResetEventSlim resetEvent = new ManualResetEventSlim();

                var taskRead =
                    new WriteByteHighPriorityTask(slaveDevice, wrBuffer.ToArray())
                    {
                        CallBackReport = (sender, arg) =>
                        {
                            resultStatus = arg.TrResult;
                            resetEvent.Set();
                        }
                    };

                taskRead.Start();
                // The wait's own result is ignored and resultStatus alone decides. That value is
                // written from the callback, which may run on another thread.
                resetEvent.Wait(TimeSpan.FromSeconds(5));

                if (resultStatus != TransactionResult.Done)
                {
                    return false;
                }

                byte[] bufferRc = new byte[taskRead.RecoverByte.Length];
                Buffer.BlockCopy(taskRead.RecoverByte, 0, bufferRc, 0, bufferRc.Length);

                // An empty reply also makes All true, so both all-zero and too-short replies are
                // rejected before the CRC is read from the last two bytes.
                if (bufferRc.All(x => x == 0) || bufferRc.Length <= 2) 
                    return false;

                // The last two bytes are the received CRC16, read in platform order to match how
                // the request's CRC was written.
                ushort crcHash_rd = BitConverter.ToUInt16(bufferRc, bufferRc.Length - 2);

                byte[] buffer = new byte[bufferRc.Length - 2];
                Array.Copy(bufferRc, buffer, buffer.Length);
                ushort crcHash_calc = CRCHash.GetCRC16(buffer);

                if (crcHash_rd != crcHash_calc)
                { 
                    return false;
                }

                // Bytes between the 4-byte header and the 2-byte CRC are reversed, and the first
                // four of that reversal are read as a uint. A 10-byte reply gives bytes 4..7 in
                // reverse order, and a 12-byte one gives bytes 9 down to 6. With fewer than four
                // middle bytes ToUInt32 throws, and the catch returns false.
                uint address = BitConverter.ToUInt32(bufferRc.Skip(4).Take(bufferRc.Length - 6).Reverse().ToArray(), 0);
                // The address is BCD, so 0x12345678 becomes 12345678.
                serialNumber = BCDConverter.UInt32BcdToUInt32(address);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Попытаться считать адрес устройства. Широковещательный запрос 
        /// (испльзуется только, когда к порту подключено одно устройство)
        /// </summary>
        [Obsolete("Используйте: TryReadDeviceAddress")]
        public static uint ReadDeviceAddress(SlaveDevice slaveDevice)
        {
            try
            {
                List<byte> wrBuffer = new List<byte>();
                wrBuffer.AddRange(BitConverter.GetBytes(0xF00F0FF0));
                wrBuffer.AddRange(new byte[5]);
                wrBuffer.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(wrBuffer.ToArray())));

                TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
                ManualResetEventSlim resetEvent = new ManualResetEventSlim();

                var taskRead =
                    new WriteByteHighPriorityTask(slaveDevice, wrBuffer.ToArray())
                    {
                        CallBackReport = (sender, arg) =>
                        {
                            resultStatus = arg.TrResult;
                            resetEvent.Set();
                        }
                    };

                taskRead.Start();
                resetEvent.Wait(TimeSpan.FromSeconds(5));

                if (resultStatus != TransactionResult.Done)
                {
                    return uint.MaxValue;
                }

                byte[] bufferRc = new byte[taskRead.RecoverByte.Length];
                Buffer.BlockCopy(taskRead.RecoverByte, 0, bufferRc, 0, bufferRc.Length);

                if (bufferRc.All(x => x == 0) || bufferRc.Length <= 2) 
                    return uint.MaxValue;

                ushort crcHash_rd = BitConverter.ToUInt16(bufferRc, bufferRc.Length - 2);

                byte[] buffer = new byte[bufferRc.Length - 2];
                Array.Copy(bufferRc, buffer, buffer.Length);
                ushort crcHash_calc = CRCHash.GetCRC16(buffer);

                if (crcHash_rd != crcHash_calc)
                { 
                    return uint.MaxValue;
                }

                uint address = BitConverter.ToUInt32(bufferRc.Skip(4).Take(bufferRc.Length - 6).Reverse().ToArray(), 0);

                return BCDConverter.UInt32BcdToUInt32(address);
            }
            catch
            {
                return uint.MaxValue;
            }
        }

        /// <summary>
        /// Попытаться считать адрес устройства. Широковещательный запрос 
        /// (испльзуется только, когда к порту подключено одно устройство).
        /// </summary>
        [Obsolete("Используйте: TryReadDeviceAddress")]
        public static async Task<uint> ReadDeviceAddressAsync(SlaveDevice slaveDevice)
        {
            // Wraps the synchronous probe in a thread-pool task, which still blocks that pool
            // thread for up to five seconds.
            return await Task.Factory.StartNew(() => ReadDeviceAddress(slaveDevice));
        }

        /// <summary>
        /// Проверяет, отвечает ли устройство на его адресс. 
        /// </summary>
        /// <returns>Указанный аддрес найден</returns>
        public static bool IsConnectionForAddress(uint address, DynamicSlaveDevice device)
        {
            // The address is set, as its decimal string, on the object returned by Clone rather
            // than on the passed device.
            DynamicSlaveDevice slaveDevice = (DynamicSlaveDevice)device.Clone();
            slaveDevice.SerialNumber = address.ToString();
            // Only a Done result from reading R_DateTime counts as a reply; any other status gives
            // false.
            return Variable.GetValue(slaveDevice, slaveDevice.R_DateTime).ResultStatus == TransactionResult.Done;
        }

        /// <summary>
        /// Проверяет, отвечает ли устройство на его адресс. 
        /// </summary>
        /// <returns>Указанный аддрес найден</returns>
        public static async Task<bool> IsConnectionForAddressAsync(uint address, DynamicSlaveDevice device)
        {
            return await Task.Factory.StartNew(() => IsConnectionForAddress(address, device));
        }

        /// <summary>
        /// Проверка доступности COM порта
        /// </summary>
        /// <param name="com">Иденетификатор COM порта</param>
        public static void CheckAvailabilityCOMPort(string com)
        {
            SerialPort port = new SerialPort(com);
            // Nothing is returned: success means Open did not throw, and any exception from it
            // reaches the caller.
            port.Open(); port.Close();
        }

        /// <summary>
        /// Возвращает список COM устрйоств.
        /// </summary>
        public static List<String> GetPortNames()
        {
            // Filtering is case-sensitive and sorting is by string, so COM10 comes before COM2.
            return SerialPort.GetPortNames().Where(r => r.Contains("USB") || r.Contains("COM")).OrderBy(r => r).ToList();
        }
    }
}
