// Stand-in for Microsoft.SharePoint: creates feature receivers, event receivers and timer jobs from the assembly
// and class names they are registered with.
using System;
using System.Linq;
using System.Reflection;

namespace Microsoft.SharePoint
{
    internal static class SPTypeLoader
    {
        /// <summary>
        /// The class of that name from the named assembly; when the assembly does not bind as named (another version or
        /// key), the class of that full name among the loaded assemblies of the same simple name, then among all.
        /// </summary>
        public static Type Find(string assemblyName, string className)
        {
            if (string.IsNullOrEmpty(className)) return null;
            Type type = null;
            if (!string.IsNullOrEmpty(assemblyName))
            {
                type = Type.GetType(className + ", " + assemblyName, false);
                if (type == null)
                {
                    string simple = new AssemblyName(assemblyName).Name;
                    Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == simple);
                    if (assembly == null)
                    {
                        try { assembly = Assembly.Load(simple); } catch (Exception) { }
                    }
                    if (assembly != null) type = assembly.GetType(className, false);
                }
            }
            if (type == null) type = Type.GetType(className, false);
            if (type == null)
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(className, false))
                    .FirstOrDefault(t => t != null);
            }
            return type;
        }

        /// <summary>An instance of the class made with its parameterless constructor; an SPException when it cannot be made.</summary>
        public static object Create(string assemblyName, string className)
        {
            Type type = Find(assemblyName, className);
            if (type == null) throw new SPException(string.Format("Could not load type '{0}' from assembly '{1}'.", className, assemblyName));
            return Activator.CreateInstance(type, true);
        }
    }
}
