/*
 * Checks the logging interceptors around the mail classes. Each test opens a throwaway farm file
 * in a fresh temp folder and wraps a mail builder or director that has no sender. It then triggers
 * the failure and reads what the log received. Through the Spring configuration, the failure lands
 * in the farm's ULS log folder and comes back as an AOPWeavingException around the original one.
 * Through AopProxyWrapper, the call returns null after logging, and SharePoint's access-denied
 * setting is off while the log writes and restored afterwards. AopProxyWrapper.Log is static, so
 * Dispose clears it along with the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElriFen.Core.Aop.DependencyInjection;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using ElriFen.PermissionTracking.Core.Email;
using ElriFen.PermissionTracking.Core.Exceptions;
using ElriFen.PermissionTracking.Core.Log;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Spring.Context.Support;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>028's interceptors around 028's mail classes, proxied as 027 (AopProxyWrapper) and the Spring configuration do.</summary>
    public class AopInterceptorTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder, and the
        /// farm file and ULS logs of one test never mix with another's.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "aop-" + Guid.NewGuid().ToString("N"));

        public AopInterceptorTests()
        {
            Directory.CreateDirectory(folder);
            string farm = Path.Combine(folder, "farm.xml");
            // The farm's LogLocation points into the temp folder, which is where UlsLines later
            // looks for the *.log files the log wrote.
            File.WriteAllText(farm, "<Farm Id=\"" + Guid.NewGuid() + "\" LogLocation=\"" + Path.Combine(folder, "LOGS") + "\" />");
            SPFarm.Open(farm);
        }

        public void Dispose()
        {
            // The proxy's log is shared by every test; clearing it keeps a FlagRecordingLog or
            // SharePointBuildInLog set by one test out of the next.
            AopProxyWrapper.Log = null;
            Directory.Delete(folder, true);
        }

        /// <summary>The ULS lines that SharePointBuildInLog wrote to the farm's log folder.</summary>
        private string[] UlsLines()
        {
            string logs = Path.Combine(folder, "LOGS");
            // With no LOGS folder nothing has been written yet, so an empty array comes back
            // instead of GetFiles throwing.
            return Directory.Exists(logs) ? Directory.GetFiles(logs, "*.log").SelectMany(File.ReadAllLines).ToArray() : new string[0];
        }

        private static NormalMailMessageDirector DirectorWithoutSender()
        {
            // BuildHeader reads From.Host, so a director without a sender address fails with a NullReferenceException.
            return new NormalMailMessageDirector("Alert", Guid.NewGuid(), "2", "http://intranet", "ElriFen", "Admin", "",
                new List<string> { "user@contoso.com" }, "", "Permission changed", "<p>body</p>");
        }

        [Fact]
        public void LogExceptionWritesTheFailureToTheUlsLogAndRethrowsItWrapped()
        {
            string config = Path.Combine(folder, "Configuration.xml");
            File.WriteAllText(config,
                "<objects>" +
                "<object id=\"Log\" type=\"ElriFen.PermissionTracking.Core.Log.SharePointBuildInLog, ElriFen\" />" +
                "<object id=\"LogException\" type=\"ElriFen.PermissionTracking.Core.Aop.Interceptor.LogExceptionInterceptor, ElriFen\">" +
                "<property name=\"Log\" ref=\"Log\" /></object>" +
                "<object id=\"Builder\" type=\"Spring.Aop.Framework.ProxyFactoryObject, Spring.Core\" singleton=\"false\">" +
                "<property name=\"Target\"><object type=\"ElriFen.PermissionTracking.Core.Email.SharePointMailMessageBuilder, ElriFen\" /></property>" +
                "<property name=\"InterceptorNames\" value=\"LogException\" /></object>" +
                "</objects>");
            // Builder is declared non-singleton, so each GetObject gives a new proxy whose target
            // is SharePointMailMessageBuilder and whose only interceptor is LogException.
            var builder = (IMailMessageBuilder)new XmlApplicationContext(config).GetObject("Builder");

            // No sender yet: the header step fails.
            var thrown = Assert.Throws<AOPWeavingException>(() => builder.BuildHeader());

            // The wrapper keeps the original failure as InnerException, which lets its message be
            // matched in the ULS line below.
            Assert.IsType<NullReferenceException>(thrown.InnerException);
            // Exactly one ULS line may carry [BRSTART]; a second one would mean the failure was
            // logged twice.
            string entry = Assert.Single(UlsLines(), line => line.Contains("[BRSTART]"));
            Assert.Contains("ElriFen Category", entry);
            Assert.Contains("Type-[ElriFen.PermissionTracking.Core.Email.SharePointMailMessageBuilder]; Method-[BuildHeader]", entry);
            Assert.Contains(thrown.InnerException.Message, entry);
            // The eighth tab-separated field of the ULS line is the written text, which the
            // interceptor closes with ;[BREND].
            Assert.EndsWith(";[BREND]", entry.Split('\t')[7]);
        }

        [Fact]
        public void NotThrowExceptionReturnsTheDefaultAfterTheFailureIsLogged()
        {
            // The bare director throws, which shows that the null returned through the proxy below
            // comes from the interceptor and not from the director.
            Assert.Throws<NullReferenceException>(() => DirectorWithoutSender().GenerateMailMessage());
            // The interceptors the proxy uses write to this static log; it is set here and cleared
            // again in Dispose.
            AopProxyWrapper.Log = new SharePointBuildInLog();
            IMailMessageDirector director = AopProxyWrapper.GetProxy<IMailMessageDirector>(DirectorWithoutSender());

            Assert.Null(director.GenerateMailMessage());

            Assert.Contains(UlsLines(), line => line.Contains("Method-[GenerateMailMessage]") && line.Contains("NormalMailMessageDirector"));
        }

        [Fact]
        public void AccessDeniedIsNotCaughtDuringTheCallAndTheSettingIsRestoredAfter()
        {
            var log = new FlagRecordingLog();
            AopProxyWrapper.Log = log;
            IMailMessageDirector director = AopProxyWrapper.GetProxy<IMailMessageDirector>(DirectorWithoutSender());

            // Both starting values are tried, so a proxy that left the setting always true or
            // always false afterwards would fail one of the two rounds.
            foreach (bool before in new[] { true, false })
            {
                SPSecurity.CatchAccessDeniedException = before;
                director.GenerateMailMessage();
                Assert.Equal(before, SPSecurity.CatchAccessDeniedException);
            }

            // The loop's last round leaves the static SharePoint setting false, so it is put back
            // to true before other code runs.
            SPSecurity.CatchAccessDeniedException = true;
            // The failure was logged from inside the call, once per call, while access denied was not caught.
            Assert.Equal(new[] { false, false }, log.CatchAccessDeniedWhileWriting);
        }

        /// <summary>A log that notes SharePoint's access-denied setting at the moment the interceptor writes.</summary>
        private class FlagRecordingLog : ILog
        {
            /// <summary>
            /// One entry per Write call, in call order, holding the access-denied setting seen at
            /// that moment.
            /// </summary>
            public List<bool> CatchAccessDeniedWhileWriting { get; } = new List<bool>();

            public void Write(string message)
            {
                CatchAccessDeniedWhileWriting.Add(SPSecurity.CatchAccessDeniedException);
            }
        }
    }
}
