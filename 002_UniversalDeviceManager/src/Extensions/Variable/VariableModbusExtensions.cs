using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Extensions.Variable
{
    public static class VariableModbusExtensions
    {
        /// <summary>
        /// Rounds up the number of cells. For example, 20 bits in 16-bit cells gives 1 + 1 = 2. A
        /// variable without Modbus options counts in 16-bit registers.
        /// </summary>
        public static uint GetQuantityOfCells(this ASlaveVariable variable)
        {
            uint cellSize = GetSegmentCellSizeBits((variable.InitOptions as ModBusSlaveVariableInitOptions)?.CellStoreType ?? SegmentCellType.Word);

            return variable.QuantityOfBits / cellSize + (uint)(variable.QuantityOfBits % cellSize != 0 ? 1 : 0);
        }

        /// <summary>
        /// The cell width in bits comes from the low byte of the enum value. A zero width would
        /// make the division above throw.
        /// </summary>
        private static byte GetSegmentCellSizeBits(SegmentCellType segType)
        {
            return (byte)(((uint)segType) & 0xFF);
        }
    }
}
