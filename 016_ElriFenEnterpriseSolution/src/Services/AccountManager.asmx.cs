/*
 * Script-callable web service for listing and removing dead users of a site collection, returning
 * results as JSON strings. The constructor builds one serializer and resolves the dead-user
 * manager from the IoC container. Each web method first runs the base class's authorization and
 * license checks, which throw and stop the call before the manager is touched.
 */
#region

using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.Services;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.PermissionTracking.SystemInterface.DeadUserModule;
using Spring.Objects.Factory;

#endregion

namespace ElriFen.EnterpriseSolution.Services
{
    /// <summary>
    /// AccountManager 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class AccountManager : BaseWebService
    {
        public JavaScriptSerializer JavaScriptSerializer { get; set; }

        /// <summary>
        /// 死用户管理器
        /// </summary>
        public IDeadUserManager DeadUserManager { get; set; }

        public AccountManager()
        {
            JavaScriptSerializer = new JavaScriptSerializer();
            DeadUserManager = IocContext.GetInstance(Context.Server).ApplicationContext[
                IocParams.DeadUserManager] as IDeadUserManager;
        }

        #region 死用户管理

        /// <summary>
        /// 分页获得死用户
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="isDelete"></param>
        /// <param name="isDisabled"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetDeadUser(string siteId, bool isDelete, bool isDisabled)
        {
            VerifyAuthorization();
            VerifyLicense();
            // siteId arrives as text and is parsed with new Guid, so a malformed value throws
            // FormatException before the query runs.
            return
                JavaScriptSerializer.Serialize(
                    DeadUserManager.GetSiteCollectionDeadUsers(new System.Guid(siteId), isDelete, isDisabled));
        }

        /// <summary>
        /// 删除死用户
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="json"></param>
        /// <param name="scopeName"></param>
        /// <returns></returns>
        [WebMethod]
        public int RemoveDeadUser(string siteId, string json, string scopeName)
        {
            VerifyAuthorization();
            VerifyLicense();
            // json is expected to be a JSON array of strings; for example ["a","b"] becomes a
            // two-item list.
            var users = JavaScriptSerializer.Deserialize<List<string>>(json);
            // GetCurrentUserSid reads the cookie again to pass the caller's Sid, and the returned
            // count comes straight from the manager.
            return DeadUserManager.RemoveSiteCollectionDeadUsers(new System.Guid(siteId), users, GetCurrentUserSid(),
                                                                 scopeName);
        }

        #endregion
    }
}
