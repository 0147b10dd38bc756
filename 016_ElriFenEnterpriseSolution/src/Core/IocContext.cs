/*
 * Holds one process-wide Spring application context, built from the XML file named by
 * IocParams.ConfigurationFilePath, from which pages fetch services by key.
 */
using System;
using System.Web;
using Spring.Context;
using Spring.Context.Support;


namespace ElriFen.EnterpriseSolution.Core
{
    public class IocContext : IDisposable
    {
        private static readonly object LockObject = new object();

        private static IocContext iocContext;

        private readonly IApplicationContext applicationContext;
        public IApplicationContext ApplicationContext
        {
            get
            {
                return this.applicationContext;
            }
        }
        private IocContext(HttpServerUtility httpServerUtility)
        {
            string absoluteFile;
            if (httpServerUtility == null)
            {
                absoluteFile = IocParams.ConfigurationFilePath;
            }
            else
            {
                // With a server, the path is mapped from the site root; without one, it is used as
                // given. Only the first caller's argument matters, because later calls reuse the
                // instance.
                absoluteFile = httpServerUtility.MapPath(string.Format("/{0}", IocParams.ConfigurationFilePath));
            }
            applicationContext = new XmlApplicationContext(new string[] { absoluteFile });
        }

        /// <summary>
        /// Returns the instance of IocContext
        /// </summary>
        public static IocContext GetInstance(HttpServerUtility httpServerUtility)
        {
            lock(LockObject)
            {
                if (iocContext == null)
                {
                    lock (LockObject)
                    {
                        // If the Spring context constructor throws, the field stays null and the
                        // next call tries again.
                        iocContext = new IocContext(httpServerUtility);
                    }
                }
            }
            return iocContext;
        }

        public void Dispose()
        {
            this.ApplicationContext.Dispose();
        }
    }
}
