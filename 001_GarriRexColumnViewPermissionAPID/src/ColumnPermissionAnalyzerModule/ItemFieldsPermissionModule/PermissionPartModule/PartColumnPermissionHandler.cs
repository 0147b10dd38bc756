/*
 * Shared base for handlers that turn a permission part into field permissions: each subclass's
 * AnalyzeFields either answers or calls Successor, using the helpers here to build the answer.
 * GetItemFieldsPermission walks the part's column sections and evaluates each section's condition
 * against the related item. It then merges the edit, view and new form settings into one entry per
 * field by OR-ing flags. GetEmptyItemFieldsPermission builds the same result type with no fields.
 * GetConditionConfiguration caches the analyzer setup per handler instance, and DoesUserInGroup
 * checks Active Directory group membership through SIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarriRex.ActiveDirectory.Core;
using GarriRex.ActiveDirectory.Entity.Object;
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration.Claims;
using ElriFen.Core.Calculator;
using ElriFen.Core.Calculator.NodeParsers;
using ElriFen.SharePoint.Calculator;
using ElriFen.SharePoint.ConditionParser.Parsers;
using ElriFen.SharePoint.Calculator.Type;
using ElriFen.Core.Calculator.DataTypes;
using FieldPermissionType = GarriRex.ColumnViewPermission.API.ColumnPermissionModule.FieldPermissionType;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    /// <summary>
    /// Base of a chain of handlers: each either returns a result for the part or passes the same
    /// context on to Successor. The result object depends on SecurableObjectType:
    /// ItemFieldsPermission for a list item, ListFieldsMayBeStatus for a list.
    /// </summary>
    internal abstract class PartColumnPermissionHandler : IPartColumnPermissionHandler
    {
        /// <summary>
        /// Cached analyzer configuration, built on first use by GetConditionConfiguration and kept
        /// for the life of this handler instance.
        /// </summary>
        AnalizerConfiguration analizerConfiguration;
        /// <summary>
        /// Handlers that call Successor.AnalyzeFields expect it to be set; a chain must end in a
        /// handler that never forwards, such as EmptyPartColumnPermissionHandler.
        /// </summary>
        public IPartColumnPermissionHandler Successor { protected get; set; }

        public abstract TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext) ;
    
        /// <summary>
        /// Typed wrapper: the cast throws InvalidCastException if TResult doesn't match the object
        /// built for SecurableObjectType.
        /// </summary>
        protected TResult GetEmptyItemFieldsPermission<TResult>(PartValidationContext partValidationContext)
        {
            return (TResult)GetEmptyItemFieldsPermission(partValidationContext);
        }

        /// <summary>
        /// The empty result type follows SecurableObjectType, and any other value gives null.
        /// </summary>
        protected object GetEmptyItemFieldsPermission(PartValidationContext partValidationContext)
        {
            if (partValidationContext.SecurableObjectType == SecurableObjectType.SPListItem)
            {
                return new ItemFieldsPermission() { FieldPermissions = new List<FieldPermission>() };
            }
            if (partValidationContext.SecurableObjectType == SecurableObjectType.SPList)
            {
                return new ListFieldsMayBeStatus() { FieldMayBeStatuses = new List<FieldMayBeStatus>() };
            }
            return null;
        }

        protected TResult GetItemFieldsPermission<TResult>(PartValidationContext partValidationContext)
        {
            return (TResult)GetItemFieldsPermission(partValidationContext);
        }

        /// <summary>
        /// Builds the full result for the part. For a list item it tests each section's condition
        /// against RelateListItem. For a list there is no item, so condition handling goes to the
        /// list overload. Any other SecurableObjectType gives null.
        /// </summary>
        protected object GetItemFieldsPermission(PartValidationContext partValidationContext)
        {
            if (partValidationContext.SecurableObjectType == SecurableObjectType.SPListItem)
            {
                ItemFieldsPermission itemFieldsPermission = new ItemFieldsPermission() { FieldPermissions = new List<FieldPermission>() };
                // Flags are merged per field Id across all sections before FieldPermissions is
                // filled.
                Dictionary<Guid, FieldPermission> fieldPermissionDictionary = new Dictionary<Guid, FieldPermission>();

                foreach (ColumnPermissionSection columnPermissionSection in partValidationContext.PermissionPart.ColumnPermissionSections)
                {
                    // An empty condition means the section always applies, so it takes the else
                    // branch with true.
                    if (!string.IsNullOrEmpty(columnPermissionSection.Condition))
                    {
                        bool conditionResult = false;
                        // Any failure while parsing or calculating the condition is swallowed and
                        // leaves conditionResult false. The section then adds only its new form
                        // settings.
                        try
                        {
                            NodeParserCollection nodeParserCollection = new NodeParserCollection();

                            // These parsers resolve constants and unprefixed field names on the
                            // related item.
                            SPConstantParser spConstantParser = new SPConstantParser(string.Empty, partValidationContext.RelateListItem);
                            nodeParserCollection.Add(spConstantParser);

                            FieldParser fieldParser = new FieldParser(partValidationContext.RelateListItem, string.Empty);
                            nodeParserCollection.Add(fieldParser);

                            // The web is taken from RelateList, so RelateList must be set as well
                            // as RelateListItem.
                            CalculatorContext calculatorContext = new CalculatorContext()
                            {
                                Web = partValidationContext.RelateList.ParentWeb,
                                List = partValidationContext.RelateList,
                                Item = partValidationContext.RelateListItem
                            };

                            SharePointSyntaxAnalizer syntaxAnalizer = new SharePointSyntaxAnalizer(columnPermissionSection.Condition, GetConditionConfiguration(), nodeParserCollection, calculatorContext);

                            ExpressionTree expressionTree = syntaxAnalizer.Analysis();

                            Type valueType = expressionTree.CalculateType();
                            // A non-boolean condition counts as false.
                            if (valueType == typeof(TypeBoolean))
                            {
                                conditionResult = (bool)expressionTree.Calculate().GetValue();
                            }
                        }
                        catch { }

                        GenerateFieldPermissionDictinary(partValidationContext, fieldPermissionDictionary, columnPermissionSection, conditionResult);
                    }
                    else
                    {
                        GenerateFieldPermissionDictinary(partValidationContext, fieldPermissionDictionary, columnPermissionSection, true);
                    }
                }

                // Copies the merged entries into FieldPermissions, one per field Id.
                foreach (Guid fieldId in fieldPermissionDictionary.Keys)
                {
                    FieldPermission value = fieldPermissionDictionary[fieldId];
                    itemFieldsPermission.FieldPermissions.Add(value);
                }

                return itemFieldsPermission;
            }
            else if (partValidationContext.SecurableObjectType == SecurableObjectType.SPList)
            {
                ListFieldsMayBeStatus listFieldsMayBeStatus = new ListFieldsMayBeStatus() { FieldMayBeStatuses = new List<FieldMayBeStatus>() };
                Dictionary<Guid, FieldMayBeStatus> fieldStatusDictionary = new Dictionary<Guid, FieldMayBeStatus>();

                foreach (ColumnPermissionSection columnPermissionSection in partValidationContext.PermissionPart.ColumnPermissionSections)
                {
                    // List-level merge: a section's edit and view settings apply only when the
                    // section has no condition.
                    GenerateFieldPermissionDictinary(partValidationContext, fieldStatusDictionary, columnPermissionSection);
                }

                foreach (Guid fieldId in fieldStatusDictionary.Keys)
                {
                    FieldMayBeStatus value = fieldStatusDictionary[fieldId];
                    listFieldsMayBeStatus.FieldMayBeStatuses.Add(value);
                }

                return listFieldsMayBeStatus;
            }
            return null;
        }

        /// <summary>
        /// Edit and view form settings apply only when the item meets the section's condition, but
        /// new form settings are added whatever the condition gives. For example, a section whose
        /// condition is false still adds Hidden_New for each of its hidden new-form fields.
        /// </summary>
        private void GenerateFieldPermissionDictinary(PartValidationContext partValidationContext, Dictionary<Guid, FieldPermission> fieldPermissionDictionary, ColumnPermissionSection columnPermissionSection, bool isItemInCondition)
        {
            if (isItemInCondition)
            {
                foreach (FieldPermissionSetting fieldPermissionSetting in columnPermissionSection.FormPermission.EditFormFieldPermissionSettings)
                {
                    SPField field = GetField(partValidationContext, fieldPermissionSetting);

                    if (field != null)
                    {
                        FieldPermissionType fieldPermissionType = GetEditFieldPermissionType(fieldPermissionSetting);

                        BuildFieldPermissionDictionary(fieldPermissionDictionary, fieldPermissionType, field);
                    }
                }
                foreach (FieldPermissionSetting fieldPermissionSetting in columnPermissionSection.FormPermission.ViewFormFieldPermissionSettings)
                {
                    SPField field = GetField(partValidationContext, fieldPermissionSetting);

                    if (field != null)
                    {
                        FieldPermissionType fieldPermissionType = GetViewFieldPermissionType(fieldPermissionSetting);

                        BuildFieldPermissionDictionary(fieldPermissionDictionary, fieldPermissionType, field);
                    }
                }
            }

            foreach (FieldPermissionSetting fieldPermissionSetting in columnPermissionSection.FormPermission.NewFormFieldPermissionSettings)
            {
                SPField field = GetField(partValidationContext, fieldPermissionSetting);

                if (field != null)
                {
                    FieldPermissionType fieldPermissionType = GetNewFieldPermissionType(fieldPermissionSetting);

                    BuildFieldPermissionDictionary(fieldPermissionDictionary, fieldPermissionType, field);
                }
            }
        }

        /// <summary>
        /// List-level variant: there is no item to test. A section with a condition adds only its
        /// new form settings, while a section without one adds its edit, view and new settings.
        /// </summary>
        private void GenerateFieldPermissionDictinary(PartValidationContext partValidationContext, Dictionary<Guid, FieldMayBeStatus> fieldStatusDictionary, ColumnPermissionSection columnPermissionSection)
        {
            if (string.IsNullOrEmpty(columnPermissionSection.Condition))
            {
                foreach (FieldPermissionSetting fieldPermissionSetting in columnPermissionSection.FormPermission.EditFormFieldPermissionSettings)
                {
                    SPField field = GetField(partValidationContext, fieldPermissionSetting);

                    if (field != null)
                    {
                        FieldPermissionType fieldPermissionType = GetEditFieldPermissionType(fieldPermissionSetting);

                        BuildFieldPermissionDictionary(fieldStatusDictionary, fieldPermissionType, field);
                    }
                }
                foreach (FieldPermissionSetting fieldPermissionSetting in columnPermissionSection.FormPermission.ViewFormFieldPermissionSettings)
                {
                    SPField field = GetField(partValidationContext, fieldPermissionSetting);

                    if (field != null)
                    {
                        FieldPermissionType fieldPermissionType = GetViewFieldPermissionType(fieldPermissionSetting);

                        BuildFieldPermissionDictionary(fieldStatusDictionary, fieldPermissionType, field);
                    }
                }
            }

            foreach (FieldPermissionSetting fieldPermissionSetting in columnPermissionSection.FormPermission.NewFormFieldPermissionSettings)
            {
                SPField field = GetField(partValidationContext, fieldPermissionSetting);

                if (field != null)
                {
                    FieldPermissionType fieldPermissionType = GetNewFieldPermissionType(fieldPermissionSetting);

                    BuildFieldPermissionDictionary(fieldStatusDictionary, fieldPermissionType, field);
                }
            }
        }
    
        /// <summary>
        /// Resolves a setting's FieldName from the context's FieldPool when IsAssignedField is set,
        /// or otherwise from RelateList's Fields. An absent name, or any exception during lookup,
        /// gives null, and callers then skip that setting.
        /// </summary>
        private SPField GetField(PartValidationContext partValidationContext, FieldPermissionSetting fieldPermissionSetting)
        {
            SPField field = null;
            try
            {
                if (partValidationContext.IsAssignedField)
                {
                    if (partValidationContext.FieldPool.ContainsKey(fieldPermissionSetting.FieldName))
                    {
                        field = partValidationContext.FieldPool[fieldPermissionSetting.FieldName];
                    }
                }
                else
                {
                    // Looks the field up by name; an unknown name ends in the catch and yields
                    // null.
                    field = partValidationContext.RelateList.Fields[fieldPermissionSetting.FieldName];
                }
            }
            catch { }
            return field;
        }

        /// <summary>
        /// Flags from repeated settings are OR-ed together. For example, Hidden_Edit from one
        /// section and Hidden_Display from another give both flags on the one field.
        /// </summary>
        private void BuildFieldPermissionDictionary(Dictionary<Guid, FieldPermission> fieldPermissionDictionary, FieldPermissionType fieldPermissionType, SPField field)
        {
            // Entries are keyed by field Id, so a column named in several settings or sections
            // ends up as a single entry.
            if (fieldPermissionDictionary.ContainsKey(field.Id))
            {
                FieldPermission fieldPermission = fieldPermissionDictionary[field.Id];
                // The entry is replaced by one with the old Id and title and the OR of both flag
                // sets. A setting that maps to 0 leaves the flags unchanged.
                fieldPermissionDictionary[field.Id] = new FieldPermission()
                {
                    FieldId = fieldPermission.FieldId,
                    FieldTitle = fieldPermission.FieldTitle,
                    Type = (fieldPermission.Type = fieldPermission.Type | fieldPermissionType)
                };
            }
            else
            {
                FieldPermission fieldPermission = new FieldPermission()
                {
                    FieldId = field.Id,
                    FieldTitle = field.Title,
                    Type = fieldPermissionType
                };
                fieldPermissionDictionary.Add(fieldPermission.FieldId, fieldPermission);
            }
        }

        /// <summary>
        /// Same merge as the FieldPermission overload, for the list-level result, with the field
        /// title stored in FiledTitle.
        /// </summary>
        private void BuildFieldPermissionDictionary(Dictionary<Guid, FieldMayBeStatus> fieldMayBeStatusDictionary, FieldPermissionType fieldPermissionType, SPField field)
        {
            if (fieldMayBeStatusDictionary.ContainsKey(field.Id))
            {
                FieldMayBeStatus fieldMayBeStatus = fieldMayBeStatusDictionary[field.Id];
                fieldMayBeStatusDictionary[field.Id] = new FieldMayBeStatus()
                {
                    FieldId = fieldMayBeStatus.FieldId,
                    FiledTitle = fieldMayBeStatus.FiledTitle,
                    Type = (fieldMayBeStatus.Type = fieldMayBeStatus.Type | fieldPermissionType)
                };
            }
            else
            {
                FieldMayBeStatus fieldMayBeStatus = new FieldMayBeStatus()
                {
                    FieldId = field.Id,
                    FiledTitle = field.Title,
                    Type = fieldPermissionType
                };
                fieldMayBeStatusDictionary.Add(fieldMayBeStatus.FieldId, fieldMayBeStatus);
            }
        }

        /// <summary>
        /// Hidden maps to Hidden_Edit and ReadOnly to ReadOnly; any other setting
        /// gives 0, which adds no flag when OR-ed.
        /// </summary>
        private FieldPermissionType GetEditFieldPermissionType(FieldPermissionSetting fieldPermissionSetting)
        {
            FieldPermissionType fieldPermissionType = (FieldPermissionType)0;

            if (fieldPermissionSetting.FieldPermissionType == DomainLayer.CofigurationSettingModule.FieldPermissionType.Hidden)
            {
                fieldPermissionType |= GarriRex.ColumnViewPermission.API.ColumnPermissionModule.FieldPermissionType.Hidden_Edit;
            }
            else if (fieldPermissionSetting.FieldPermissionType == DomainLayer.CofigurationSettingModule.FieldPermissionType.ReadOnly)
            {
                fieldPermissionType |= GarriRex.ColumnViewPermission.API.ColumnPermissionModule.FieldPermissionType.ReadOnly;
            }

            return fieldPermissionType;
        }

        /// <summary>
        /// Only Hidden adds a flag on the new and view forms; ReadOnly and other settings give 0.
        /// </summary>
        private FieldPermissionType GetNewFieldPermissionType(FieldPermissionSetting fieldPermissionSetting)
        {
            FieldPermissionType fieldPermissionType = (FieldPermissionType)0;

            if (fieldPermissionSetting.FieldPermissionType == DomainLayer.CofigurationSettingModule.FieldPermissionType.Hidden)
            {
                fieldPermissionType |= GarriRex.ColumnViewPermission.API.ColumnPermissionModule.FieldPermissionType.Hidden_New;
            }

            return fieldPermissionType;
        }

        private FieldPermissionType GetViewFieldPermissionType(FieldPermissionSetting fieldPermissionSetting)
        {
            FieldPermissionType fieldPermissionType = (FieldPermissionType)0;

            if (fieldPermissionSetting.FieldPermissionType == DomainLayer.CofigurationSettingModule.FieldPermissionType.Hidden)
            {
                fieldPermissionType |= GarriRex.ColumnViewPermission.API.ColumnPermissionModule.FieldPermissionType.Hidden_Display;
            }

            return fieldPermissionType;
        }

        /// <summary>
        /// Built on the first call and then reused for every condition this handler evaluates.
        /// </summary>
        protected AnalizerConfiguration GetConditionConfiguration()
        {
            if (analizerConfiguration == null)
            {
                if (analizerConfiguration == null)
                {
                    // Starts from the default configuration, then registers the keyword Me, the
                    // default SPConstantParser node names and the user-related functions.
                    analizerConfiguration = ConfigurationManager.CreateDefaultConfiguration();
                    analizerConfiguration.RegistKeyWords(new string[] { "Me" });
                    analizerConfiguration.RegistKeyWords(SPConstantParser.GetDefaultNodeNames().ToArray());
                    TypeUser.RegistRelatedFunction(analizerConfiguration);
                }
            }
            return analizerConfiguration;
        }   

        /// <summary>
        /// Returns whether currentUser belongs to the Active Directory group behind groupUser. Both
        /// users are reduced to SIDs, and the membership check runs against the directory, not
        /// SharePoint groups.
        /// </summary>
        protected bool DoesUserInGroup(SPUser groupUser, SPUser currentUser)
        {
            bool isExist = false;

            SPClaimProviderManager cpm = SPClaimProviderManager.Local;
            
            string sid = GetSid(currentUser);
            string groupSid = GetSid(groupUser);

            // The group SID is turned into a Windows security group claim and back to an
            // identifier, so that the domain to search can be read from it.
            SPClaim groupClaim = cpm.ConvertIdentifierToClaim(groupSid, SPIdentifierTypes.WindowsSecurityGroupSid);
            string id = cpm.ConvertClaimToIdentifier(groupClaim.ToEncodedString());
            // The text before the first backslash is taken as the domain. Without a backslash, the
            // whole identifier is used.
            string domainName = id.Split('\\')[0];

            IADOperator adOperator = new ADOperator(domainName);

            // Looks up the current user's directory object by SID; the using block disposes it.
            using (UserObject userObject = UserObject.FindOneBySid(adOperator, sid))
            {
                //User does not exist in domain but might be exist on SharePoint
                if (userObject != null)
                {
                    // True when any of the user's group SIDs equals the upper-cased group SID,
                    // compared as exact strings.
                    isExist = (from groupQuerySid in userObject.GroupSids
                               where groupQuerySid == groupSid.ToUpper()
                               select groupQuerySid).Any();
                }
            }
            // False when the user isn't found in the domain.
            return isExist;
        }
    
        /// <summary>
        /// Prefers SPUser.Sid. When that is empty, it builds text from the binary id one byte per
        /// char and keeps what follows the first ".w|" marker, or the whole text if there is none.
        /// For example, "x.w|y" gives "y". With no Sid and no binary id, the result is the empty
        /// string.
        /// </summary>
        private string GetSid(SPUser user)
        {
            string sid = string.Empty;

            if (string.IsNullOrEmpty(user.Sid))
            {
                if (user.GetBinaryId() != null)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in user.GetBinaryId())
                        sb.Append((char)b);

                    string result = sb.ToString();
                    int pos = result.IndexOf(".w|");
                    if (pos >= 0)
                    {
                        sid = result.Substring(pos + 3);
                    }
                    else
                    {
                        sid = result;
                    }
                }
            }
            else
            {
                sid = user.Sid;
            }

            return sid;
        }

        /// <summary>
        /// Minimal IADOperator that gives the directory lookup only a domain name, with an empty
        /// user name and password.
        /// </summary>
        private class ADOperator : IADOperator
        {
            private string DomainName { get; set; }

            public ADOperator(string domainName)
            {
                DomainName = domainName;
            }

            public ADOperatorInfo GetOperatorInfo()
            {
                return new ADOperatorInfo() 
                { 
                    OperateDomainName = DomainName, 
                    Password = string.Empty, 
                    UserLoginName = string.Empty 
                };
            }
        }
    }
}
