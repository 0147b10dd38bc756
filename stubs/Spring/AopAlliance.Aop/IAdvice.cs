// Stand-in for AopAlliance's advice marker (AopAlliance.Aop), which no registry serves.
namespace AopAlliance.Aop
{
    public interface IAdvice
    {
    }
}
