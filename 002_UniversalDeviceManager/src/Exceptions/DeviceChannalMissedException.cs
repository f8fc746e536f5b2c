/*
 * Exception for a device that has not been added to a communication channel; the parameterless
 * constructor supplies a fixed Russian default message.
 */
using System;
using System.Runtime.Serialization;

namespace UniversalDeviceManager.Exceptions
{
    [Serializable]
    public class DeviceChannalMissedException : Exception
    {
        public DeviceChannalMissedException() : base(_message) { }
        public DeviceChannalMissedException(string message) : base(message) { }
        protected DeviceChannalMissedException(SerializationInfo info, StreamingContext contex) : base(info, contex) { }

        /// <summary>
        /// Being static, this is initialized before any instance constructor passes it to the base.
        /// </summary>
        private static string _message = "Устройство не добавлено в канал связи!"; 
    }
}
