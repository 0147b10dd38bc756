/*
 * Handles the settings-page operations on a list's column permission setting. Every public method
 * opens the site and web by id through ExecuteOnWeb and works inside that callback, copying its
 * result out through captured locals. Changes to switches and parts go through
 * ColumnPermissionMainController as callbacks on the loaded setting. Whole settings are saved
 * through SaveColumnPermissionConf. ToConfPart, Copy and ToSection convert between the stored
 * parts and the edit models used by the pages. A part save first runs PermissionPartValidator,
 * then either replaces the part with the same id or appends a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using ElriFen.ColumnViewPermission.Controllers;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.Core.Xml;
using ElriFen.CVP.BLL.ResourceModule;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using ElriFen.PermissionBoost.Settings;
using ElriFen.SharePoint.Aop.WrapAttribute;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using Microsoft.SharePoint;

namespace ElriFen.CVP.BLL.ColumnPermissionModule
{
    /// <summary>
    /// The column permission settings of a list, per web and list: the overview, switching, deleting, reading and
    /// saving parts, export and import, and saving view permission parts. The settings are those the column
    /// permission engine (001) and the view permission provider read.
    /// </summary>
    public class ColumnPermissionManager : IColumnPermissionManager
    {
        /// <summary>Root-folder property holding "True" when the list's column permission leaves object-model access alone.</summary>
        internal const string ObjectModelControlDisabledKey = "ElriFen_ColumnViewPermission_ObjectModelControlDisabled";

        private delegate void RunOnWeb(SPWeb web);

        /// <summary>
        /// Opens a fresh SPSite and SPWeb for each call and disposes both after the callback. The
        /// callback's objects therefore must not be used after it returns.
        /// </summary>
        private void ExecuteOnWeb(RunOnWeb runOnWeb, Guid siteId, Guid webId)
        {
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    runOnWeb(web);
                }
            }
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public object GetWebPermissionConfigurations(Guid siteId, Guid webId, int pageIndex, int pageCount, int type)
        {
            var totalCount = 0;
            List<ViewPermissionManageModel> lists = null;
            ExecuteOnWeb(web =>
            {
                // pageIndex and totalCount are passed by ref, and the values the controller leaves
                // in them are the ones returned. For each list, the projection reports whether a
                // setting exists, whether it is enabled, and how many parts it has.
                lists = SiteViewPermissionController.GetListConfigurations(web, web.CurrentUser, pageCount, ref pageIndex, (ListQueryType)type, ref totalCount, list =>
                {
                    ColumnPermissionSetting setting = ColumnPermissionMainController.LoadColumnPermissionConf(list);
                    return new ViewPermissionManageModel
                    {
                        Configured = ColumnPermissionMainController.HasColumnPermissionConf(list),
                        Enabled = setting.IsEnabled,
                        PartCount = setting.PermissionParts.Count
                    };
                });
            }, siteId, webId);
            return new { Lists = lists, PageIndex = pageIndex, TotalCount = totalCount };
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public void SwitchColumnPermissionConfState(Guid siteId, Guid webId, Guid listId, bool enabled)
        {
            // The change is given as a callback on the loaded setting; only IsEnabled is touched.
            ExecuteOnWeb(web => ColumnPermissionMainController.ChangeColumnPermissionConf(web.Lists[listId], setting => setting.IsEnabled = enabled), siteId, webId);
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public void SwitchColumnPermissionConfPartStatus(Guid siteId, Guid webId, Guid listId, Guid partId, bool enabled)
        {
            ExecuteOnWeb(web => ColumnPermissionMainController.ChangeColumnPermissionConf(web.Lists[listId], setting =>
            {
                PermissionPart part = ColumnPermissionMainController.FindPart(setting, partId);
                // An unknown part id leaves the setting unchanged.
                if (part != null)
                {
                    part.IsEnabled = enabled;
                }
            }), siteId, webId);
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public void DeleteColumnPermissionConfPart(Guid siteId, Guid webId, Guid listId, Guid partId)
        {
            // Removes every part with that id; an unknown id removes nothing.
            ExecuteOnWeb(web => ColumnPermissionMainController.ChangeColumnPermissionConf(web.Lists[listId], setting => setting.PermissionParts.RemoveAll(part => part.Id == partId)), siteId, webId);
        }

        /// <summary>The part as the settings pages edit it, or null when the list has no such part.</summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public object GetColumnPermissionPartById(Guid siteId, Guid webId, string partId, string listId)
        {
            object model = null;
            ExecuteOnWeb(web =>
            {
                // Both ids arrive as text, so text that is not a GUID makes the Guid constructor
                // throw a FormatException.
                PermissionPart part = ColumnPermissionMainController.FindPart(ColumnPermissionMainController.LoadColumnPermissionConf(web.Lists[new Guid(listId)]), new Guid(partId));
                if (part != null)
                {
                    model = ToConfPart(part);
                }
            }, siteId, webId);
            return model;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetClientDataModel(Guid siteId, Guid webId, Guid listId)
        {
            string model = string.Empty;
            ExecuteOnWeb(web =>
            {
                SPList list = web.Lists[listId];
                ColumnPermissionSetting setting = ColumnPermissionMainController.LoadColumnPermissionConf(list);
                // Serialized to a JSON string. ExemptType is sent as its enum name, and each part
                // is reduced to its id, name and enabled flag.
                model = new JavaScriptSerializer().Serialize(new
                {
                    ListId = list.ID,
                    ListTitle = list.Title,
                    Configured = ColumnPermissionMainController.HasColumnPermissionConf(list),
                    Enabled = setting.IsEnabled,
                    ExemptUser = setting.ExemptType.ToString(),
                    ObjectModelControlDisabled = IsObjectModelControlDisabled(list),
                    Parts = setting.PermissionParts.Select(part => new { part.Id, part.Name, Enabled = part.IsEnabled }).ToList()
                });
            }, siteId, webId);
            return model;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public ExportPermissionResult ExportColumnPermission(Guid siteId, Guid webId, Guid listId)
        {
            string configText = string.Empty;
            string configFileName = string.Empty;
            ExecuteOnWeb(web =>
            {
                SPList list = web.Lists[listId];
                configText = XmlSerializerT.Serialize(ColumnPermissionMainController.LoadColumnPermissionConf(list));
                // Titles are used as they are, and the date is the server's local date as
                // yyyy-MM-dd.
                configFileName = string.Format("{0}_{1}_{2}_{3}.xml", web.Title, list.Title, SPBColumnViewPermissionUI.ColumnPermission, DateTime.Now.ToString("yyyy-MM-dd"));
            }, siteId, webId);
            // The XML text is encoded as UTF-16 (Encoding.Unicode) bytes.
            return new ExportPermissionResult(Encoding.Unicode.GetBytes(configText), configFileName);
        }

        /// <summary>Stores the column permission setting in configXml on the list; false when the text is not one.</summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public bool ImportColumnPermission(Guid siteId, Guid webId, Guid listId, string configXml)
        {
            ColumnPermissionSetting setting;
            try
            {
                // A null input is treated as empty and the text is trimmed. Text that fails with
                // InvalidOperationException returns false before the list is touched; other
                // exceptions are not caught here.
                setting = XmlSerializerT.Deserialize<ColumnPermissionSetting>((configXml ?? string.Empty).Trim());
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            // A setting with no parts element gets an empty list, so the saved setting always has
            // one.
            if (setting.PermissionParts == null)
            {
                setting.PermissionParts = new List<PermissionPart>();
            }
            ExecuteOnWeb(web => ColumnPermissionMainController.SaveColumnPermissionConf(web.Lists[listId], setting), siteId, webId);
            return true;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public void SetEnableObjectModelControl(Guid siteId, Guid webId, Guid listId, bool disabled)
        {
            ExecuteOnWeb(web =>
            {
                SPFolder rootFolder = web.Lists[listId].RootFolder;
                // Stored as "True" or "False" via bool.ToString, and read back case-insensitively
                // by IsObjectModelControlDisabled.
                rootFolder.Properties[ObjectModelControlDisabledKey] = disabled.ToString();
                rootFolder.Update();
            }, siteId, webId);
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetAllColumnPermissionParts(Guid siteId, Guid webId, Guid listId)
        {
            // Each part is sent in its edit shape from ToConfPart, the same shape that
            // GetPermissionPartConfig returns for a single part.
            string parts = "[]";
            ExecuteOnWeb(web =>
            {
                parts = new JavaScriptSerializer().Serialize(ColumnPermissionMainController.LoadColumnPermissionConf(web.Lists[listId]).PermissionParts.Select(ToConfPart).ToList());
            }, siteId, webId);
            return parts;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetPermissionPartConfig(Guid siteId, Guid webId, Guid listId, Guid permissionPartId)
        {
            string config = string.Empty;
            ExecuteOnWeb(web =>
            {
                PermissionPart part = ColumnPermissionMainController.FindPart(ColumnPermissionMainController.LoadColumnPermissionConf(web.Lists[listId]), permissionPartId);
                if (part != null)
                {
                    config = new JavaScriptSerializer().Serialize(ToConfPart(part));
                }
            }, siteId, webId);
            // An unknown part leaves config empty, so the caller gets "[]".
            return config.Length > 0 ? config : "[]";
        }

        /// <summary>
        /// Adds the part (a new id when it has none) or replaces the one with its id, after the checks: a name no
        /// other part has, people, and at least one column setting.
        /// </summary>
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public SaveColumnPermissionConfResult SaveColumnPermissionConfPart(Guid siteId, Guid webId, Guid listId, ColumnPermissionConfPartEx permissionConfPart)
        {
            SaveColumnPermissionConfResult result = null;
            ExecuteOnWeb(web =>
            {
                SPList list = web.Lists[listId];
                ColumnPermissionSetting setting = ColumnPermissionMainController.LoadColumnPermissionConf(list);
                // Check returns null when the part passes its checks and a failure result
                // otherwise. The return that follows only ends the callback; result carries the
                // failure out.
                result = PermissionPartValidator.Check(permissionConfPart.Id, permissionConfPart.Name, permissionConfPart.IncludePeoples,
                    setting.PermissionParts.Select(part => new KeyValuePair<Guid, string>(part.Id, part.Name)));
                if (result != null)
                {
                    return;
                }
                // Null grants become an empty list, which then fails the column check below.
                List<ColumnPermissionSection> grants = (permissionConfPart.PermissionGrants ?? new List<ColumnPermissionGrantPart>()).Select(ToSection).ToList();
                // At least one grant must set at least one field across the view, new and edit
                // forms. For example, a grant with 0 view, 0 new and 1 edit setting passes.
                if (!grants.Any(grant => grant.FormPermission.ViewFormFieldPermissionSettings.Count + grant.FormPermission.NewFormFieldPermissionSettings.Count + grant.FormPermission.EditFormFieldPermissionSettings.Count > 0))
                {
                    result = PermissionPartValidator.Failed("PermissionGrants", SPBColumnViewPermissionUI.EmptyColumnSetting);
                    return;
                }
                PermissionPart saved = new PermissionPart
                {
                    Id = permissionConfPart.Id == Guid.Empty ? Guid.NewGuid() : permissionConfPart.Id,
                    Name = permissionConfPart.Name.Trim(),
                    IsEnabled = permissionConfPart.Enabled,
                    IncludeUserSection = Copy(permissionConfPart.IncludePeoples, new IncludeUserSection()),
                    ExcludeUserSection = Copy(permissionConfPart.EnableExcludePeople ? permissionConfPart.ExcludePeoples : null, new ExcludeUserSection()),
                    ColumnPermissionSections = grants
                };
                // Copy does not carry IsSelectAllUser, so it is set here from the submitted
                // people.
                saved.IncludeUserSection.IsSelectAllUser = permissionConfPart.IncludePeoples.IsSelectAllUser;
                int index = setting.PermissionParts.FindIndex(part => part.Id == saved.Id);
                if (index >= 0)
                {
                    setting.PermissionParts[index] = saved;
                }
                else
                {
                    setting.PermissionParts.Add(saved);
                }
                // A list saved for the first time becomes enabled. An existing setting keeps its
                // current IsEnabled.
                if (!ColumnPermissionMainController.HasColumnPermissionConf(list))
                {
                    setting.IsEnabled = true;
                }
                ColumnPermissionMainController.SaveColumnPermissionConf(list, setting);
                result = PermissionPartValidator.Succeeded();
            }, siteId, webId);
            return result;
        }

        /// <summary>The same for a part of the list's view permission setting: a name no other part has, and people.</summary>
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public SaveColumnPermissionConfResult SaveViewPermissionConfPart(Guid siteId, Guid webId, Guid listId, ViewPermissionConfPartEx permissionConfPart)
        {
            SaveColumnPermissionConfResult result = null;
            ExecuteOnWeb(web =>
            {
                SPList list = web.Lists[listId];
                // The view setting is loaded by web and list id. The submitted people objects are
                // stored as given, without the copying done for column parts.
                ViewPermissionConf conf = ViewPermissionMainController.LoadViewPermissionConf(web, listId);
                result = PermissionPartValidator.Check(permissionConfPart.Id, permissionConfPart.Name, permissionConfPart.IncludePeoples,
                    conf.PermissionParts.Select(part => new KeyValuePair<Guid, string>(part.Id, part.Name)));
                if (result != null)
                {
                    return;
                }
                ViewPermissionConfPart saved = new ViewPermissionConfPart
                {
                    Id = permissionConfPart.Id == Guid.Empty ? Guid.NewGuid() : permissionConfPart.Id,
                    Name = permissionConfPart.Name.Trim(),
                    Enabled = permissionConfPart.Enabled,
                    IncludePeoples = permissionConfPart.IncludePeoples,
                    EnableExcludePeople = permissionConfPart.EnableExcludePeople,
                    ExcludePeoples = permissionConfPart.ExcludePeoples,
                    PermissionGrant = permissionConfPart.PermissionGrant ?? new ViewPermissionGrantPart(),
                    EnableDefaultView = permissionConfPart.EnableDefaultView,
                    DefaultViewTitle = permissionConfPart.DefaultViewTitle
                };
                int index = conf.PermissionParts.FindIndex(part => part.Id == saved.Id);
                if (index >= 0)
                {
                    conf.PermissionParts[index] = saved;
                }
                else
                {
                    conf.PermissionParts.Add(saved);
                }
                // As with column parts, the first save on a list enables the setting.
                if (!ViewPermissionMainController.HasViewPermissionConf(list))
                {
                    conf.Enabled = true;
                }
                ViewPermissionMainController.SaveViewPermissionConf(list, conf);
                result = PermissionPartValidator.Succeeded();
            }, siteId, webId);
            return result;
        }

        internal static bool IsObjectModelControlDisabled(SPList list)
        {
            object value = list.RootFolder.Properties[ObjectModelControlDisabledKey];
            // Only "True" in any letter case counts; a missing value or any other text means
            // false.
            return value != null && string.Equals(value.ToString(), bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        private static ColumnPermissionConfPartEx ToConfPart(PermissionPart part)
        {
            var people = new PeopleSelectionSetting();
            Copy(part.IncludeUserSection, people);
            // A part with no include section reads as not selecting all users.
            people.IsSelectAllUser = part.IncludeUserSection != null && part.IncludeUserSection.IsSelectAllUser;
            var excluded = new PeopleSelectionSetting();
            Copy(part.ExcludeUserSection, excluded);
            return new ColumnPermissionConfPartEx
            {
                Id = part.Id,
                Name = part.Name,
                Enabled = part.IsEnabled,
                IncludePeoples = people,
                ExcludePeoples = excluded,
                EnableExcludePeople = excluded.Principals.Count > 0 || excluded.IsAnonymousChecked || excluded.CurrentListUserFieldsSection.FieldNames.Count > 0 || excluded.ExternalListsUserFieldsSection.Count > 0,
                PermissionGrants = (part.ColumnPermissionSections ?? new List<ColumnPermissionSection>()).Select(section => new ColumnPermissionGrantPart
                {
                    IsConditionEnabled = section.IsConditionEnabled,
                    IsBasicCondition = section.IsBasicCondition,
                    Condition = section.Condition,
                    CamlCondition = section.CamlCondition,
                    FormPermission = section.FormPermission
                }).ToList()
            };
        }

        /// <summary>Copies the people of source (none when null) into target, with every list present.</summary>
        private static T Copy<T>(UserSection source, T target) where T : UserSection
        {
            // Every list is copied with ToList, so the target never shares a list with the source.
            // Null lists, or a null source, become empty lists.
            target.Principals = source != null && source.Principals != null ? source.Principals.ToList() : new List<string>();
            target.IsAnonymousChecked = source != null && source.IsAnonymousChecked;
            UserFieldsSection fields = source != null ? source.CurrentListUserFieldsSection : null;
            target.CurrentListUserFieldsSection = new UserFieldsSection
            {
                IsContainLookupedField = fields != null && fields.IsContainLookupedField,
                FieldNames = fields != null && fields.FieldNames != null ? fields.FieldNames.ToList() : new List<string>()
            };
            target.ExternalListsUserFieldsSection = source != null && source.ExternalListsUserFieldsSection != null ? source.ExternalListsUserFieldsSection.ToList() : new List<ExternalListUserField>();
            return target;
        }

        private static ColumnPermissionSection ToSection(ColumnPermissionGrantPart grant)
        {
            // A null FormPermission, or any null form list, becomes empty, so the field count in
            // SaveColumnPermissionConfPart never meets a null.
            FormPermission form = grant.FormPermission ?? new FormPermission();
            return new ColumnPermissionSection
            {
                IsConditionEnabled = grant.IsConditionEnabled,
                IsBasicCondition = grant.IsBasicCondition,
                Condition = grant.Condition,
                CamlCondition = grant.CamlCondition,
                FormPermission = new FormPermission
                {
                    ViewFormFieldPermissionSettings = form.ViewFormFieldPermissionSettings ?? new List<FieldPermissionSetting>(),
                    NewFormFieldPermissionSettings = form.NewFormFieldPermissionSettings ?? new List<FieldPermissionSetting>(),
                    EditFormFieldPermissionSettings = form.EditFormFieldPermissionSettings ?? new List<FieldPermissionSetting>()
                }
            };
        }
    }
}
