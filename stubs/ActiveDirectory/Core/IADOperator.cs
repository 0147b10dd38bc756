// Stand-in for GarriRex.ActiveDirectory.Core.IADOperator: who queries the directory (implemented by the product).
namespace GarriRex.ActiveDirectory.Core
{
    public interface IADOperator
    {
        ADOperatorInfo GetOperatorInfo();
    }
}
