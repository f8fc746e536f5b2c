/*
 * A composite variable whose value is its children's bytes joined in list order. Bit width and
 * DataSize are sums over the children. Loading cuts a buffer into consecutive child-sized slices
 * and passes each to its child, and GetDataBuffer rebuilds the same layout from each child's
 * bytes. The text forms put one child per line. The array counts as loaded only when every child
 * loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Variables
{
    public class SlaveVarArray : ASlaveVariable, IReadOnlyList<ASlaveVariable>
    {
        public override uint QuantityOfBits
        {
            // Sum of the children's widths; the 8 bits set by the base constructor are not read
            // here.
            get { return (uint)_slaveVariables.Sum(r => r.QuantityOfBits); }
        }

        private readonly List<ASlaveVariable> _slaveVariables;

        public SlaveVarArray(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null, params ASlaveVariable[] variable)
            : base(mask, initOptions, name, measUnitStr)
        {
            // Copies the params array into a list, so Add does not touch the caller's array. An
            // explicit null array makes ToList throw.
            _slaveVariables = variable.ToList();
        }

        public SlaveVarArray(uint mask, string name = null, string measUnitStr = null, params ASlaveVariable[] variable)
            : base(mask, null, name, measUnitStr)
        {
            _slaveVariables = variable.ToList();
        }

        public SlaveVarArray(string name = null, string measUnitStr = null, params ASlaveVariable[] variable)
            : base(0, null, name, measUnitStr)
        {
            _slaveVariables = variable.ToList();
        }
         
        public ASlaveVariable this[int index] => _slaveVariables[index];

        public int Count => _slaveVariables.Count;

        public IEnumerator<ASlaveVariable> GetEnumerator()
        {
            return _slaveVariables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override ushort DataSize
        {
            get
            {
                // Sum of each child's own rounded size, which can exceed the rounded total of
                // bits. For example, two 4-bit children give 1 + 1 = 2 bytes here, against 1 byte
                // for 8 bits.
                return (ushort)_slaveVariables.Sum(r => r.DataSize);
            }
        }

        public void Add(ASlaveVariable slaveVariable)
        {
            _slaveVariables.Add(slaveVariable);
        }

        public override bool LoadDataFromBuffer(byte[] body, int dataOffset, int dataBlockSize)
        {
            IsLoaded = false;
            // A block running past body leaves the array unloaded and returns false without
            // touching the children. A block shorter than DataSize makes a BlockCopy below throw.
            if ((dataOffset + dataBlockSize) <= body.Length)
            {
                byte[] buffer = new byte[dataBlockSize];
                System.Buffer.BlockCopy(body, dataOffset, buffer, 0, buffer.Length);
                // Every child is marked unloaded before parsing starts.
                _slaveVariables.ForEach(elm => { elm.IsLoaded = false; });
                int position = 0;
                for (int i = 0; i < _slaveVariables.Count; i++)
                {
                    int currDataSize = _slaveVariables[i].DataSize;

                    byte[] localBytes = new byte[currDataSize];
                    // Copies only this child's slice. For example, children of 2, 4 and 1 bytes
                    // read from offsets 0, 2 and 6.
                    System.Buffer.BlockCopy(buffer, position, localBytes, 0, localBytes.Length);
                    if (!_slaveVariables[i].LoadDataFromBuffer(localBytes, 0, localBytes.Length))
                    {
                        for (int j = 0; j < (_slaveVariables.Count - i); j++)
                        {
                            _slaveVariables[j].IsLoaded = false;
                        }
                        return false;
                    }
                    position += currDataSize;
                }
                IsLoaded = true;
            }
            return IsLoaded;
        }

        public override string GetValueToString()
        {
            // One line per child, each ending in NewLine, so the text ends with a line break; an
            // empty array gives an empty string.
            StringBuilder stringBuilder = new StringBuilder();
            if (_slaveVariables.Any())
            {
                foreach (ASlaveVariable slaveVariable in _slaveVariables)
                {
                    stringBuilder.Append(slaveVariable.GetValueToString() + System.Environment.NewLine);
                }
            }
            return stringBuilder.ToString();
        }

        public override string GetMathValueToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (_slaveVariables.Any())
            {
                foreach (ASlaveVariable slaveVariable in _slaveVariables)
                {
                    // Children with a math action contribute converted text, the rest raw text.
                    if (slaveVariable.MathActionWithVariable != null)
                    {
                        stringBuilder.Append(slaveVariable.GetMathValueToString() + System.Environment.NewLine);
                    }
                    else
                    {
                        stringBuilder.Append(slaveVariable.GetValueToString() + System.Environment.NewLine);
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Uses the same slicing as LoadDataFromBuffer, but with no bounds check and no change to
        /// this array's IsLoaded. A short buf makes BlockCopy throw, and a failing child stops the
        /// loop with earlier children already loaded.
        /// </summary>
        public override bool LoadBytesFromBuffer(byte[] buf)
        {
            int posn = 0;

            foreach (var v in this)
            {
                byte[] b = new byte[v.DataSize];
                System.Buffer.BlockCopy(buf, posn, b, 0, b.Length);
                if (!v.LoadBytesFromBuffer(b))
                {
                    return false;
                }

                posn += v.DataSize;
            }

            return true;
        }

        public override byte[] GetDataBuffer()
        {
            // The buffer starts zero-filled, and each child's bytes are copied in at the running
            // offset.
            byte[] buffer = new byte[DataSize];
            int position = 0;
            foreach (ASlaveVariable slaveVariable in this)
            {
                byte[] tempBuffer = slaveVariable.GetDataBuffer();
                System.Buffer.BlockCopy(tempBuffer, 0, buffer, position, tempBuffer.Length);
                position += slaveVariable.DataSize;
            }
            return buffer;
        }
    }
}
