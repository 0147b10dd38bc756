// Stand-in for Spring.NET's object factory (Spring.Objects.Factory), which no registry serves.
using System;

namespace Spring.Objects.Factory
{
    public interface IObjectFactory : IDisposable
    {
        object this[string name] { get; }

        object GetObject(string name);

        /// <summary>Creates the named object with these constructor arguments in place of the configured ones.</summary>
        object GetObject(string name, object[] arguments);

        bool ContainsObject(string name);
    }
}
