/*
 * Holds one shared Spring.NET application context built from XML configuration files, which
 * factories use to look up providers by name.
 */
using System;
using Spring.Context;
using Spring.Context.Support;

namespace GarriRex.ColumnViewPermission.API.CoreModule
{
    public class Ioc
    {
        private static Ioc Container { get; set; }

        public IApplicationContext ApplicationContext { get; private set; }

        private static readonly object LockObject = new object();

        private Ioc(params string[] configFiles)
        {
            ApplicationContext = new XmlApplicationContext(configFiles);
        }

        /// <summary>
        /// Creates the container on the first call while holding the lock; later calls return that
        /// same instance and ignore their configFiles argument.
        /// </summary>
        public static Ioc GetContainer(params string[] configFiles)
        {
            lock (LockObject)
            {
                if (Container == null)
                {
                    lock (LockObject)
                    {
                        Container = new Ioc(configFiles);
                    }
                }
                return Container;
            }
        }

        public void Close()
        {
            ((IDisposable)ApplicationContext).Dispose();
        }
    }
}
