/*
 * Lets the default administrator list, add and delete system users through script-callable web
 * methods, and also switches the UI language. The user methods are backed by an admin manager
 * taken from the IoC container. Each of them calls VerifyAuthorization and then acts only when
 * IsDefautAdmin holds; for any other caller it does nothing and raises no error. The user list is
 * sent as a data grid whose column layout is fixed in the constructor.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using ElriFen.EnterpriseSolution.SystemInterface;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;
using System.Collections.Generic;
using ElriFen.EnterpriseSolution.SystemInterface.DataGridModule;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using System.Threading;
using System.Globalization;

namespace ElriFen.EnterpriseSolution.Services
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class SystemUserManager : BaseWebService
    {
        private List<DataGridStructure> SystemUserStructures;

        #region cons, private props
        private JavaScriptSerializer JavaScriptSerializer { get; set; }
        private IAdmin AdminManager { get; set; }
        public SystemUserManager()
        {
            JavaScriptSerializer = new JavaScriptSerializer();
            AdminManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.AdminManager] as IAdmin;
            // Each column pairs a header with the UserProfileDTO property it displays; the widths
            // add up to 95%.
            SystemUserStructures = new List<DataGridStructure>() {
                new DataGridStructure() {name = "Login Name", field = "Name", width = "45%"},
                new DataGridStructure() {name = "Display Name", field = "DisplayName", width = "50%"}
            };
        }
        #endregion

        #region business methods
        [WebMethod]
        public string GetAllSystemUsers()
        {
            VerifyAuthorization();
            // Stays null for callers who are not the default admin, so they receive the JSON
            // literal null.
            DataGridInfo<UserProfileDTO> dataGrid = default(DataGridInfo<UserProfileDTO>);
            if (IsDefautAdmin())
            {
                dataGrid = new DataGridInfo<UserProfileDTO>()
                {
                    Items = this.AdminManager.GetAllUser(),
                    Structures = SystemUserStructures
                };
            }

            return JavaScriptSerializer.Serialize(dataGrid);
        }

        [WebMethod]
        public void AddUser(string sid, string loginName, string displayName)
        {
            VerifyAuthorization();
            if (IsDefautAdmin())
            {
                // Uniqueness is keyed on the sid, so adding an existing account again is silently
                // skipped; each new record gets a fresh Guid as its id, separate from the sid.
                if (!this.AdminManager.IsUserExists(sid))
                {
                    UserProfileDTO userProfileDto = new UserProfileDTO()
                    {
                        Id = Guid.NewGuid(),
                        Sid = sid,
                        Name = loginName,
                        DisplayName = displayName,
                    };
                    this.AdminManager.AddUser(userProfileDto);
                }
            }
        }

        [WebMethod]
        public void DeleteUser(string id)
        {
            VerifyAuthorization();
            if (IsDefautAdmin())
            {
                // The id must be a Guid string, because a malformed or null value makes the Guid
                // constructor throw instead of yielding Guid.Empty as ConvertToGuid does.
                AdminManager.DeleteUser(new Guid(id));
            }
        }

        [WebMethod]
        public void ApplyLanguage(string curLangName)
        {
            // The language is saved before the cultures change, and both settings affect only the
            // current thread. CreateSpecificCulture turns a neutral name such as fr into a
            // specific one such as fr-FR for formatting, and an unknown name throws
            // CultureNotFoundException.
            LanguageManage.SaveLanguage(curLangName);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(curLangName);
			Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(curLangName);
        }
        #endregion
    }
}
