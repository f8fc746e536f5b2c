/*
 * Contract for objects that hand out their VariableAccompaniment on request.
 */
namespace UniversalDeviceManager.Variables
{
    public interface IVariableAccompaniment
    {
        VariableAccompaniment GetAccompaniment();
    }
}
