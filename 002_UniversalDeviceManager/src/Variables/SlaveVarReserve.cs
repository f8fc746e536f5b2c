/*
 * Placeholder variable that takes up a fixed number of bytes in a device data layout without
 * decoding them. Both load methods report success, its text is empty, and its outgoing buffer is
 * zero-filled.
 */
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public class SlaveVarReserve : ASlaveVariable
    {
        public SlaveVarReserve(uint numberReserved, string name = "") : base(0, null, name, string.Empty)
        {
            // The size is given in bytes and stored in bits. For example, 3 reserved bytes give 24
            // bits, and GetDataBuffer then returns 3 zero bytes.
            QuantityOfBits = numberReserved * 8;
            IsLoaded = true;//не нужен ответ устройства, этот тип переменных не учитывается при проверке ответа устройства
        }

        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            return IsLoaded = true;
        }

        public override string GetValueToString()
        {
            return string.Empty;
        }

        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            return IsLoaded = true;
        }

        public override byte[] GetDataBuffer()
        {
            return new byte[QuantityOfBits / 8];
        }
    }
}
