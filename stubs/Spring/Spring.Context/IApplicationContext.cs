// Stand-in for Spring.NET's application context (Spring.Context), which no registry serves.
using Spring.Objects.Factory;

namespace Spring.Context
{
    public interface IApplicationContext : IObjectFactory
    {
    }
}
