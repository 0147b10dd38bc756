/*
 * Script-callable web service behind the column and view permission screens. Each method checks
 * authorization, and most methods that change settings or import also check the license; then it
 * delegates to the column permission, view permission, common or people picker manager resolved in
 * the constructor. Read methods return manager results directly or as text. Two methods assemble a
 * page's whole data object as a JavaScript object literal from several manager calls. The import
 * methods first load a JSON file from the Temp/CVPImport folder through GetImportContent.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.Services;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using ElriFen.CVP.SystemInterface.CommonModule;
using ElriFen.CVP.SystemInterface.ViewPermissionModule;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;
using Spring.Objects.Factory;

#endregion

namespace ElriFen.EnterpriseSolution.Services
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class CVPManager : BaseWebService
    {
        private JavaScriptSerializer JavaScriptSerializer { get; set; }

        /// <summary>
        /// View权限管理器
        /// </summary>
        private IViewPermissionManager ViewPermissionManager { get; set; }

        /// <summary>
        /// 字段权限管理器
        /// </summary>
        private IColumnPermissionManager ColumnPermissionManager { get; set; }

        private ICVPCommonManager CVPCommonManager { get; set; }

        private IPeoplePickerManager PeoplePickerManager { get; set; }

        public CVPManager()
        {
            // MaxJsonLength at Int32.MaxValue removes the default size cap and RecursionLimit
            // allows nesting 100 deep; only ResolvePrincipal uses this serializer.
            JavaScriptSerializer = new JavaScriptSerializer {MaxJsonLength = Int32.MaxValue, RecursionLimit = 100};
            ColumnPermissionManager =
                IocContext.GetInstance(Server).ApplicationContext[IocParams.ColumnPermissionManager
                    ] as IColumnPermissionManager;
            CVPCommonManager = IocContext.GetInstance(Server).ApplicationContext[IocParams.CVPCommonManager] as ICVPCommonManager;
            ViewPermissionManager =
                IocContext.GetInstance(Server).ApplicationContext[IocParams.ViewPermissionManager]
                as IViewPermissionManager;
            // Unlike the other managers, this one is resolved through Context.Server; both give
            // the same server utility of the current request.
            PeoplePickerManager =
                IocContext.GetInstance(Context.Server).ApplicationContext[
                    IocParams.PeoplePickerManager] as IPeoplePickerManager;
        }

        #region Columns View Permissions

        #region Columns Permission Import/Export

        /// <summary>
        /// Turns the column permission configuration of a whole list on or off; the part-level
        /// switch below does the same for one part identified by partId.
        /// </summary>
        [WebMethod]
        public void SwitchColumnPermissionConfState(Guid siteId, Guid webId, Guid listId, bool enabled)
        {
            VerifyAuthorization();
            VerifyLicense();
            ColumnPermissionManager.SwitchColumnPermissionConfState(siteId, webId, listId, enabled);
        }

        [WebMethod]
        public void SwitchColumnPermissionConfPartStatus(Guid siteId, Guid webId, Guid listId, Guid partId, bool enabled)
        {
            VerifyAuthorization();
            VerifyLicense();
            ColumnPermissionManager.SwitchColumnPermissionConfPartStatus(siteId, webId, listId, partId, enabled);
        }

        /// <summary>
        /// Page size is fixed by ProjectGlobal.CVPProjectGlobal.PageSize, so the client only
        /// chooses pageIndex; type is passed through unchanged.
        /// </summary>
        [WebMethod]
        public object GetListsAboutColumnPermissionSetting(Guid siteId, Guid webId, int pageIndex,int type)
        {
            VerifyAuthorization();
            return ColumnPermissionManager.GetWebPermissionConfigurations(siteId, webId, pageIndex, ProjectGlobal.CVPProjectGlobal.PageSize,type);
        }

        /// <summary>
        /// Deletion needs authorization only, with no license check.
        /// </summary>
        [WebMethod]
        public void DeleteColumnPermissionConfPart(Guid siteId, Guid webId, Guid listId, Guid partId)
        {
            VerifyAuthorization();
            ColumnPermissionManager.DeleteColumnPermissionConfPart(siteId, webId, listId, partId);
        }

        /// <summary>
        /// partId and listId arrive as strings here, unlike the Guid parameters elsewhere, and are
        /// passed on as text.
        /// </summary>
        [WebMethod]
        public object GetColumnPermissionPartById(Guid siteId, Guid webId, string partId, string listId)
        {
            VerifyAuthorization();
            return ColumnPermissionManager.GetColumnPermissionPartById(siteId, webId, partId, listId);
        }

        /// <summary>
        /// The checks run before the manager call, so a caller failing either one changes nothing.
        /// </summary>
        [WebMethod]
        public void SetEnableObjectModelControl(Guid siteId, Guid webId, Guid listId, bool bdisabled)
        {
            VerifyAuthorization();
            VerifyLicense();
            ColumnPermissionManager.SetEnableObjectModelControl(siteId, webId, listId, bdisabled);
        }

        /// <summary>
        /// fileName names a file already placed in Temp/CVPImport. Its whole text is passed on as
        /// JSON, and the manager's bool result is returned as it is.
        /// </summary>
        [WebMethod]
        public bool ImportColumnPermission(Guid siteId, Guid webId, Guid listId, string fileName)
        {
            VerifyAuthorization();
            VerifyLicense();
            var json = GetImportContent(fileName);
            return ColumnPermissionManager.ImportColumnPermission(siteId, webId, listId, json);
        }

        #endregion

        /// <summary>
        /// The script service binds the part object from the client's JSON request before the
        /// checks run.
        /// </summary>
        [WebMethod]
        public SaveColumnPermissionConfResult SaveColumnPermissionConfPart(Guid siteId, Guid webId, Guid listId,
                                                                           ColumnPermissionConfPartEx
                                                                               permissionConfPart)
        {
            VerifyAuthorization();
            VerifyLicense();
            return ColumnPermissionManager.SaveColumnPermissionConfPart(siteId, webId, listId, permissionConfPart);
        }

        [WebMethod]
        public SaveColumnPermissionConfResult SaveViewPermissionConfPart(Guid siteId, Guid webId, Guid listId,
                                                                         ViewPermissionConfPartEx permissionPart)
        {
            VerifyAuthorization();
            VerifyLicense();
            return ColumnPermissionManager.SaveViewPermissionConfPart(siteId, webId, listId, permissionPart);
        }

        #endregion

        /// <summary>
        /// names holds several names joined by the ^_;_^ token, and RemoveEmptyEntries drops empty
        /// pieces, so a^_;_^^_;_^b yields a and b. Each name is resolved separately against the
        /// site, giving one result per name in input order, and the list is serialized to a JSON
        /// string.
        /// </summary>
        [WebMethod]
        public string ResolvePrincipal(string webAppId, string siteId, string names, int principalType)
        {
            VerifyAuthorization();
            var users = names.Split(new string[] {"^_;_^"}, StringSplitOptions.RemoveEmptyEntries);
            IList<PeoplePickerDTO> list = new List<PeoplePickerDTO>();
            foreach (var user in users)
            {
                // siteId is parsed again for every name, so a malformed value throws
                // FormatException on the first one; an empty names string skips the loop and
                // returns [].
                list.Add(PeoplePickerManager.ResolvePrincipalWithService(new Guid(siteId), user));
            }
           

            return JavaScriptSerializer.Serialize(list);
        }

        [WebMethod]
        public string GetClientDataModel(Guid siteId, Guid webId, Guid listId)
        {
            VerifyAuthorization();
            return ColumnPermissionManager.GetClientDataModel(siteId, webId, listId);
        }

        #region Views Permissions

        #region Views Permission Import/Export

        /// <summary>
        /// These view permission methods mirror the column ones above but act through the view
        /// permission manager.
        /// </summary>
        [WebMethod]
        public void SwitchViewPermissionConfState(Guid siteId, Guid webId, Guid listId, bool enabled)
        {
            VerifyAuthorization();
            VerifyLicense();
            ViewPermissionManager.SwitchViewPermissionConfState(siteId, webId, listId, enabled);
        }

        [WebMethod]
        public void SwitchViewPermissionConfPartStatus(Guid siteId, Guid webId, Guid listId, Guid partId, bool enabled)
        {
            VerifyAuthorization();
            VerifyLicense();
            ViewPermissionManager.SwitchViewPermissionConfPartStatus(siteId, webId, listId, partId, enabled);
        }

        [WebMethod]
        public object GetListsAboutViewPermissionSetting(Guid siteId, Guid webId, int pageIndex,int type)
        {
            VerifyAuthorization();
            return ViewPermissionManager.GetWebPermissionConfigurations(siteId, webId, pageIndex, ProjectGlobal.CVPProjectGlobal.PageSize, type);
        }

        [WebMethod]
        public void DeleteViewPermissionConfPart(Guid siteId, Guid webId, Guid listId, Guid partId)
        {
            VerifyAuthorization();
            ViewPermissionManager.DeleteViewPermissionConfPart(siteId, webId, listId, partId);
        }

        [WebMethod]
        public object GetViewPermissionPartById(Guid siteId, Guid webId, string partId, string listId)
        {
            VerifyAuthorization();
            return ViewPermissionManager.GetViewPermissionPartById(siteId, webId, partId, listId);
        }

        [WebMethod]
        public string GetViewClientDataModel(Guid siteId, Guid webId, Guid listId)
        {
            VerifyAuthorization();
            return ViewPermissionManager.GetClientDataModel(siteId, webId, listId);
        }

        [WebMethod]
        public bool ImportViewPermission(Guid siteId, Guid webId, Guid listId, string fileName)
        {
            VerifyAuthorization();
            VerifyLicense();
            var json = GetImportContent(fileName);
            return ViewPermissionManager.ImportViewPermission(siteId, webId, listId, json);
        }

        #endregion

        /// <summary>
        /// Advanced view settings are read with authorization only and saved below with both
        /// checks.
        /// </summary>
        [WebMethod]
        public object GetViewAdvanceSetting(Guid siteId, Guid webId, Guid listId)
        {
            VerifyAuthorization();
            return ViewPermissionManager.GetViewAdvanceSetting(siteId, webId, listId);
        }

        /// <summary>
        /// ht is a Hashtable bound from the client's JSON object and goes to the manager unchanged.
        /// </summary>
        [WebMethod]
        public void SaveViewPermissionAdvanceSetting(Guid siteId, Guid webId, Guid listId, Hashtable ht)
        {
            VerifyAuthorization();
            VerifyLicense();
            ViewPermissionManager.SaveViewPermissionAdvanceSetting(siteId, webId, listId, ht);
        }

        #endregion

        #region Common Operation

        [WebMethod]
        public object GetLists(Guid siteId, Guid webId)
        {
            VerifyAuthorization();
            return CVPCommonManager.GetLists(siteId, webId);
        }

        /// <summary>
        /// containLookup is passed through, and the result maps strings to string lists as built by
        /// the common manager.
        /// </summary>
        [WebMethod]
        public Dictionary<string, List<string>> GetFieldColumns(Guid siteId, Guid webId, Guid listId, bool containLookup)
        {
            VerifyAuthorization();
            return CVPCommonManager.GetFieldColumns(siteId, webId, listId, containLookup);
        }
        #endregion

        /// <summary>
        /// These read methods return the manager's text unchanged; the two page-data builders below
        /// reuse them.
        /// </summary>
        [WebMethod]
        public string GetAllViewPermissionParts(Guid siteId, Guid webId, Guid listId)
        {
            VerifyAuthorization();
            return ViewPermissionManager.GetAllViewPermissionParts(siteId, webId, listId);
        }

        [WebMethod]
        public string GetPermissionPartConfig(Guid siteId, Guid webId, Guid listId, Guid permissionPartId)
        {
            VerifyAuthorization();
            return ViewPermissionManager.GetPermissionPartConfig(siteId, webId, listId, permissionPartId);
        }

        [WebMethod]
        public string GetListViews(Guid siteId, Guid webId, Guid listId)
        {
            VerifyAuthorization();
            return ViewPermissionManager.GetListViews(siteId, webId, listId);
        }

        [WebMethod]
        public string GetListBaseTemplate(Guid siteId, Guid webId, Guid listId)
        {
            VerifyAuthorization();
            return CVPCommonManager.GetListBaseTemplate(siteId, webId, listId);
        }
        /// <summary>
        /// 获取网站的权限信息
        /// </summary>
        /// <param name="siteId"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetWebsInfoOfSite(Guid siteId)
        {
            VerifyAuthorization();
            return CVPCommonManager.GetWebsInfoOfSite(siteId);
        }


        /// <summary>
        /// Builds a JavaScript object literal, not strict JSON: keys are unquoted and Guid values
        /// sit in single quotes. listViews, websInfo, partNames and permissionPart are inserted
        /// raw, so those manager results must already be JSON or JavaScript text. The last key has
        /// no trailing comma, so the closing brace stays valid.
        /// </summary>
        [WebMethod]
        public string GetViewPermissionPartData(Guid siteId, Guid webId, Guid listId, Guid permissionPartId)
        {
            VerifyAuthorization();
            VerifyLicense();
            var sb = new StringBuilder("{");
            sb.AppendFormat("siteID:'{0}',", siteId);
            sb.AppendFormat("webID:'{0}',", webId);
            sb.AppendFormat("listID:'{0}',", listId);
            sb.AppendFormat("listType:'{0}',", CVPCommonManager.GetListBaseTemplate(siteId, webId, listId));
            sb.AppendFormat("webUrl:'{0}',", "");
            sb.AppendFormat("personalViewID:'{0}',", ProjectGlobal.CVPProjectGlobal.PersonalViewID);
            // In this view variant, isEdit is always false, webUrl and mainPageUrl are empty and
            // resource is null.
            sb.AppendFormat("isEdit:{0},", "false");
            sb.AppendFormat("listViews:{0},", ViewPermissionManager.GetListViews(siteId, webId, listId));
            sb.AppendFormat("mainPageUrl:'{0}',", "");
            sb.Append("resource:null,");
            // An empty websInfo result is replaced by [] so the literal stays well formed; a
            // non-empty result is fetched a second time for insertion.
            sb.AppendFormat("websInfo:{0},", string.IsNullOrEmpty(CVPCommonManager.GetWebsInfoOfSite(siteId))?"[]":CVPCommonManager.GetWebsInfoOfSite(siteId));
            sb.AppendFormat("partNames:{0},",
                            ViewPermissionManager.GetAllViewPermissionParts(siteId, webId, listId));
            sb.AppendFormat("permissionPart:{0}",
                            ViewPermissionManager.GetPermissionPartConfig(siteId, webId, listId, permissionPartId));
            sb.Append("}");
            return sb.ToString();
        }
        /// <summary>
        /// Builds the column variant of the same literal, with the list's fields in fieldsInfo and
        /// no listType, listViews or personalViewID.
        /// </summary>
        [WebMethod]
        public string GetColumnPermissionPartData(Guid siteId, Guid webId, Guid listId, Guid permissionPartId)
        {
            VerifyAuthorization();
            VerifyLicense();
            var sb = new StringBuilder();
            sb.Append("{");
            sb.AppendFormat("webID:'{0}',", webId);
            sb.AppendFormat("listID:'{0}',", listId);
            sb.AppendFormat("siteID:'{0}',", siteId);
            // isEdit is derived from the id: Guid.Empty gives false, and any other id gives true.
            sb.AppendFormat("isEdit:{0},", permissionPartId != Guid.Empty ? "true" : "false");
            sb.AppendFormat("fieldsInfo:{0},", CVPCommonManager.GetFieldsInfoOfList(siteId, webId, listId));
            // The main page link carries the list id, as ColumnPermissionMainForm.aspx?List=
            // followed by the hyphenated Guid.
            sb.AppendFormat("mainPageUrl:'ColumnPermissionMainForm.aspx?List={0}',", listId);
            sb.AppendFormat("websInfo:{0},", string.IsNullOrEmpty(CVPCommonManager.GetWebsInfoOfSite(siteId)) ? "[]" : CVPCommonManager.GetWebsInfoOfSite(siteId));
            sb.AppendFormat("partNames:{0},",
                            ColumnPermissionManager.GetAllColumnPermissionParts(siteId, webId, listId));
            sb.AppendFormat("permissionPart:{0}",
                            ColumnPermissionManager.GetPermissionPartConfig(siteId, webId, listId, permissionPartId));
            sb.Append("}");
            return sb.ToString();
        }

        #region Common Methods

        /// <summary>
        /// Maps the relative Temp/CVPImport folder against the current request path and normalizes
        /// it to a full path with exactly one trailing separator, so the prefix test cannot match a
        /// sibling folder whose name merely starts the same.
        /// </summary>
        private string GetImportContent(string fileName)
        {
            var baseFolder = Path.GetFullPath(Context.Server.MapPath("../Temp/CVPImport/"))
                                 .TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves any .. segments in fileName, and a rooted fileName replaces the
            // base in Path.Combine. Either way, a result outside the folder, such as ..\x.json
            // resolving to Temp\x.json, fails the case-insensitive prefix test and throws
            // ArgumentException.
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid file name.", "fileName");
            }
            // A missing file surfaces as the exception File.ReadAllText throws, and the text is
            // read with its default encoding detection.
            return File.ReadAllText(fullPath);
        }

        #endregion
    }
}
