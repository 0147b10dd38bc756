/*
 * Base for adapters that reach a permission implementation only through reflection. On first use
 * it loads the first candidate assembly that loads successfully, finds the type named by the
 * subclass, and creates one instance of it with the adapter's SPList as the constructor argument.
 * TryInvokeMethod and TryReadProperty then call into that instance. They report false whenever
 * anything they need is missing, leaving the default answer to the subclass.
 */
using System;
using System.Reflection;
using Microsoft.SharePoint;

namespace ElriFen.Integration.Permission
{
    internal abstract class SPBAdapterBase
    {
        /// <summary>
        /// Filled on the first read of AssemblyNames; the candidates are tried in array order.
        /// </summary>
        private string[] assemblyNames;

        private Type implType;
        private Assembly assembly;
        private object cvpInstance;
        /// <summary>
        /// Set after the first Initialize run even if nothing loaded, so this adapter does not
        /// retry a missing assembly.
        /// </summary>
        private bool initialized = false;

        protected SPList list;

        protected abstract string ImplementTypeName
        {
            get;
        }

        protected virtual string[] AssemblyNames
        {
            get
            {
                if (assemblyNames == null)
                {
                    assemblyNames = new string[]{
                        "ElriFen.ColumnViewPermission, Version=1.0.0.0, Culture=neutral, PublicKeyToken=15fd9ef9a2ec3a95",
                        "ElriFen.PermissionBoost, Version=1.0.0.0, Culture=neutral, PublicKeyToken=15fd9ef9a2ec3a95",
                        "ElriFen.PermissionBoost, Version=1.0.0.2, Culture=neutral, PublicKeyToken=15fd9ef9a2ec3a95" };
                }
                return assemblyNames;
            }
        }

        protected bool InstanceAvailable
        {
            get
            {
                this.EnsureInitialization();
                return this.cvpInstance != null;
            }
        }

        internal SPBAdapterBase(SPList list)
        {
            this.list = list;
        }

        protected bool TryInvokeMethod(string methodName, Type[] parameterTypes, object[] parameter, out object result)
        {
            bool bInvoked = false;
            result = null;
            EnsureInitialization();
            if (this.implType != null)
            {
                // GetMethod with a Type array finds only a public method whose parameter types
                // match exactly. Otherwise method is null and false is returned without invoking
                // anything.
                MethodInfo method = implType.GetMethod(methodName, parameterTypes);
                if (method != null && cvpInstance != null)
                {
                    try
                    {
                        result = method.Invoke(cvpInstance, parameter);
                        bInvoked = true;
                    }
                    catch (TargetInvocationException ex)
                    {
                        // Unwraps reflection's wrapper so callers see the implementation's own
                        // exception type.
                        throw ex.InnerException;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            return bInvoked;
        }

        protected bool TryReadProperty(string propertyname, out object result)
        {
            bool bInvoked = false;
            result = null;
            EnsureInitialization();
            if (this.implType != null)
            {
                PropertyInfo property = implType.GetProperty(propertyname);
                if (property != null && cvpInstance != null)
                {
                    try
                    {
                        result = property.GetValue(cvpInstance, null);
                        bInvoked = true;
                    }
                    catch (TargetInvocationException ex)
                    {
                        throw ex.InnerException;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            return bInvoked;
        }

        protected void EnsureInitialization()
        {
            if (!initialized)
            {
                // Try load CVP assemblies.
                this.Initialize();
            }
        }

        private void Initialize()
        {
            int index = 0;
            while ((this.assembly == null) && (index < this.AssemblyNames.Length))
            {
                try
                {
                    this.implType = null;
                    this.cvpInstance = null;

                    string assemblyName = this.AssemblyNames[index];
                    // A failed load throws, the empty catch swallows it, and the next candidate is
                    // tried.
                    this.assembly = Assembly.Load(assemblyName);

                    // The continue still runs the finally block, so index advances. The while
                    // condition then stops the loop because an assembly is loaded.
                    continue;
                }
                catch
                {
                }
                finally
                {
                    index++;
                }
            }
            if (this.assembly != null)
            {
                if (this.implType == null)
                {
                    this.implType = this.assembly.GetType(this.ImplementTypeName);
                }

                if (this.implType != null)
                {
                    // If the constructor throws, the exception escapes and initialized stays
                    // false. The next call then skips loading and retries only this creation.
                    this.cvpInstance = Activator.CreateInstance(this.implType, new object[] { list });
                }
            }
            this.initialized = true;
        }
    }
}
