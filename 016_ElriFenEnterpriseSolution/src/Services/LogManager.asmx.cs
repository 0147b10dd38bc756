/*
 * Script-callable web service that returns operation logs and their details as JSON strings and
 * can clear all logs. Every method runs only the base class's authorization check, not the license
 * check. It then delegates to one of two log managers resolved from the IoC container in the
 * constructor.
 */
#region

using System.Web.Script.Serialization;
using System.Web.Services;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.PermissionTracking.SystemInterface.OperationLogModule;
using Spring.Objects.Factory;

#endregion

namespace ElriFen.EnterpriseSolution.Services
{
    /// <summary>
    /// Summary description for LogManager
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    [System.ComponentModel.ToolboxItem(false)]
    public class LogManager : BaseWebService
    {
        private JavaScriptSerializer JavaScriptSerializer { get; set; }
        private IOperationDetailLogManager OperationDetailLogManager { get; set; }
        private IOperationLogManager OperationLogManager { get; set; }

        public LogManager()
        {
            // MaxJsonLength at int.MaxValue lifts the serializer's default size cap so large log
            // results can be returned; RecursionLimit 100 bounds nesting depth.
            JavaScriptSerializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue, RecursionLimit = 100 };
            OperationDetailLogManager =
                IocContext.GetInstance(Context.Server).ApplicationContext[
                    IocParams.OperationDetailLogManager] as IOperationDetailLogManager;
            OperationLogManager =
                IocContext.GetInstance(Context.Server).ApplicationContext[
                    IocParams.OperationLogManager] as IOperationLogManager;
        }

        /// <summary>
        /// actionId selects one logged action; the three detail methods pass it to different
        /// manager queries and serialize whatever each returns.
        /// </summary>
        [WebMethod]
        public string GetOperationDetailLogInfos(int actionId)
        {
            VerifyAuthorization();
            return JavaScriptSerializer.Serialize(
                OperationDetailLogManager.GetPermissionOperationDetails(actionId));
        }

        [WebMethod]
        public string GetPermissionDetailLog(int actionId)
        {
            VerifyAuthorization();
            var resultDetailWrapper = OperationDetailLogManager.GetSettingsCenterPermissionOperationLogDetails(actionId);
            return JavaScriptSerializer.Serialize(resultDetailWrapper);
        }
        [WebMethod]
        public string GetOperationDetailLogs(int actionId)
        {
            VerifyAuthorization();
            var resultDetailWrapper = OperationDetailLogManager.GetOperationDetailLogs(actionId);
            return JavaScriptSerializer.Serialize(resultDetailWrapper);
        }

        /// <summary>
        /// Both paging values go to the manager unchanged, so their range and base follow the
        /// manager's rules.
        /// </summary>
        [WebMethod]
        public string GetOperationLogInfo(int pageIndex,int pageItemAccount)
        {
            VerifyAuthorization();
            return JavaScriptSerializer.Serialize(OperationLogManager.GetPageItemInfo(pageIndex,pageItemAccount));
        }

        [WebMethod]
        public void ClearAllLogs()
        {
            VerifyAuthorization();
            // Removal is delegated entirely; nothing here limits or confirms what is cleared.
            OperationLogManager.ClearAllLogs();
        }
        
    }
}
