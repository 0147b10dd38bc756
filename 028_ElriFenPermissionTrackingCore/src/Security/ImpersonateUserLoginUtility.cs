using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace ElriFen.PermissionTracking.Core.Security
{
    /// <summary>
    /// Logs on a Windows account with LogonUser, then runs a delegate while impersonating that
    /// account.
    /// </summary>
    public static class ImpersonateUserLoginUtility
    {
        /// <summary>
        /// Interactive logon type, as defined for LogonUser.
        /// </summary>
        private const int LOGON32_LOGON_INTERACTIVE = 2;

        private const int LOGON32_PROVIDER_DEFAULT = 0;

        #region Public Methods

        [DllImport(@"advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LogonUser(String lpszUsername, string lpszDomain, String lpszPassword, int dwLogonType, int dwLogonProvider, out SafeTokenHandle phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Logon with User and Password, after logon, impersonate to the user called Callback method.
        /// </summary>
        /// <typeparam name="TResult"> Call back code return type.</typeparam>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="codeToRun"></param>
        /// <returns></returns>
        public static TResult ImpersonateUserLogonAndRunCode<TResult>(string userName, string password, Func<TResult> codeToRun)
        {
            // Logon failures and exceptions from the delegate reach the caller.
            TResult result = default(TResult);
            try
            {
                //Logon with UserName and Password.
                SafeTokenHandle safeTokenHandle;

                // The machine name is passed as the domain, so only local accounts can be
                // authenticated here.
                var returnValue = LogonUser(userName, Environment.MachineName, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out safeTokenHandle);

                if (!returnValue)
                {
                    // Must be read immediately after the P/Invoke call. SetLastError=true
                    // preserves the value until the next call.
                    var win32err = Marshal.GetLastWin32Error();
                    throw new Win32Exception(win32err);
                }

                // if logon successful then run impersonate to user callBack delegate code block under the context of the user, 
                // thereafter undo the impersonation
                using (safeTokenHandle)
                {
                    // Disposing impersonatedUser reverts to the previous identity before the token
                    // is closed.
                    using (var impersonatedUser = WindowsIdentity.Impersonate(safeTokenHandle.DangerousGetHandle()))
                    {
                        result = codeToRun();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Logon with User and Password, after logon, impersonate to the user called Callback method.
        /// </summary>
        /// <typeparam name="TResult"> Call back code return type.</typeparam>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="codeToRun"></param>
        /// <returns></returns>
        public static TResult ImpersonateUserLogonAndRunCode<TInput, TResult>(string userName, string password, Func<TInput, TResult> codeToRun, TInput input)
        {
            TResult result = default(TResult);
            try
            {
                //Logon with UserName and Password.
                SafeTokenHandle safeTokenHandle;

                var returnValue = LogonUser(userName, Environment.MachineName, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out safeTokenHandle);

                if (!returnValue)
                {
                    var win32err = Marshal.GetLastWin32Error();
                    throw new Win32Exception(win32err);
                }

                // if logon successful then run impersonate to user callBack delegate code block under the context of the user, 
                // thereafter undo the impersonation
                using (safeTokenHandle)
                {
                    using (var impersonatedUser = WindowsIdentity.Impersonate(safeTokenHandle.DangerousGetHandle()))
                    {
                        result = codeToRun(input);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Logon with User and Password, after logon, impersonate to the user called Callback method.
        /// </summary>
        /// <typeparam name="TResult"> Call back code return type.</typeparam>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="codeToRun"></param>
        /// <returns></returns>
        public static TResult ImpersonateUserLogonAndRunCode<TInput, TResult>(string domainName, string userName, string password, Func<TInput, TResult> codeToRun, TInput input)
        {
            // Unlike the other overloads, this one takes a domain.
            TResult result = default(TResult);
            try
            {
                //Logon with UserName and Password.
                SafeTokenHandle safeTokenHandle;

                var returnValue = LogonUser(userName, domainName, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out safeTokenHandle);

                if (!returnValue)
                {
                    var win32err = Marshal.GetLastWin32Error();
                    throw new Win32Exception(win32err);
                }

                // if logon successful then run impersonate to user callBack delegate code block under the context of the user, 
                // thereafter undo the impersonation
                using (safeTokenHandle)
                {
                    using (var impersonatedUser = WindowsIdentity.Impersonate(safeTokenHandle.DangerousGetHandle()))
                    {
                        result = codeToRun(input);
                    }
                }
            }
            catch (Exception ex)
            {
                // "throw ex" resets the stack trace to this line.
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Logon with User and Password, after logon, impersonate to the user called Callback method.
        /// </summary>
        /// <typeparam name="TResult"> Call back code return type.</typeparam>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="codeToRun"></param>
        /// <returns></returns>
        public static TResult ImpersonateUserLogonAndRunCodeWithToken<TResult>(string userName, string password, Func<SafeTokenHandle, TResult> codeToRun)
        {
            // Passes the logon token to the delegate. The token is closed as soon as the delegate
            // returns, so the delegate must not keep it.
            TResult result = default(TResult);
            try
            {
                //Logon with UserName and Password.
                SafeTokenHandle safeTokenHandle;

                //On domain logon is better using LOGON32_LOGON_NETWORK
                var returnValue = LogonUser(userName, Environment.MachineName, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out safeTokenHandle);

                if (!returnValue)
                {
                    var win32err = Marshal.GetLastWin32Error();
                    throw new Win32Exception(win32err);
                }

                // if logon successful then run impersonate to user callBack delegate code block under the context of the user, 
                // thereafter undo the impersonation
                using (safeTokenHandle)
                {
                    using (var impersonatedUser = WindowsIdentity.Impersonate(safeTokenHandle.DangerousGetHandle()))
                    {
                        result = codeToRun(safeTokenHandle);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Checks credentials only. No impersonation takes place, and the token is released right
        /// away.
        /// </summary>
        public static bool UserLogon(string userName, string password)
        {
            var result = false;
            try
            {
                //Logon with UserName and Password.
                SafeTokenHandle safeTokenHandle;

                result = LogonUser(userName, Environment.MachineName, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out safeTokenHandle);

                // The token is released whether or not the logon succeeded.
                if (safeTokenHandle != null)
                {
                    safeTokenHandle.Dispose();
                }
            }
            catch
            {
                //do not throw exception in AOP aspect calling of SPSecurityUtility.
            }
            return result;
        }

        #endregion
    }
}
