namespace ElriFen.Core.Aop.DependencyInjection
{
    /// <summary>
    /// A log that the AOP interceptors and the managers are given (by the Spring configuration or by
    /// AopProxyWrapper.Log). The one ILog of 017, 027 and 028: 028's DebugLog, ProductLog and SharePointBuildInLog and
    /// 017's SystemLog implement it.
    /// </summary>
    public interface ILog
    {
        void Write(string message);
    }
}
