/*
 * Base for variable groups that stores the read and write function codes. Setting either code also
 * sets the matching CanRead or CanWrite flag, which is true only when the code is nonzero.
 */
namespace UniversalDeviceManager.Groups
{
    public abstract class AGroupAccess
    {
        private uint _functionCodeRead;

        private uint _functionCodeWrite;

        /// <summary>
        /// These are public fields, so they can be set directly. Each function-code setter
        /// overwrites its flag.
        /// </summary>
        public bool CanRead;

        public bool CanWrite;

        protected AGroupAccess()
        {
        }

        public uint FunctionCodeRead
        {
            get => this._functionCodeRead;
            set
            {
                this._functionCodeRead = value;
                this.CanRead = this._functionCodeRead != 0;
            }
        }

        public uint FunctionCodeWrite
        {
            get => this._functionCodeWrite;
            set
            {
                this._functionCodeWrite = value;
                this.CanWrite = this._functionCodeWrite != 0;
            }
        }
    }
}
