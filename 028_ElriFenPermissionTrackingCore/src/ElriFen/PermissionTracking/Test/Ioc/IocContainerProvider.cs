/*
 * Wraps a Spring.NET XML application context built from a configuration file path, exposes it, and
 * disposes the context along with the wrapper.
 */
using System;
using Spring.Context;
using Spring.Context.Support;

namespace ElriFen.PermissionTracking.Test.Ioc
{
  public class IocContainerProvider : IDisposable
  {
    private static object lockOjbect = new object();

    private static IocContainerProvider applicationContextSingleton;

    private readonly IApplicationContext applicationContext;

    public IApplicationContext ApplicationContext
    {
      get
      {
        return this.applicationContext;
      }
    }

    private IocContainerProvider(string configurationFilePath)
    {
      this.applicationContext = new XmlApplicationContext(configurationFilePath);
    }

    /// <summary>
    /// Each call builds a new container from the given path, without locking, and replaces the
    /// stored instance; any earlier instance is left as it was.
    /// </summary>
    public static IocContainerProvider GetInstance(string configurationFilePaht)
    {
      //不能这样加锁，将中断sharepoint管理中心的的运行，因为前台申请的数据库连接一直被锁定。
      //后台初始化操作也被中断。
      {
        applicationContextSingleton = new IocContainerProvider(configurationFilePaht);
      }

      return applicationContextSingleton;
    }

    #region IDisposable Members

    #region Public Methods

    public void Dispose()
    {
        // Releases the XML application context created in the constructor.
        this.applicationContext.Dispose();
    }

    #endregion

    #endregion
  }
}
