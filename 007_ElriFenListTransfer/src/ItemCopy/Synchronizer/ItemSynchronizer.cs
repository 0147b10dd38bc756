/*
 * Copies field values from a source SharePoint list item onto a target item, following the column
 * mappings of a transfer profile. Both Sync overloads first check that the target item belongs to
 * the profile's target list, then pass the mappings to SyncField. SyncField walks each mapping and
 * picks a FieldSyncer subclass for it: a link syncer when the mapping names one of the special
 * link sources, otherwise one chosen by the source field's type through the per-field overload.
 * The user-info operation taken from the ListSynchronizer at construction is shared with the
 * user-field syncers used for cross-site copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.ListTransfer;
using ElriFen.ListTransfer.Utilities;
using ElriFen.ListTransfer.Resource;
using ElriFen.ListTransfer.Common;
using ElriFen.ListTransfer.Foundation.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// Item synchronizer
    /// </summary>
    internal class ItemSynchronizer
    {
        /// <summary>
        /// Supplies the target and source list URLs, the column mappings, the title-suffix switch,
        /// the current-site flag and the logger that the methods below read.
        /// </summary>
        private Profile profile;
        /// <summary>
        /// Taken from the ListSynchronizer so user lookups share its operation; it is passed to
        /// UserFieldSyncer when items are copied across sites.
        /// </summary>
        private UserOperation userInfoOperation;
        internal UserOperation UserInfoOperation { get { return this.userInfoOperation; } }

        /// <summary>
        /// Initializes a new instance of the ItemSynchronizer class.
        /// </summary>
        /// <param name="profile">profile</param>
        /// <param name="listSynchronizer">list synchronizer</param>
        public ItemSynchronizer(Profile profile, ListSynchronizer listSynchronizer)
        {
            this.profile = profile;
            this.userInfoOperation = listSynchronizer.UserInfoOperation;
        }

        /// <summary>
        /// Sync list item.
        /// </summary>
        /// <param name="sourceItem">source item</param>
        /// <param name="targetItem">target item</param>
        /// <returns>successful or not</returns>
        public bool Sync(SPListItem sourceItem, SPListItem targetItem)
        {
            bool result = false;
            // Only items of the profile's target list are filled; for any other list nothing is
            // written and false comes back.
            if(ItemCopyUtility.GetListRelativeUrl(targetItem.ParentList) == this.profile.TargetListRelativeUrl)
            {
                List<ColumnMap> columnMappings = null;
                columnMappings = profile.ColumnMappings;
                // Counts as a file only when both source and target items are files, so a folder
                // or plain list item on either side leaves this false.
                bool targetItemIsFile = sourceItem.FileSystemObjectType == SPFileSystemObjectType.File && targetItem.FileSystemObjectType == SPFileSystemObjectType.File;
                // The target's current title is read before the mappings run so that it can be put
                // back afterwards for files.
                string targetItemTitle = targetItem.Title;
                string titleInternalName = Resource.ElriFenListTransferCopyItemPageRes.Name;
                // For files, the value to keep is re-read through the resource-named field, when
                // the target has it, because that field is the one restored after mapping.
                if(targetItemIsFile && targetItem.Fields.ContainsField(titleInternalName))
                {
                    targetItemTitle = targetItem[titleInternalName].ToString();
                }
                // SyncField always returns true, so this overload returns true whenever the target
                // list matches.
                result = SyncField(sourceItem, targetItem, columnMappings);
                if(targetItemIsFile) //Maintain Title attribute of file
                {
                    // Writes back the value saved before mapping, undoing whatever the mappings
                    // put in that field of a file.
                    targetItem[titleInternalName] = targetItemTitle;
                }

                // When the target list uses content types, the source item's content type is
                // matched by name rather than by ID; with no match the target keeps its current
                // content type.
                if(targetItem.ParentList.AllowContentTypes && sourceItem.ContentType != null)
                {
                    SPContentType contentType = targetItem.ParentList.ContentTypes.FindFirstOrDefault<SPContentType>(p => p.Name.Equals(sourceItem.ContentType.Name));
                    if (contentType != null)
                        targetItem["ContentTypeId"] = contentType.Id;
                }
            }
            else
            {
            }

            return result;
        }

        /// <summary>
        /// Sync list item.
        /// </summary>
        /// <param name="sourceItem">source item</param>
        /// <param name="unionItem">union item</param>
        /// <param name="targetItem">target item</param>
        /// <returns>successful or not</returns>
        public bool Sync(SPListItem sourceItem, SPListItem unionItem, SPListItem targetItem)
        {
            // This overload also requires the source item to come from the profile's source list;
            // unionItem is not read here.
            bool result = false;
            if (ItemCopyUtility.GetListRelativeUrl(targetItem.ParentList) == this.profile.TargetListRelativeUrl)
            {
                List<ColumnMap> columnMappings = null;
                if (ItemCopyUtility.GetListRelativeUrl(sourceItem.ParentList) == this.profile.SourceListRelativeUrl)
                {
                    columnMappings = profile.ColumnMappings;
                }
                // When the source list does not match, no mappings are chosen, nothing is copied
                // and false is returned.
                if (columnMappings != null)
                {
                    result = SyncField(sourceItem, targetItem, columnMappings);
                }
                else
                {
                }
            }
            else
            {
            }

            return result;
        }

        /// <summary>
        /// Sync field value.
        /// </summary>
        /// <param name="sourceItem">source item</param>
        /// <param name="targetItem">target item</param>
        /// <param name="columnMappings">column mappings</param>
        /// <returns>successful or not</returns>
        public bool SyncField(SPListItem sourceItem, SPListItem targetItem, List<ColumnMap> columnMappings)
        {
            // Records target fields already written, so when two ordinary mappings name the same
            // target only the first one writes it; link mappings are not recorded here.
            List<string> synchronizedTargetField = new List<string>();
            foreach(ColumnMap columnMap in columnMappings)
            {
                SPField sourceField = null;
                SPField targetField = null;
                FieldSyncer fieldSyncer = null;
                targetField = targetItem.Fields.GetFieldByInternalName(columnMap.TargetInternalName);
                // Read-only target fields are skipped unless FieldUtility reports them as list
                // common fields, which are still written.
                if(!targetField.ReadOnlyField || IsSpecialField(targetField))
                {
                    // A mapping whose source name is one of the ColumnMap link constants has no
                    // source field, so the link syncer gets the source item and a null source
                    // field.
                    if(columnMap.SourceInternalName == ColumnMap.WebLinkFieldInternalName) //Special Weblink URL
                    {
                        fieldSyncer = new WebLinkFieldSyncer(sourceItem, null, targetItem, targetField);
                        fieldSyncer.Sync();
                    }
                    else if (columnMap.SourceInternalName == ColumnMap.ListLinkFieldInternalName) //Special List URL
                    {
                        fieldSyncer = new ListLinkFieldSyncer(sourceItem, null, targetItem, targetField);
                        fieldSyncer.Sync();
                    }
                    else if (columnMap.SourceInternalName == ColumnMap.ItemLinkFieldInternalName) //Special Item URL
                    {
                        fieldSyncer = new ItemLinkFieldSyncer(sourceItem, null, targetItem, targetField);
                        fieldSyncer.Sync();
                    }
                    else
                    {
                        if(!synchronizedTargetField.Contains(columnMap.TargetInternalName))
                        {
                            // The source field is looked up by the mapping's internal name and
                            // handed to the per-field overload, which picks the syncer by type.
                            sourceField = sourceItem.Fields.GetFieldByInternalName(columnMap.SourceInternalName);
                            this.SyncField(sourceItem, sourceField, targetItem, targetField);
                            synchronizedTargetField.Add(columnMap.TargetInternalName);
                        }
                    }
                }
            }

            // With the profile's suffix switch on, the resource suffix is appended to whatever the
            // title field holds after mapping, e.g. a title Report becomes Report followed by the
            // suffix text.
            if(profile.AddSuffixForTitle)
            {
                string titleInternalName = Resource.ElriFenListTransferCopyItemPageRes.Title;
                targetItem[titleInternalName] = targetItem[titleInternalName] + Resource.ElriFenListTransferRes.TtileSuffix;
            }

            // Returns true in every case; a failure inside a syncer reaches the caller as an
            // exception instead.
            return true;
        }

        /// <summary>
        /// Sync built-in field.
        /// </summary>
        /// <param name="sourceItem">source item</param>
        /// <param name="sourceField">source field</param>
        /// <param name="targetItem">target item</param>
        /// <param name="targetField">target field</param>
        private void SyncBuiltInField(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
        {
            try
            {
                FieldSyncer syncer = null;
                // Check-in comments are copied with the note syncer, and the checkout user with
                // the user syncer and the shared user-info operation.
                if (sourceField.Id == SPBuiltInFieldId._CheckinComment)
                {
                    syncer = new NoteFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                }
                else if (sourceField.Id == SPBuiltInFieldId.CheckoutUser)
                {
                    syncer = new UserFieldSyncer(sourceItem, sourceField, targetItem, targetField, userInfoOperation);
                }
                else
                {

                }

                syncer.Sync();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Chooses a syncer by the source field's type and runs it; a field type with no case, or a
        /// user field skipped for lack of permission, leaves the target field unchanged.
        /// </summary>
        public void SyncField(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField @targetField)
        {
            try
            {
                FieldSyncer syncer = null;

                // When copying within the same document library (same display form URL), a filled
                // value in a column with unique values enforced would collide with the copy, so
                // the item is logged as an error and this field is not written.
                if(sourceItem.ParentList is SPDocumentLibrary 
                    && sourceItem.ParentList.DefaultDisplayFormUrl == targetItem.ParentList.DefaultDisplayFormUrl 
                    && sourceField.EnforceUniqueValues
                    && sourceItem[sourceField.InternalName] != null)
                {
                    profile.Logger.Write(Foundation.Log.LogSeverity.Error, sourceItem.ID, 
                        string.Format(Resource.ElriFenListTransferRes.Error_UniqueColumn_InSameList, sourceItem.Name));
                    return;
                }

                switch (sourceField.Type)
                {
                    case SPFieldType.Text:
                        syncer = new TextFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Note:
                        syncer = new NoteFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Choice:
                    case SPFieldType.OutcomeChoice:
                        syncer = new ChoiceFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.MultiChoice:
                        syncer = new MultiChoiceFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Integer:
                        syncer = new IntegerFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Number:
                        syncer = new NumberFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Currency:
                        syncer = new CurrencyFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.DateTime:
                        syncer = new DateTimeFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Lookup:
                        syncer = new LookupFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Boolean:
                        syncer = new BooleanFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.User:
                        {
                            // On the current site user values are copied directly; across sites
                            // the user-info operation is needed, and the current user must be
                            // allowed to browse user information, otherwise a warning is logged
                            // and the field is not copied.
                            if (profile.IsCurrentSite)
                            {
                                syncer = new UserFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                            }
                            else
                            {
                                if (userInfoOperation.HaveBrowseUserInfoPermission(targetItem.Web.CurrentUser))
                                {
                                    syncer = new UserFieldSyncer(sourceItem, sourceField, targetItem, targetField, userInfoOperation);
                                }
                                else
                                {
                                    profile.Logger.Write(Foundation.Log.LogSeverity.Warning, sourceItem.ID, 
                                        string.Format(Resource.ElriFenListTransferRes.Error_MissUerColumn, sourceItem.Name));
                                }
                            }
                            break;
                        }
                    case SPFieldType.URL:
                        syncer = new LinkFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Recurrence:
                        syncer = new RecurrenceFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.AllDayEvent:
                        syncer = new AllDayEventFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.WorkflowStatus:
                        syncer = new WorkflowStatusFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.ModStat:
                        syncer = new SModStatFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Computed:
                        syncer = new ComputedFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Calculated:
                        syncer = new CalculatedFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.File:
                        syncer = new FileFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                    case SPFieldType.Invalid:
                        syncer = new InvalidFieldSyncer(sourceItem, sourceField, targetItem, targetField);
                        break;
                }

                // Null here means no syncer was chosen, so the target field is not touched.
                if(syncer != null)
                    syncer.Sync();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lets list common fields count as writable even when SharePoint marks them read-only;
        /// SyncField checks this before it skips a read-only target.
        /// </summary>
        private static bool IsSpecialField(SPField field)
        {
            bool result = false;
            result = FieldUtility.IsListCommonField(field);
            return result;
        }
    }
}
