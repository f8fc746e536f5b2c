/*
 * A named, masked variable that also holds a command function code.
 */
namespace UniversalDeviceManager.Variables
{
    public abstract class ASlaveCommand : AVariable
    {
        public uint FunctionCodeCommand;

        public ASlaveCommand(uint mask, string name = null)
        {
            Mask = mask;
            Name = name;
        }
    }
}
