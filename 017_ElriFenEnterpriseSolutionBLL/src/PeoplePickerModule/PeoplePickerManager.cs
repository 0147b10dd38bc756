/*
 * Resolves a name typed into a people picker into SharePoint principal entries by trying, in turn,
 * SharePoint site groups, the built-in system account, Windows principals, forms users and roles
 * from a web service at the web's URL, and trusted claim providers addressed as name@provider. The
 * public methods open the site and web, or look up a web application, and delegate to
 * ResolvePrincipalInternal or the private ResolveWindowsPrincipal. Each per-source resolver
 * returns one entry or null, and the Convert overloads map each source's principal object to a
 * PeoplePickerEntry with a PrincialType. When the web application uses claims, any UPN match from
 * a trusted provider replaces all entries found by the other sources. The only shared state is the
 * logger given to the constructor, and GetGroupsFromUser separately sorts a user's groups into
 * SharePoint, forms and domain buckets.
 */
using ElriFen.Core.Aop.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule;
using ElriFen.EnterpriseSolution.SystemInterface;
using Microsoft.SharePoint;
using ElriFen.SharePoint.Aop.WrapAttribute;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.EnterpriseSolution.BLL.Aop.WrapAttribute;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule;
using System.Security.AccessControl;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents.PrincipalModule;
using Microsoft.SharePoint.Administration.Claims;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using PrincipalInfo = ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule.PrincipalInfo;
using SPPrincipalType = Microsoft.SharePoint.Utilities.SPPrincipalType;


namespace ElriFen.EnterpriseSolution.BLL.PeoplePickerModule
{
    public class PeoplePickerManager : IPeoplePickerManager
    {
        /// <summary>
        /// Set once by the constructor; only ResolveFormsPrincipal writes to it, logging the
        /// exception message followed by the stack trace.
        /// </summary>
        private ILog SysLogger;
        public PeoplePickerManager(ILog log)
        {
            SysLogger = log;
        }

        #region Internal Method

        /// <summary>
        /// Scans the site collection's groups (web.SiteGroups) and returns the first whose login
        /// name matches case-insensitively, converted to a SharePointGroup entry, or null when none
        /// matches.
        /// </summary>
        private PeoplePickerEntry ResolveSharePointGroupPrincipal(SPWeb web, string principalName)
        {
            PeoplePickerEntry pickerEntry = null;
            foreach (SPGroup group in web.SiteGroups)
            {
                if (group.LoginName.Equals(principalName, StringComparison.OrdinalIgnoreCase))
                {
                    pickerEntry = Convert(group);
                    break;
                }
            }
            return pickerEntry;
        }

