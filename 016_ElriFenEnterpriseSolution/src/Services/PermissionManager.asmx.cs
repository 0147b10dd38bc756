/*
 * Exposes permission management operations as script-callable ASMX web methods. Each method first
 * calls VerifyAuthorization, and usually VerifyLicense. It then turns its string or JSON arguments
 * into typed values, hands them to one of the managers resolved in the constructor, and returns
 * the manager's result as is or serialized to JSON. The serializer and all managers are instance
 * properties set once in the constructor and shared by every web method of that instance. Methods
 * that change permissions, groups or members also pass the caller's SID from GetCurrentUserSid.
 * Uploaded import files are located only through MapUploadedPermissionSetsPath, which confines the
 * path to one upload folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using Spring.Context;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.PermissionTracking.SystemInterface;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionSetModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using System.Web.Script.Services;
using ElriFen.PermissionTracking.SystemInterface.GroupModule;
using ElriFen.PermissionTracking.SystemInterface.GrantAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.ViewPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.RemovePermissionModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.PermissionTracking.SystemInterface.CloneAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.ChangeInheritanceModule;
using System.Text;

namespace ElriFen.EnterpriseSolution.Services
{
    /// <summary>
    /// Summary description for PermissionManager
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ScriptService]
    public class PermissionManager : BaseWebService
    {

        /// <summary>
        /// Builds the serializer and resolves every manager from the Spring application context
        /// reached through IocContext for the current server, each keyed by its IocParams entry. It
        /// reads Context.Server, so it needs a live HTTP context. The "as" casts leave a property
        /// null when the context holds an object of another type under that key, and a null manager
        /// only fails later, when a web method calls it.
        /// </summary>
        public PermissionManager()
        {
            // MaxJsonLength at Int32.MaxValue lifts the serializer's default length cap, so large
            // trees, group lists or permission-set exports can be returned. RecursionLimit 100
            // bounds how deeply nested the deserialized input and serialized output may be.
            JavaScriptSerializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue, RecursionLimit = 100 };
            PermissionImportManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.PermissionImportManager] as IPermissionImportManager;
            ChangeInheritanceManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.ChangeInheritanceManager] as IChangeInheritanceManager;
            CloneAccountPermissionManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.CloneAccountPermissionManager] as ICloneAccountPermissionManager;
            RemovePermissionManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.RemovePermissionManager] as IRemovePermissionManager;
            GrantAccountPermissionManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.GrantAccountPermissionManager] as IGrantAccountPermissionManager;
            GroupManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.GroupManager] as IGroupManager;
            PermissionLevelManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.PermissionLevelManager] as IPermissionLevelManager;
            PermissionSetManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.PermissionSetManager] as IPermissionSetManager;
            GroupMemberManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.GroupMemberManager] as IGroupMemberManager;
        }

        /// <summary>
        /// Json serializer
        /// </summary>
        private JavaScriptSerializer JavaScriptSerializer { get; set; }

        /// <summary>
        /// Manager dependencies resolved once in the constructor; each region of web methods below
        /// delegates to one or two of them.
        /// </summary>
        private IPermissionImportManager PermissionImportManager { get; set; }
        private IChangeInheritanceManager ChangeInheritanceManager { get; set; }
        private ICloneAccountPermissionManager CloneAccountPermissionManager { get; set; }
        private IGrantAccountPermissionManager GrantAccountPermissionManager { get; set; }
        private IGroupManager GroupManager { get; set; }
        private IPermissionLevelManager PermissionLevelManager { get; set; }
        private IRemovePermissionManager RemovePermissionManager { get; set; }
        private IPermissionSetManager PermissionSetManager { get; set; }
        private IGroupMemberManager GroupMemberManager { get; set; }



        /// <summary>
        /// Parses a GUID string without throwing: null, malformed or wrongly sized input leaves the
        /// result at Guid.Empty. Only ValidateSharePointGroupInfo uses it; every other method calls
        /// new Guid directly and lets a FormatException reach the caller.
        /// </summary>
        private Guid ConvertToGuid(string id)
        {
            Guid guid = Guid.Empty;

            try
            {
                // The Guid constructor throws on null and on bad format; the empty catch swallows
                // both, so the Guid.Empty assigned above is returned.
                guid = new Guid(id);
            }
            catch (Exception) { }

            return guid;
        }

        /// <summary>
        /// Maps a client-supplied file name to a full path inside the UploadPermissionSetsData
        /// folder and throws ArgumentException when the resolved path lands outside it. For
        /// example, "sets.xml" becomes that folder plus "sets.xml", while "..\\web.config" resolves
        /// to the parent folder and fails the prefix check. Both import methods use it before
        /// handing any path to PermissionImportManager.
        /// </summary>
        private string MapUploadedPermissionSetsPath(string fileName)
        {
            // The folder is resolved relative to the service's own location and normalized with
            // GetFullPath, so the prefix comparison below compares two absolute paths.
            var baseFolder = Path.GetFullPath(Context.Server.MapPath("../ExportImportModule/UploadPermissionSetsData/"));
            // Ensures a trailing separator so that a sibling folder whose name merely begins with
            // the same text, such as UploadPermissionSetsDataOld, cannot pass the StartsWith test.
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }

            // A null file name is treated as empty. The path then equals the base folder itself,
            // which still passes the check, so the folder path is returned.
            var filePath = Path.GetFullPath(Path.Combine(baseFolder, fileName ?? string.Empty));
            // Ordinal ignore-case comparison matches the case-insensitive Windows file system;
            // GetFullPath has already collapsed any ".." segments.
            if (!filePath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid file name.", "fileName");
            }

            return filePath;
        }

        #region Change Inheritance
        /// <summary>
        /// Breaks or restores the permission inheritance of the selected items
        /// </summary>
        /// <param name="json">selected items</param>
        /// <param name="bBreakPermission">the flag that indicates to break inheritance or not</param>
        /// <returns>the result of the change</returns>
        [WebMethod]
        public int BreakInheritedPermission(string json, bool bBreakPermission)
        {
            // Authorization is checked before the license, and both run before the JSON is even
            // parsed, so unauthorized callers get no parsing errors back.
            VerifyAuthorization();
            VerifyLicense();
            // The selection arrives as a JSON array whose elements stay untyped (dictionaries,
            // strings or numbers as the serializer produces them); ChangeInheritanceManager
            // interprets them.
            var items = JavaScriptSerializer.Deserialize<List<object>>(json);
            // bBreakPermission selects breaking (true) or restoring (false) inheritance, and the
            // manager's integer result is returned unchanged.
            return ChangeInheritanceManager.ChangeInheritance(items, bBreakPermission, GetCurrentUserSid());
        }
        #endregion

        #region Import Permission
        /// <summary>
        /// Gets the import file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        [WebMethod]
        public string GetImportFileProview(string fileName)
        {
            VerifyAuthorization();
            VerifyLicense();

            // Throws ArgumentException for names that escape the upload folder, before the import
            // manager opens any file.
            var filePath = MapUploadedPermissionSetsPath(fileName);

            // Reads the permission sets out of the uploaded file so the client can preview them
            // before ImportPermissionSets is called with the same file name.
            var sets = PermissionImportManager.GetPermissionSets(filePath);

            // A missing or empty result is reported as an invalid file format instead of returning
            // "[]", so the client never shows an empty preview.
            if (sets == null || sets.Count == 0)
            {
                throw new ImportFileFormatInvalidException(Resources.UIResource.ImportFile_NoPermissionSettings);
            }


            // The preview goes back as a JSON string, not as an object serialized by the
            // ScriptService.
            return JavaScriptSerializer.Serialize(sets);
        }



        /// <summary>
        /// Imports the permission sets.
        /// </summary>
        /// <param name="serverFileName">Name of the server file.</param>
        /// <param name="isReplace">if set to <c>true</c> [is replace].</param>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        [WebMethod]
        public string ImportPermissionSets(string serverFileName, bool isReplace, string items)
        {
            VerifyAuthorization();
            VerifyLicense();

            // Same containment rule as the preview; serverFileName must be the name under which
            // the file sits in the upload folder.
            var filePath = MapUploadedPermissionSetsPath(serverFileName);

            // isReplace and the raw items JSON are passed through unparsed. The manager returns
            // the SID of the site collection the file belongs to, or null or empty.
            var siteCollectionSid = PermissionImportManager.ImportPermissionSets(filePath, isReplace, items, GetCurrentUserSid());

            // A null or empty SID is turned into NotTheCurrentSiteCollectionException, so callers
            // see either a non-empty SID or an exception.
            if (string.IsNullOrEmpty(siteCollectionSid))
            {
                throw new NotTheCurrentSiteCollectionException(Resources.UIResource.ImportPermissionSets_ImportSiteIsNotCurrentSite);
            }

            return siteCollectionSid;
        }
        #endregion



        /// <summary>
        /// Encodes text as UTF-8 and then Base64; for example "abc" gives bytes 61 62 63 and
        /// returns "YWJj". Passing null makes GetBytes throw.
        /// </summary>
        [WebMethod]
        public string GetBase64String(string normalString)
        {
            VerifyAuthorization();
            VerifyLicense();
            var bytes = Encoding.UTF8.GetBytes(normalString);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Reverses GetBase64String: "YWJj" decodes back to "abc". Only the authorization check
        /// runs here.
        /// </summary>
        [WebMethod]
        public string GetNormalString(string base64String)
        {
            VerifyAuthorization();
            // Convert.FromBase64String throws FormatException when the input length or characters
            // are not valid Base64.
            var bytes = Convert.FromBase64String(base64String);
            return Encoding.UTF8.GetString(bytes);
        }

        #region Clone  Permission
        /// <summary>
        /// Clones the permission.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="fromProfile">From profile.</param>
        /// <param name="toProfile">To profile.</param>
        /// <param name="isCloneDirectly">if set to <c>true</c> [is clone directly].</param>
        /// <param name="isCloneSPGroup">if set to <c>true</c> [is clone SP group].</param>
        /// <param name="containsSubLevel">if set to <c>true</c> [contains sub level].</param>
        /// <returns></returns>
        [WebMethod]
        public string ClonePermission(string items, string fromProfile, string toProfile, bool isCloneDirectly, bool isCloneSPGroup, bool containsSubLevel)
        {
            VerifyAuthorization();
            VerifyLicense();
            // fromProfile is a JSON string literal, so the client sends the login name wrapped in
            // quotes, e.g. "\"user1\"" deserializes to user1.
            var fromLoginName = JavaScriptSerializer.Deserialize<string>(fromProfile);
            // toProfile is a JSON array of login names; each one becomes a target of the clone.
            var toLoginNames = JavaScriptSerializer.Deserialize<List<string>>(toProfile);
            // The manager reads its caller SID from this property rather than from a parameter, so
            // it must be set before CloneAccountPermisson is called.
            CloneAccountPermissionManager.Sid = GetCurrentUserSid();
            // Login names are wrapped in PrincipalProfile with an empty second field. items and
            // the three flags pass through unchanged, and the manager's string result is returned.
            return CloneAccountPermissionManager.CloneAccountPermisson(items, isCloneDirectly, isCloneSPGroup, containsSubLevel, new PrincipalProfile(fromLoginName, string.Empty), toLoginNames.Select(login => new PrincipalProfile(login, string.Empty)).ToList());
        }
        #endregion

        #region  Grant Account Permission
        /// <summary>
        /// Gets the site collection groups.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        [WebMethod]
        public string GetSiteCollectionGroups(string items)
        {
            // Only the authorization check runs here; the raw items string goes to GroupManager
            // and the group infos come back as JSON.
            VerifyAuthorization();
            var infos = GroupManager.GetSiteCollectionGroups(items);
            return JavaScriptSerializer.Serialize(infos);
        }


        /// <summary>
        /// Grants the permission.
        /// </summary>
        /// <param name="items">selected items</param>
        /// <param name="grantProfileJsons">login names</param>
        /// <param name="permissionLevelJsons">selected permission levels</param>
        /// <param name="groupJsons">selected groups</param>
        /// <param name="isGrandDirectly">direct grant or not</param>
        /// <returns></returns>
        [WebMethod]
        public string GrantPermission(string items, string grantProfileJsons, string permissionLevelJsons, string groupJsons, bool isGrandDirectly)
        {
            VerifyAuthorization();
            VerifyLicense();
            // grantProfileJsons is a JSON array of login names to grant permissions to.
            var profiles = JavaScriptSerializer.Deserialize<List<string>>(grantProfileJsons);
            // Each level arrives as {"Id":"5","Text":"Read"}, with Id as a string. int.Parse turns
            // it into PermissionLevelInfo(5, "Read"). A missing key throws KeyNotFoundException
            // and a non-numeric Id throws FormatException, so the whole grant is refused before
            // any change.
            var levels = JavaScriptSerializer.Deserialize<List<Dictionary<string, string>>>(permissionLevelJsons);
            var permissionLevelInfos = new List<PermissionLevelInfo>();
            foreach (var level in levels)
            {
                permissionLevelInfos.Add(new PermissionLevelInfo(int.Parse(level["Id"]), level["Text"]));
            }

            // Groups use the same {"Id","Text"} shape and the same parsing failures as the levels
            // above.
            var groups = JavaScriptSerializer.Deserialize<List<Dictionary<string, string>>>(groupJsons);
            var groupsInfo = new List<GroupProfile>();
            foreach (var group in groups)
            {
                groupsInfo.Add(new GroupProfile(int.Parse(group["Id"]), group["Text"]));
            }

            // true grants permissions to the principals directly; false selects
            // GrantType.SharePointGroup, granting through the selected groups.
            var grantType = isGrandDirectly ? GrantType.Directly : GrantType.SharePointGroup;
            // Levels and groups are both handed over; the manager decides which list applies to
            // the chosen grant type. The caller SID is passed last.
            return GrantAccountPermissionManager.GrantAccountPermission(items, grantType, profiles.Select(loginName => new PrincipalProfile(loginName, string.Empty)).ToList(), permissionLevelInfos, groupsInfo, GetCurrentUserSid());
        }
        #endregion

        #region Remove Permission
        /// <summary>
        /// Remove Permission
        /// </summary>
        /// <param name="loginNameJson">login name</param>
        /// <param name="selectedItemJson">selected item</param>
        /// <param name="removeGroup">remove group or not</param>
        /// <param name="removeDirectly">remove directly  or not</param>
        /// <returns>the result of the removal</returns>
        [WebMethod]
        public int RemoveUserPermission(string loginNameJson, string selectedItemJson, bool removeGroup, bool removeDirectly)
        {
            VerifyAuthorization();
            VerifyLicense();
            // loginNameJson is a JSON array of login names; selectedItemJson goes to the manager
            // unparsed.
            var profiles = JavaScriptSerializer.Deserialize<string[]>(loginNameJson);
            // removeGroup and removeDirectly pass through as flags, and the integer result is
            // returned unchanged.
            return RemovePermissionManager.RemoveUserPermission(selectedItemJson, removeGroup, removeDirectly, profiles.Select(principalLoginName => new PrincipalProfile(principalLoginName, string.Empty)).ToList(), GetCurrentUserSid());
        }
        #endregion

        #region View Permission
        /// <summary>
        /// get all permission levels for specified site collection
        /// </summary>
        /// <param name="items">guid of site collection</param>
        /// <returns>all permission levels</returns>
        [WebMethod]
        public string GetSitePermissionLevels(string items)
        {
            VerifyAuthorization();
            // items must hold the site collection GUID itself, not JSON; a malformed value throws
            // FormatException. Only the authorization check runs here.
            var siteId = new Guid(items);
            var levels = PermissionLevelManager.GetRootWebAllPermissionLevels(siteId);
            return JavaScriptSerializer.Serialize(levels);
        }


        /// <summary>
        /// Gets the group permission levels.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        [WebMethod]
        public string GetGroupPermissionLevels(string siteId, string webId, string groupName)
        {
            VerifyAuthorization();
            VerifyLicense();
            // siteId and webId are parsed strictly with new Guid, so malformed ids throw before
            // the manager is called.
            var levels = this.PermissionLevelManager.GetGroupPermissionLevels(new Guid(siteId), new Guid(webId), groupName);
            return JavaScriptSerializer.Serialize(levels);
        }

        /// <summary>
        /// Gets the permission sets.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        [WebMethod]
        public string GetPermissionSets(string items)
        {
            VerifyAuthorization();

            // Passes the raw items string to PermissionSetManager and returns its permission sets
            // as JSON. Only the authorization check runs here.
            var sets = PermissionSetManager.GetPermissionSets(items);
            return JavaScriptSerializer.Serialize(sets);
        }

        /// <summary>
        /// Gets the user permission levels. 
        /// </summary>
        /// <param name="item">selected list item</param>
        /// <param name="siteId">site collection id</param>
        /// <param name="loginName">principal login name</param>
        /// <param name="isSPGroup">is SharePoint group</param>
        /// <returns>array of permission level infos and mark all matches one </returns>
        [WebMethod]
        public string GetUserPermissionLevels(string item, string siteId, string loginName, bool isSPGroup)
        {
            // Builds the permission-level picker for one principal on one item: all levels of the
            // site collection's root web, with the principal's current levels marked. Only the
            // authorization check runs here.
            VerifyAuthorization();
            // Ids of the levels the principal currently holds on the item; isSPGroup tells the
            // manager whether loginName names a SharePoint group.
            var levelIdArray = PermissionSetManager.GetUserPermissionLevelIds(item, loginName, isSPGroup);

            // The true argument selects an overload of GetRootWebAllPermissionLevels different
            // from the one used by GetSitePermissionLevels.
            var levels = PermissionLevelManager.GetRootWebAllPermissionLevels(new Guid(siteId), true);
            // When no ids come back, every level stays unchecked. For example, ids {2, 5} against
            // levels 1 to 5 mark only levels 2 and 5 as checked.
            if (levelIdArray != null)
            {
                foreach (var permissionLevelInfo in levels)
                {
                    if (levelIdArray.Contains(permissionLevelInfo.Id))
                    {
                        permissionLevelInfo.IsChecked = true;
                    }
                }
            }

            return JavaScriptSerializer.Serialize(levels);
        }
        #endregion

        #region Edit Permission Sets
        /// <summary>
        /// Edits the permission sets.
        /// </summary>
        /// <param name="itemJson">The item json.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="permissionLevelJsons">The permission level jsons.</param>
        /// <param name="isSPGroup">is SharePoint group</param>
        /// <returns></returns>
        [WebMethod]
        public int EditPermissionSets(string itemJson, string loginName, string permissionLevelJsons, bool isSPGroup)
        {
            VerifyAuthorization();
            VerifyLicense();
            // Each {"Id","Text"} entry becomes a PermissionLevelInfo; a missing key or a
            // non-numeric Id throws before any edit is made.
            var permissionLevelInfos = JavaScriptSerializer.Deserialize<List<Dictionary<string, string>>>(permissionLevelJsons).Select(permissionLevel => new PermissionLevelInfo(int.Parse(permissionLevel["Id"]), permissionLevel["Text"])).ToList();

            // The parsed list is passed as the principal's level selection for the item in
            // itemJson, and the integer result is returned unchanged.
            return PermissionSetManager.EditPermissionSets(itemJson, loginName, permissionLevelInfos, GetCurrentUserSid(), isSPGroup);
        }
        #endregion
        #region Delete Permission Sets

        /// <summary>
        /// Deletes the permission set.
        /// </summary>
        /// <param name="itemJson">The item json.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="isSPGroup">is SharePoint group</param>
        /// <returns></returns>
        [WebMethod]
        public int DeletePermissionSet(string itemJson, string loginName, bool isSPGroup)
        {
            VerifyAuthorization();
            VerifyLicense();
          
            // itemJson and loginName pass through unparsed, with the caller SID and isSPGroup, and
            // the integer result is returned unchanged.
            return PermissionSetManager.DeletePermissionSets(itemJson, loginName, GetCurrentUserSid(), isSPGroup);
        }
        #endregion

        #region SharePoint Manage

        /// <summary>
        /// Validates the group information.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        [WebMethod]
        public string ValidateSharePointGroupWhenAddUsers(string siteId, string webId, string groupName)
        {
            VerifyAuthorization();
            VerifyLicense();
            // Returns the manager's string verdict for adding users to the named group; the GUIDs
            // are parsed strictly and throw on bad input.
            return GroupManager.ValidateSharePointGroupWhenAddUsers(new Guid(siteId), new Guid(webId), groupName);
        }


        /// <summary>
        /// Validates the group information.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="groupID">The group id.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        [WebMethod]
        public string ValidateSharePointGroupInfo(string siteId, string webId, string groupID, string groupName)
        {
            VerifyAuthorization();
            VerifyLicense();
            // Unlike its neighbours, this method parses ids with ConvertToGuid, so a malformed
            // siteId or webId reaches the manager as Guid.Empty instead of throwing. groupID stays
            // a string.
            return GroupManager.ValidateSharePointGroupInfo(ConvertToGuid(siteId), ConvertToGuid(webId), groupID, groupName);
        }

        /// <summary>
        /// Gets the sharepoint groups.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <returns></returns>
        [WebMethod]
        public string GetSharepointGroups(string siteId, string webId)
        {
            VerifyAuthorization();
            VerifyLicense();

            // Returns the groups with their members for the given web, serialized as JSON.
            var sets = GroupManager.GetGroupsAndMembers(new Guid(siteId), new Guid(webId));

            return JavaScriptSerializer.Serialize(sets);
        }

        /// <summary>
        /// Creates the share point group.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="groupDesc">The group desc.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="memberJsons">The member jsons.</param>
        /// <param name="permissionLevelJsons">The permission level jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string CreateSharePointGroup(string siteId, string webId, string groupName, string groupDesc, string owner, string memberJsons, string permissionLevelJsons)
        {
            VerifyAuthorization();
            VerifyLicense();

            // owner is a single JSON object deserialized to a string dictionary, members is a JSON
            // array of login names, and permission levels stay as a list of dictionaries. None of
            // these are converted to PermissionLevelInfo here; that is left to GroupManager.
            return
                GroupManager.CreateSharePointGroup(new Guid(siteId), new Guid(webId), groupName, groupDesc, JavaScriptSerializer.Deserialize<Dictionary<string, string>>(owner), JavaScriptSerializer.Deserialize<List<string>>(memberJsons),
                                                   JavaScriptSerializer.Deserialize<List<Dictionary<string, string>>>(permissionLevelJsons), GetCurrentUserSid());
        }

        /// <summary>
        /// Edits the share point group.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="oldGroupName">Name of the old group.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="groupDesc">The group desc.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="permissionLevelJsons">The permission level jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string EditSharePointGroup(string siteId, string webId, string oldGroupName, string groupName, string groupDesc, string owner, string permissionLevelJsons)
        {
            VerifyAuthorization();
            VerifyLicense();
            // oldGroupName identifies the group to change and groupName carries its new name.
            // Members are not part of an edit; owner and levels are deserialized exactly as in
            // CreateSharePointGroup.
            return
                GroupManager.EditSharePointGroup(new Guid(siteId), new Guid(webId), oldGroupName, groupName, groupDesc, JavaScriptSerializer.Deserialize<Dictionary<string, string>>(owner),
                                                 JavaScriptSerializer.Deserialize<List<Dictionary<string, string>>>(permissionLevelJsons), GetCurrentUserSid());
        }

        /// <summary>
        /// Deletes the share point group.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="groupJsons">The group jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string DeleteSharePointGroup(string siteId, string webId, string groupJsons)
        {
            VerifyAuthorization();
            VerifyLicense();
            // groupJsons is a JSON array of objects describing the groups to delete, passed on as
            // string dictionaries without further parsing.
            var groupSids = JavaScriptSerializer.Deserialize<List<Dictionary<string, string>>>(groupJsons);
            return GroupManager.DeleteSharePointGroup(new Guid(siteId), new Guid(webId), groupSids, GetCurrentUserSid());
        }

        #endregion

        #region Users and Domain groups
        #region COPY/Move Users
        /// <summary>
        /// Gets the site collection web infos.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <returns></returns>
        [WebMethod]
        public object GetSiteCollectionWebInfos(Guid siteId, Guid webId)
        {
            // Returns an anonymous object with TreeNode (the site collection's web tree) and
            // Groups (the groups of the given web). The ScriptService serializes it to JSON for
            // the client, and the Guid parameters are bound by the web-service framework.
            VerifyAuthorization();
            VerifyLicense();
            return new { TreeNode = GroupMemberManager.GetWebInfos(siteId), Groups = GroupMemberManager.GetWebGroups(siteId, webId) };
        }

        /// <summary>
        /// Returns an object that contains a collection of groups that currently exists on the current location.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetWebGroups(Guid siteId, Guid webId)
        {
            // Same Groups data as in GetSiteCollectionWebInfos, without the tree. Only the
            // authorization check runs here.
            VerifyAuthorization();
            return GroupMemberManager.GetWebGroups(siteId, webId);
        }

        /// <summary>
        /// Copies the members of the source group to the target groups.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object CopyGroupMembers(Guid targetSiteId, Guid targetWebId, string targetGroups, string members, Guid sourceWebId, string sourceGroup)
        {
            // Copies the listed members from one source group to several target groups. It shares
            // its parsing code with MoveGroupMembers and differs only in calling CopyUsers.
            VerifyAuthorization();
            VerifyLicense();
            // Target groups arrive as [{"Id":"3","Text":"Members"}, ...]; each becomes a
            // GroupProfile, and a missing key or non-numeric Id throws before anything is copied.
            var targetGroupInfos = JavaScriptSerializer.Deserialize<List<Dictionary<string, string>>>(targetGroups);
            var targetGroupProfiles = new List<GroupProfile>();
            foreach (var group in targetGroupInfos)
            {
                targetGroupProfiles.Add(new GroupProfile(int.Parse(group["Id"]), group["Text"]));
            }
            // members is a JSON array of login names to copy.
            var memberLoginNames = JavaScriptSerializer.Deserialize<List<string>>(members);

            var sourceGroupInfo = JavaScriptSerializer.Deserialize<Dictionary<string, string>>(sourceGroup);
            // The source group is a single {"Id","Text"} object, not an array, and is parsed the
            // same way.
            var sourceGroupProfile = new GroupProfile(int.Parse(sourceGroupInfo["Id"]), sourceGroupInfo["Text"]);
            
            // The source is identified by sourceWebId and group only. The target side needs its
            // site, web and group list, and the caller SID is passed last.
            return GroupMemberManager.CopyUsers(targetSiteId, targetWebId, targetGroupProfiles, memberLoginNames, sourceWebId, sourceGroupProfile, this.GetCurrentUserSid());
        }


        /// <summary>
        /// Moves the members of the source group to the target groups.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object MoveGroupMembers(Guid targetSiteId, Guid targetWebId, string targetGroups, string members, Guid sourceWebId, string sourceGroup)
        {
            // Parses its arguments exactly as CopyGroupMembers does, then moves the members
            // instead of copying them.
            VerifyAuthorization();
            VerifyLicense();
            var targetGroupInfos = JavaScriptSerializer.Deserialize<List<Dictionary<string, string>>>(targetGroups);
            var targetGroupProfiles = new List<GroupProfile>();
            foreach (var group in targetGroupInfos)
            {
                targetGroupProfiles.Add(new GroupProfile(int.Parse(group["Id"]), group["Text"]));
            }
            var memberLoginNames = JavaScriptSerializer.Deserialize<List<string>>(members);

            var sourceGroupInfo = JavaScriptSerializer.Deserialize<Dictionary<string, string>>(sourceGroup);
            var sourceGroupProfile = new GroupProfile(int.Parse(sourceGroupInfo["Id"]), sourceGroupInfo["Text"]);

            // MoveUsers takes the same arguments in the same order as CopyUsers.
            return GroupMemberManager.MoveUsers(targetSiteId, targetWebId, targetGroupProfiles, memberLoginNames, sourceWebId, sourceGroupProfile, this.GetCurrentUserSid());
        }
        #endregion


        #region SharePoint Group (Users)
        /// <summary>
        /// Adds the users to share point group.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="memberJsons">The member jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string AddUsersToSharePointGroup(string siteId, string webId, string groupName, string memberJsons)
        {
            VerifyAuthorization();
            VerifyLicense();
            // memberJsons is a JSON array of login names. groupName, not an id, identifies the
            // target group.
            return GroupMemberManager.AddUsersToSharePointGroup(new Guid(siteId), new Guid(webId), groupName, JavaScriptSerializer.Deserialize<List<string>>(memberJsons), GetCurrentUserSid());
        }

        /// <summary>
        /// Validates the users before they are removed from the share point group.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="memberJsons">The member jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string ValidateWhenRemoveUsersFormSharePointGroup(string siteId, string webId, string groupName, string memberJsons)
        {
            VerifyAuthorization();
            VerifyLicense();
            // Runs the manager's pre-removal validation without the caller SID. It is meant to be
            // called before DeleteUsersFromSharePointGroup with the same arguments.
            return GroupMemberManager.ValidateWhenRemoveUsersFormSharePointGroup(new Guid(siteId), new Guid(webId), groupName, JavaScriptSerializer.Deserialize<List<string>>(memberJsons));
        }

        /// <summary>
        /// Deletes the users from share point group.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="memberJsons">The member jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string DeleteUsersFromSharePointGroup(string siteId, string webId, string groupName, string memberJsons)
        {
            VerifyAuthorization();
            VerifyLicense();
            // Same arguments as the validation call, plus the caller SID.
            return GroupMemberManager.DeleteUsersFromSharePointGroup(new Guid(siteId), new Guid(webId), groupName, JavaScriptSerializer.Deserialize<List<string>>(memberJsons), GetCurrentUserSid());
        }
        #endregion

        #region Site Collection (Users)
        /// <summary>
        /// Validates if current user can be deleted.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="memberJsons">The member jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string ValidateWhenDeleteUsersFromSiteCollection(string siteId, string webId, string memberJsons)
        {
            VerifyAuthorization();
            VerifyLicense();
            // Checks whether the listed users can be removed from the site collection; no caller
            // SID is passed for this validation step.
            return GroupMemberManager.ValidateWhenDeleteUsersFromSiteCollection(new Guid(siteId), new Guid(webId), JavaScriptSerializer.Deserialize<List<string>>(memberJsons));
        }

        /// <summary>
        /// Deletes the users from site collection.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="userJsons">The user jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string DeleteUsersFromSiteCollection(string siteId, string webId, string userJsons)
        {
            VerifyAuthorization();
            VerifyLicense();
            // userJsons is a JSON array of login names, passed with the caller SID; the manager's
            // string result is returned.
            return GroupMemberManager.DeleteUsersFromSiteCollection(new Guid(siteId), new Guid(webId), JavaScriptSerializer.Deserialize<List<string>>(userJsons), GetCurrentUserSid());
        }
        #endregion

        #region Site Collection (Domain Groups)

        /// <summary>
        /// Deletes the domain groups from site collection.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="dgJsons">The domain group jsons.</param>
        /// <returns></returns>
        [WebMethod]
        public string DeleteDomainGroupsFromSiteCollection(string siteId, string webId, string dgJsons)
        {
            VerifyAuthorization();
            VerifyLicense();
            // dgJsons is a JSON array of domain group names, deserialized as strings and passed on
            // with the caller SID.
            return GroupMemberManager.DeleteDomainGroupsFromSiteCollection(new Guid(siteId), new Guid(webId), JavaScriptSerializer.Deserialize<List<string>>(dgJsons), GetCurrentUserSid());
        }
        #endregion
        #endregion
    }
}
