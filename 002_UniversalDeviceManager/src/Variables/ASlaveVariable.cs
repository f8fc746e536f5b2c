/*
 * Base for device variables whose raw bytes are held in a Convert8BytesBlock. Subclasses parse
 * incoming buffers in LoadDataFromBuffer or LoadBytesFromBuffer, set IsLoaded, and may raise
 * VariableChangedEvent through ValueChangedEventOn. GetDataBuffer returns the bytes outward, sized
 * by DataSize, which rounds QuantityOfBits up to whole bytes. Read and write function codes set
 * CanRead and CanWrite, as in AGroupAccess. Reset clears the loaded flag and stored bytes, then
 * the base transaction result.
 */
using System;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Variables
{
    public abstract class ASlaveVariable : AVariable, INotifyVariableChanged
    {
        public Convert8BytesBlock VariableValue;
        public VariableInitOptions InitOptions;

        public bool AutoUpdateEnabled;

        // mathamatical operations
        public double MathСoefficient;
        /// <summary>
        /// SlaveVarArray checks this for null to choose between GetMathValueToString and
        /// GetValueToString for each child.
        /// </summary>
        public Func<object, double, object> MathActionWithVariable;

        // unit types
        public string MeasUnitStr;

        private uint _functionCodeRead;
        private uint _functionCodeWrite;

        public abstract string GetValueToString();

        public abstract bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize);

        public abstract bool LoadBytesFromBuffer(byte[] buff);

        public ASlaveVariable(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
        {
            InitOptions = initOptions;
            Mask = mask;
            Name = name;
            MeasUnitStr = measUnitStr;
            // This constructor fixes the width at 8 bits, one byte, unless a subclass overrides
            // QuantityOfBits.
            QuantityOfBits = 8;
        }

        /// <summary>
        /// capcity is the width in bits, 8 by default.
        /// </summary>
        public ASlaveVariable(VariableInitOptions initOptions = null, uint capcity = 8, uint mask = 0, string name = null, string measUnitStr = null)
        {
            InitOptions = initOptions;
            Mask = mask;
            Name = name;
            MeasUnitStr = measUnitStr;
            QuantityOfBits = capcity;
        }
        
        public string VariableKey { get; set; }

        public virtual uint QuantityOfBits { get; protected set; }

        public VariableName NameKey { get; set; }

        public VariableUnit UnitKey { get; set; }

        /// <summary>
        /// Bits rounded up to bytes: 12 bits gives 1 + 1 = 2, 16 gives 2, and 0 gives 0.
        /// </summary>
        public virtual ushort DataSize => (ushort)(QuantityOfBits / 8 + ((QuantityOfBits % 8 != 0) ? (1) : (0)));

        public bool CanInit { get; set; }

        public bool CanRead { get; set; }

        public bool CanWrite { get; set; }

        public uint FunctionCodeRead
        {
            get => _functionCodeRead;
            set
            {
                _functionCodeRead = value;
                CanRead = _functionCodeRead != 0;
            }
        }

        public uint FunctionCodeWrite
        {
            get => _functionCodeWrite;
            set
            {
                _functionCodeWrite = value;
                CanWrite = _functionCodeWrite != 0;
            }
        }

        public virtual string GetMathValueToString()
        {
            return GetValueToString();
        }

        /// <summary>
        /// An unloaded variable yields DataSize zero bytes.
        /// </summary>
        public virtual byte[] GetDataBuffer()
        {
            if (IsLoaded)
            {
                return VariableValue.ToArray(DataSize);
            }
            return new byte[DataSize];
        }

        public override void Reset()
        {
            IsLoaded = false;
            VariableValue.Clear();
            base.Reset();
        }

        /// <summary>
        /// Lets subclass getters return a fallback until a load has succeeded.
        /// </summary>
        protected T GetValueOrDefault<T>(T value, T def = default(T))
        {
            if (IsLoaded == false)
                return def;
            return value;
        }

        public override string ToString()
        {
            return GetValueToString();
        }


        #region INotifyVariableChanged

        public event EventHandler VariableChangedEvent;

        protected void ValueChangedEventOn()
        {
            VariableChangedEvent?.Invoke(this, EventArgs.Empty);
        }
        
        #endregion
    }
}
