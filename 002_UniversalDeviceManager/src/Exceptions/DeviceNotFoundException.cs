/*
 * Exception signalling that a device could not be found; it accepts an optional custom message and
 * supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace UniversalDeviceManager.Exceptions
{
    [Serializable]
    public class DeviceNotFoundException: Exception
    { 
        /// <summary>
        /// Nothing is passed to the base, so Exception's built-in default message applies.
        /// </summary>
        public DeviceNotFoundException() { }
        public DeviceNotFoundException(string message) : base(message) { }
        protected DeviceNotFoundException(SerializationInfo info, StreamingContext contex) : base(info, contex) { }
    }
}