        /// <summary>
        /// Accepts only strings with exactly one '@'. For example "user@prov" yields
        /// ["user","prov"] and true, "a@b@c" yields three parts and false, and a string with no '@'
        /// leaves upnParts null and returns false. upnStr must not be null, because IndexOf is
        /// called on it.
        /// </summary>
        private static bool IsValidateUpnParts(string upnStr, out string[] upnParts)
        {
            upnParts = null;
            if (upnStr.IndexOf("@", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                upnParts = upnStr.Split('@');
                if (upnParts.Length == 2)
                {
                    upnParts = upnStr.Split('@');
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Treats the part after '@' as the name of a trusted claim provider. Every registered
        /// trusted provider whose Name equals that part (trimmed, ignoring case) resolves the part
        /// before '@' against webAppUri for all principal types, and only results whose Description
        /// is "UPN" are kept. For "user@prov", provider "prov" is asked for "user". Returns an
        /// empty list rather than null when the input is not two-part or no provider matches.
        /// </summary>
        public static List<PickerEntity> GetUpnEntity(string upnStr, Uri webAppUri)
        {
            string[] upnParts;
            List<PickerEntity> pickerEntities = new List<PickerEntity>();
            if (IsValidateUpnParts(upnStr, out upnParts))
            {
                var trustedProvider = SPClaimProviderManager.Local.TrustedClaimProviders.Cast<SPTrustedClaimProvider>().Where(c => c.Name.Equals(upnParts[1].Trim(), StringComparison.InvariantCultureIgnoreCase)).ToList();

                if (trustedProvider.Count > 0)
                {
                    foreach (SPTrustedClaimProvider provider in trustedProvider)
                    {
                        // All principal types are converted to claim entity types for this web
                        // application, so the provider may return users, groups or other entities;
                        // the filter on the next line narrows them.
                        PickerEntity[] entitys = provider.Resolve(webAppUri, SPClaimEntityTypes.ConvertFromPrincipalType(webAppUri, SPPrincipalType.All), upnParts[0]);
                        pickerEntities.AddRange(entitys.Where(c => c.Description.Equals("UPN", StringComparison.InvariantCultureIgnoreCase)).ToList());
                    }
                }
            }
            return pickerEntities;
        }

        /// <summary>
        /// Looks the name up through the forms claim service, first as a user and then, only if no
        /// user was found, as a role, depending on which forms flags are set. Each repository is
        /// asked for the formatted name first and then for accountName. Any exception is logged and
        /// the method returns whatever entry existed before the failure, usually null.
        /// </summary>
        private PeoplePickerEntry ResolveFormsPrincipal(SPWeb web, string principalName, PeoplePickerPrincialType princialType)
        {
            PeoplePickerEntry pickerEntry = null;
            try
            {
                principalName = PrincipalUtility.FormatUser(web, principalName);
                string accountName = string.Empty;
                // accountName is every '|'-separated segment from the third onward, rejoined with
                // '|'. For example "a|b|c|d" gives "c|d". With two or fewer segments it stays
                // empty, and no second lookup is made.
                if (principalName.Split('|').Length > 2)
                {
                    for (int i = 2; i < principalName.Split('|').Length; i++)
                    {
                        if (!string.IsNullOrEmpty(accountName))
                        {
                            accountName += @"|";
                        }
                        accountName += principalName.Split('|')[i];
                    }
                }

                string servicesUrl = string.Format(@"{0}/_vti_bin/ElriFen.FormsClaimServices/FormsClaimServices.svc", web.Url);
                // Requires the whole FormsUser flag; other flags in princialType do not affect
                // this test.
                if ((princialType & PeoplePickerPrincialType.FormsUser) == PeoplePickerPrincialType.FormsUser)
                {
                    var fbaUserRepository = new FBAUserRepository(servicesUrl);
                    PrincipalInfo principalInfo = fbaUserRepository.ResolvePrincipal(web.Site.ID, principalName);
                    if (principalInfo == null && !string.IsNullOrEmpty(accountName))
                    {
                        principalInfo = fbaUserRepository.ResolvePrincipal(web.Site.ID, accountName);
                    }
                    pickerEntry = Convert(principalInfo);
                }

                // Roles are only tried when the user lookup produced nothing, so a name that is
                // both a forms user and a role yields the user.
                if (pickerEntry == null && (princialType & PeoplePickerPrincialType.FormsRole) == PeoplePickerPrincialType.FormsRole)
                {
                    var fbaRoleRepository = new FBARoleRepository(servicesUrl);
                    PrincipalInfo principalInfo = fbaRoleRepository.ResolvePrincipal(web.Site.ID, principalName);
                    if (principalInfo == null && !string.IsNullOrEmpty(accountName))
                    {
                        principalInfo = fbaRoleRepository.ResolvePrincipal(web.Site.ID, accountName);
                    }
                    pickerEntry = Convert(principalInfo);
                }
            }
            catch (Exception ex)
            {
                SysLogger.Write(String.Format("{0}-{1}", ex.Message, ex.StackTrace));
            }
            return pickerEntry;
        }

        /// <summary>
        /// Maps picker flags onto SharePoint principal types. User and SystemUser both add
        /// SPPrincipalType.User, and SecurityGroup adds SecurityGroup. If only non-Windows flags
        /// are set, such as SharePointGroup or the forms flags, nothing is looked up and null is
        /// returned.
        /// </summary>
        private PeoplePickerEntry ResolveWindowsPrincipal(SPWebApplication webApplication, string principalName, PeoplePickerPrincialType princialType)
        {
            PeoplePickerEntry pickerEntry = null;
            // Starts from the enum's default zero value; flags are OR-ed in below and compared
            // with None afterwards.
            SPPrincipalType spPrincipalType = new SPPrincipalType();
            if ((princialType & PeoplePickerPrincialType.User) == PeoplePickerPrincialType.User)
            {
                spPrincipalType |= SPPrincipalType.User;
            }

            if ((princialType & PeoplePickerPrincialType.SystemUser) == PeoplePickerPrincialType.SystemUser)
            {
                spPrincipalType |= SPPrincipalType.User;
            }

            if ((princialType & PeoplePickerPrincialType.SecurityGroup) == PeoplePickerPrincialType.SecurityGroup)
            {
                spPrincipalType |= SPPrincipalType.SecurityGroup;
            }

            if (spPrincipalType != SPPrincipalType.None)
            {
                // The exact Windows lookup comes first. If it fails, the special "everyone"
                // principal is resolved, and it is kept only when the typed name equals "everyone"
                // or the result's login or display name.
                SPPrincipalInfo principalInfo = SPUtility.ResolveWindowsPrincipal(webApplication, principalName, spPrincipalType, false);
                if (principalInfo == null)
                {
                    principalInfo = SPUtility.ResolvePrincipal(webApplication, null, "everyone", spPrincipalType, SPPrincipalSource.All, false);
                    if (principalInfo != null && !IsNameOfPrincipal(principalName, "everyone", principalInfo))
                    {
                        principalInfo = null;
                    }
                }
                pickerEntry = Convert(principalInfo);
                // Drops the entry when its converted type (User, SystemUser or AdGroup) shares no
                // bit with the requested flags. For example, asking only for User but resolving a
                // security group gives AdGroup, so the result becomes null.
                if (pickerEntry != null && ((pickerEntry.PrincialType & princialType) == 0))
                {
                    pickerEntry = null;
                }

                // Only in claims mode, and only when the Windows path found nothing, the name is
                // tried as a UPN. The first match is returned as a User entry whose login name is
                // the encoded claim, and it skips the type filter above.
                if (pickerEntry == null && webApplication.UseClaimsAuthentication)
                {
                    List<PickerEntity> pickerEntities = GetUpnEntity(principalName, webApplication.GetResponseUri(SPUrlZone.Default));
                    if (pickerEntities.Count > 0)
                    {
                        foreach (var pickerEntity in pickerEntities)
                        {
                            return new PeoplePickerEntry { DisplayName = pickerEntity.DisplayText, LoginName = pickerEntity.Claim.ToEncodedString(), PrincialType = PeoplePickerPrincialType.User, Description = pickerEntity.Description };
                        }
                    }
                }
            }
            return pickerEntry;
        }

        /// <summary>
        /// True when the typed name equals lookupName, or the principal's login name, or its
        /// display name. Every comparison ignores case.
        /// </summary>
        private static bool IsNameOfPrincipal(string principalName, string lookupName, SPPrincipalInfo principalInfo)
        {
            return string.Equals(principalName, lookupName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(principalName, principalInfo.LoginName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(principalName, principalInfo.DisplayName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the resolvers in a fixed order and keeps every non-null hit, so one name can
        /// produce several entries, for example a SharePoint group and a Windows group with the
        /// same name. The returned DTO carries the name exactly as it was passed in.
        /// </summary>
        private PeoplePickerDTO ResolvePrincipalInternal(SPWeb web, PeoplePickerPrincialType princialType, string principalName)
        {
            IList<PeoplePickerEntry> entries = new List<PeoplePickerEntry>();
            PeoplePickerEntry entry = null;
            // The full SharePointGroup flag must be present for site groups to be searched.
            if ((PeoplePickerPrincialType.SharePointGroup & princialType) == PeoplePickerPrincialType.SharePointGroup)
            {
                entry = ResolveSharePointGroupPrincipal(web, principalName);
                if (entry != null)
                {
                    entries.Add(entry);
                }
            }

            // Unlike the group check above, this one accepts any shared bit with User.
            if ((princialType & PeoplePickerPrincialType.User) != 0)
            {
                entry = ResolveSystemAccountPrincipal(web, principalName);
                if (entry != null)
                {
                    entries.Add(entry);
                }
            }

            // Always called. This resolver returns null by itself when princialType holds no
            // Windows-related flags.
            entry = ResolveWindowsPrincipal(web.Site.WebApplication, principalName, princialType);
            if (entry != null)
            {
                entries.Add(entry);
            }
            if (web.Site.WebApplication.UseClaimsAuthentication)
            {
                entry = ResolveFormsPrincipal(web, principalName, princialType);
                if (entry != null)
                {
                    entries.Add(entry);
                }

                // A UPN match replaces the entries from all earlier sources, including any entry
                // the Windows step already built from the same provider lookup. Each match becomes
                // a User entry whose login name is the encoded claim.
                List<PickerEntity> pickerEntities = GetUpnEntity(principalName, web.Site.WebApplication.GetResponseUri(SPUrlZone.Default));
                if (pickerEntities.Count > 0)
                {
                    entries.Clear();
                    foreach (var pickerEntity in pickerEntities)
                    {
                        entries.Add(new PeoplePickerEntry { DisplayName = pickerEntity.DisplayText, LoginName = pickerEntity.Claim.ToEncodedString(), PrincialType = PeoplePickerPrincialType.User, Description = pickerEntity.Description });
                    }
                }
            }
            return new PeoplePickerDTO(principalName, entries);
        }

        /// <summary>
        /// Gets the built-in system account through EnsureUser, which can add it to the web, so
        /// updates are allowed on the web first. The typed name matches when it equals the
        /// account's display name or the literal account name, ignoring case. Any exception is
        /// caught without logging and the result is null.
        /// </summary>
        private PeoplePickerEntry ResolveSystemAccountPrincipal(SPWeb web, string principalName)
        {
            PeoplePickerEntry pickerEntry = null;

            try
            {
                web.AllowUnsafeUpdates = true;
                SPUser user = web.EnsureUser("SHAREPOINT\\system");
                if (user != null)
                {
                    if (string.Equals(user.Name, principalName, StringComparison.OrdinalIgnoreCase) || string.Equals("SHAREPOINT\\system", principalName, StringComparison.OrdinalIgnoreCase))
                    {
                        pickerEntry = new PeoplePickerEntry
                        {
                            PrincipalId = user.ID,
                            PrincialType = PeoplePickerPrincialType.User,
                            LoginName = user.LoginName,
                            Sid = user.Sid,
                            DisplayName = user.Name
                        };
                    }
                }
            }
            catch (Exception)
            {
            }
            return pickerEntry;
        }
        #endregion

        #region Convert SPGrupt

        /// <summary>
        /// Convert SPGroup to PeoplePickerEntry
        /// </summary>
        private PeoplePickerEntry Convert(SPGroup group)
        {
            // A null group gives null, so lookup results can be passed straight through by
            // callers.
            PeoplePickerEntry pickerEntry = null;
            if (group != null)
            {
                pickerEntry = new PeoplePickerEntry();
                pickerEntry.LoginName = group.LoginName;
                pickerEntry.DisplayName = group.Name;
                pickerEntry.PrincipalId = group.ID;
                pickerEntry.PrincialType = PeoplePickerPrincialType.SharePointGroup;
            }
            return pickerEntry;
        }
        /// <summary>
        /// Convert FBA PrincipalInfo to PeoplePickerEntry
        /// </summary>
        private PeoplePickerEntry Convert(ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule.PrincipalInfo principalInfo)
        {
            // Forms principals become FormsUser, or FormsRole when the service reports a
            // SecurityGroup. No Sid is set for them, and null input gives null.
            PeoplePickerEntry pickerEntry = null;
            if (principalInfo != null)
            {
                pickerEntry = new PeoplePickerEntry();
                pickerEntry.LoginName = principalInfo.LoginName;
                pickerEntry.DisplayName = principalInfo.DisplayName;
                pickerEntry.PrincipalId = principalInfo.PrincipalId;
                pickerEntry.PrincialType = PeoplePickerPrincialType.FormsUser;
                if (principalInfo.PrincipalType == ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule.SPPrincipalType.SecurityGroup)
                {
                    pickerEntry.PrincialType = PeoplePickerPrincialType.FormsRole;
                }
            }
            return pickerEntry;
        }
        /// <summary>
        /// Reads a property named "SID" by reflection, public or not, from the SPPrincipalInfo
        /// instance. Returns null when no such property exists or its value is not a string.
        /// </summary>
        private string ReflectionPrincipalSid(SPPrincipalInfo principal)
        {
            string sid = null;

            System.Reflection.PropertyInfo sidProperty = principal.GetType().GetProperty("SID", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

            if (sidProperty != null)
            {
                sid = sidProperty.GetValue(principal, null) as string;
            }
            return sid;
        }
        /// <summary>
        /// Chooses the type in steps. A principal starts as User, becomes SystemUser when no SID
        /// could be read, and becomes AdGroup whenever SharePoint reports a security group. That
        /// last step overrides the other two, so a security group with or without a SID ends up as
        /// AdGroup.
        /// </summary>
        private PeoplePickerEntry Convert(SPPrincipalInfo principalInfo)
        {
            PeoplePickerEntry pickerEntry = null;
            if (principalInfo != null)
            {
                pickerEntry = new PeoplePickerEntry();
                pickerEntry.LoginName = principalInfo.LoginName;
                pickerEntry.DisplayName = principalInfo.DisplayName;
                pickerEntry.PrincipalId = principalInfo.PrincipalId;
                pickerEntry.PrincialType = PeoplePickerPrincialType.User;
                pickerEntry.Sid = ReflectionPrincipalSid(principalInfo);
                if (String.IsNullOrEmpty(pickerEntry.Sid))
                {
                    pickerEntry.PrincialType = PeoplePickerPrincialType.SystemUser;
                }

                if (SPPrincipalType.SecurityGroup == principalInfo.PrincipalType)
                {
                    pickerEntry.PrincialType = PeoplePickerPrincialType.AdGroup;
                }
            }
            return pickerEntry;

        }
        #endregion

        #region IPeoplePickerManager Members

        /// <summary>
        /// Opens the site collection by id and the web returned by OpenWeb, resolves against it,
        /// and disposes both through the using blocks.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException()]
        [NotThrowException()]
        [Transaction()]
        [LogException()]
        [ElevatePrivilege()]
        public PeoplePickerDTO ResolvePrincipal(Guid siteId, string principalName, PeoplePickerPrincialType princialType)
        {
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    return ResolvePrincipalInternal(web, princialType, principalName);
                }
            }
        }

        /// <summary>
        /// A null or empty array returns an empty list without opening the site. Otherwise one site
        /// and web are shared for all names, with one DTO per name in input order; repeated names
        /// are resolved again.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException()]
        [NotThrowException()]
        [Transaction()]
        [LogException()]
        [ElevatePrivilege()]
        public IList<PeoplePickerDTO> ResolvePrincipal(Guid siteId, string[] principalNames, PeoplePickerPrincialType princialType)
        {
            IList<PeoplePickerDTO> pickerDTOs = new List<PeoplePickerDTO>();
            if (principalNames != null && principalNames.Length > 0)
            {
                using (SPSite site = new SPSite(siteId))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        foreach (var principalName in principalNames)
                        {
                            pickerDTOs.Add(ResolvePrincipalInternal(web, princialType, principalName));
                        }
                    }
                }
            }
            return pickerDTOs;
        }

        /// <summary>
        /// Guid.Empty selects the Central Administration web application; any other id is looked up
        /// among the local farm's services. The DTO is always returned, with zero or one entry.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException()]
        [NotThrowException()]
        [Transaction()]
        [LogException()]
        [ElevatePrivilege()]
        public PeoplePickerDTO ResolveWindowsPrincipal(Guid webApplicationId, string principalName, PeoplePickerPrincialType princialType)
        {
            SPWebApplication webApplication;
            if (webApplicationId == Guid.Empty)
            {
                webApplication = SPWebService.AdministrationService.GetChild<SPAdministrationWebApplication>();
            }
            else
            {
                webApplication = SPFarm.Local.Services.GetValue<SPWebApplication>(webApplicationId);
            }
            var pickerEntry = ResolveWindowsPrincipal(webApplication, principalName, princialType);
            IList<PeoplePickerEntry> pickerEntries = new List<PeoplePickerEntry>();
            if (pickerEntry != null)
            {
                pickerEntries.Add(pickerEntry);
            }
            return new PeoplePickerDTO(principalName, pickerEntries);
        }

        /// <summary>
        /// Batch form of the method above. The web application is resolved once, and each name gets
        /// its own DTO in input order, with an empty entry list when nothing matched.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException()]
        [NotThrowException()]
        [Transaction()]
        [LogException()]
        [ElevatePrivilege()]
        public IList<PeoplePickerDTO> ResolveWindowsPrincipal(Guid webApplicationId, IList<string> principalNames, PeoplePickerPrincialType princialType)
        {
            IList<PeoplePickerDTO> pickerDTOs = new List<PeoplePickerDTO>();
            if (principalNames != null && principalNames.Count > 0)
            {
                SPWebApplication webApplication;
                if (webApplicationId == Guid.Empty)
                {
                    webApplication = SPWebService.AdministrationService.GetChild<SPAdministrationWebApplication>();
                }
                else
                {
                    webApplication = SPFarm.Local.Services.GetValue<SPWebApplication>(webApplicationId);
                }
                foreach (var principalName in principalNames)
                {
                    IList<PeoplePickerEntry> pickerEntries = new List<PeoplePickerEntry>();
                    PeoplePickerEntry pickerEntry = ResolveWindowsPrincipal(webApplication, principalName, princialType);
                    if (pickerEntry != null)
                    {
                        pickerEntries.Add(pickerEntry);
                    }
                    PeoplePickerDTO pickerDTO = new PeoplePickerDTO(principalName, pickerEntries);
                    pickerDTOs.Add(pickerDTO);
                }
            }
            return pickerDTOs;
        }

        /// <summary>
        /// Resolves against the Central Administration web application by passing Guid.Empty.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException()]
        [NotThrowException()]
        [Transaction()]
        [LogException()]
        [ElevatePrivilege()]
        public PeoplePickerDTO ResolveWindowsPrincipal(string principalName, PeoplePickerPrincialType princialType)
        {
            return ResolveWindowsPrincipal(Guid.Empty, principalName, princialType);
        }

        /// <summary>
        /// First asks the principal service at the web's URL and converts its answer as a forms
        /// user or role. If the service returns nothing, the DTO has an empty entry list and there
        /// is no fallback. Only an exception triggers full resolution with
        /// PeoplePickerPrincialType.ALL.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [Transaction]
        [LogException]
        [ElevatePrivilege]
        public PeoplePickerDTO ResolvePrincipalWithService(Guid siteId, string principalName)
        {
            PeoplePickerDTO pickerDTO = null;
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    try
                    {
                        using (PrincipalRepository principalRepository = new PrincipalRepository(String.Format("{0}/_vti_bin/ElriFen.FormsClaimServices/FormsClaimServices.svc", web.Url)))
                        {
                            PrincipalInfo principalInfo = principalRepository.ResolvePrincipal(web.Site.ID, principalName);
                            IList<PeoplePickerEntry> pickerEntries = new List<PeoplePickerEntry>();
                            PeoplePickerEntry pickerEntry = Convert(principalInfo);
                            if (pickerEntry != null)
                            {
                                pickerEntries.Add(pickerEntry);
                            }
                            pickerDTO = new PeoplePickerDTO(principalName, pickerEntries);
                        }
                    }
                    catch
                    {
                        pickerDTO = ResolvePrincipalInternal(web, PeoplePickerPrincialType.ALL, principalName);
                    }

                }
            }
            return pickerDTO;
        }

        /// <summary>
        /// Fetches the user's groups from the forms service and sorts each into one bucket:
        /// SharePoint groups by principal type, login names starting with "c:0-.f|" into
        /// FormGroups, and all others into DomainGroups. Any exception discards the partial result
        /// and returns null.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        [ElevatePrivilege]
        public MembersGroups GetGroupsFromUser(Guid siteId, Guid webId, String name)
        {
            try
            {
                // All three lists are created up front, so a successful result never has a null
                // bucket even when the user has no groups.
                MembersGroups membersGroups = new MembersGroups() { DomainGroups = new List<PeoplePickerEntry>(), FormGroups = new List<PeoplePickerEntry>(), SharePointGroups = new List<PeoplePickerEntry>() };
                using (SPSite site = new SPSite(siteId))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        FBAUserRepository fba = new FBAUserRepository(String.Format("{0}/_vti_bin/ElriFen.FormsClaimServices/FormsClaimServices.svc", web.Url));
                        var userGroups = fba.GetGroupsFromUser(siteId, webId, name);
                        foreach (PrincipalInfo item in userGroups)
                        {
                            if (item.PrincipalType == ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule.SPPrincipalType.SharePointGroup)
                            {
                                membersGroups.SharePointGroups.Add(Convert(item));
                            }
                            else if (item.LoginName.StartsWith("c:0-.f|"))
                            {
                                membersGroups.FormGroups.Add(Convert(item));
                            }
                            else
                            {
                                membersGroups.DomainGroups.Add(Convert(item));
                            }
                        }
                    }
                }
                return membersGroups;
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion
    }
}
