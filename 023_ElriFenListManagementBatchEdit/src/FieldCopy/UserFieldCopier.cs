/*
 * Copies a person-or-group column from a source list item into a target column, converting the
 * value to a form the target's type accepts. The static CanCopy decides which source and target
 * pairs are allowed. Copy then writes TargetListItem according to the target's type. Text-like and
 * fill-in choice targets receive display names built by GetSingleUserValue or GetMutipleUserValue.
 * User targets receive user values, appended to what is already there when AppendValue is set.
 * When the source is the modified-by column (or, for user targets, the editor column), the current
 * user of the source item's web is written instead of the stored value.
 */
namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Microsoft.SharePoint;

    using ElriFen.ListManagement.BatchEdit;
    using ElriFen.ListManagement.BatchEdit.Model;

    public class UserFieldCopier : FieldCopier
    {
        public UserFieldCopier()
            : base()
        {
        }

        public UserFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        /// <summary>
        /// Use this form when the value moves between two items: SourceListItem is read and
        /// TargetListItem is written.
        /// </summary>
        public UserFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }

        #region Overrided methods

        /// <summary>
        /// Dispatches on the target column's type, and any type not listed falls to default,
        /// leaving the target untouched. Copy only assigns to TargetListItem and never calls
        /// Update, so the caller must save the item for the change to persist.
        /// </summary>
        public override void Copy()
        {
            switch (TargetField.Type)
            {
                case SPFieldType.Invalid:
                    // Columns of a type the platform does not recognise report Invalid. Only the
                    // one whose TypeAsString equals DiscussionColumnFullName is written, and any
                    // other invalid-typed target is skipped.
                    if (TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        if (SourceField.InternalName == ModifiedByColumnName)
                        {
                            // The modified-by value is not read from the item. The current user of
                            // the source item's web is formatted as a lookup string, so ID 7 and
                            // name N give "7;#N", and GetFieldValueForEdit turns that string into
                            // the text that is stored.
                            SPUser spUser = SourceListItem.Web.CurrentUser;
                            TargetListItem[TargetField.InternalName] = SourceField.GetFieldValueForEdit(string.Format("{0};#{1}", spUser.ID, spUser.Name));
                        }
                        else
                        {
                            // UserState is built from the source field. A SingleValue of 1 selects
                            // the single-value reader, and any other value selects the reader that
                            // joins every entry.
                            UserState userState = new UserState(SourceField as SPFieldUser);
                            if (userState.SingleValue == 1)
                            {
                                TargetListItem[TargetField.InternalName] = GetSingleUserValue();
                            }
                            else
                            {
                                TargetListItem[TargetField.InternalName] = GetMutipleUserValue();
                            }
                        }
                    }
                    break;

                case SPFieldType.Text:
                case SPFieldType.Note:
                case SPFieldType.File:
                    if (SourceField.InternalName == ModifiedByColumnName)
                    {
                        SPUser spUser = SourceListItem.Web.CurrentUser;
                        TargetListItem[TargetField.InternalName] = SourceField.GetFieldValueForEdit(string.Format("{0};#{1}", spUser.ID, spUser.Name));
                    }
                    else
                    {
                        UserState userState1 = new UserState(SourceField as SPFieldUser);
                        if (userState1.SingleValue == 1)
                        {
                            string userValue = GetSingleUserValue();
                            // Only a File target rejects an empty result, throwing
                            // EmptyFileNameException before anything is written. Empty text is
                            // still written to Text and Note targets.
                            if (string.IsNullOrEmpty(userValue) && TargetField.Type == SPFieldType.File)
                            {
                                throw new EmptyFileNameException();
                            }
                            TargetListItem[TargetField.InternalName] = userValue;
                        }
                        else
                        {
                            string userValue = GetMutipleUserValue();

                            if (string.IsNullOrEmpty(userValue) && TargetField.Type == SPFieldType.File)
                            {
                                throw new EmptyFileNameException();
                            }
                            TargetListItem[TargetField.InternalName] = userValue;
                        }
                    }
                    break;

                case SPFieldType.Choice:
                    // Only fill-in choice columns are written, because a user's name is free text
                    // that need not match a defined choice. Without fill-in the target is left
                    // unchanged, as CanCopy also refuses such targets.
                    if ((TargetField as SPFieldChoice).FillInChoice)
                    {
                        if (SourceField.InternalName == ModifiedByColumnName)
                        {
                            SPUser spUser = SourceListItem.Web.CurrentUser;
                            TargetListItem[TargetField.InternalName] = SourceField.GetFieldValueForEdit(string.Format("{0};#{1}", spUser.ID, spUser.Name));
                        }
                        else
                        {
                            UserState userState = new UserState(SourceField as SPFieldUser);
                            if (userState.SingleValue == 1)
                            {
                                TargetListItem[TargetField.InternalName] = GetSingleUserValue();
                            }
                            else
                            {
                                TargetListItem[TargetField.InternalName] = GetMutipleUserValue();

                            }
                        }
                    }
                    break;

                case SPFieldType.MultiChoice:
                    if ((TargetField as SPFieldMultiChoice).FillInChoice)
                    {
                        if (SourceField.InternalName == ModifiedByColumnName)
                        {
                            SPUser spUser = SourceListItem.Web.CurrentUser;
                            TargetListItem[TargetField.InternalName] = SourceField.GetFieldValueForEdit(string.Format("{0};#{1}", spUser.ID, spUser.Name));
                        }
                        else
                        {
                            UserState userState = new UserState(SourceField as SPFieldUser);
                            if (userState.SingleValue == 1)
                            {
                                TargetListItem[TargetField.InternalName] = GetSingleUserValue();
                            }
                            else
                            {
                                TargetListItem[TargetField.InternalName] = GetMutipleUserValue();

                            }
                        }
                    }
                    break;

                case SPFieldType.User:
                    // For user targets, both the modified-by and editor sources resolve to the
                    // current user, so what the item stores for those columns is ignored.
                    if (SourceField.InternalName == ModifiedByColumnName || SourceField.InternalName == EditorColumnName)
                    {
                        SPUser spUser = SourceListItem.Web.CurrentUser;
                        SPFieldUser targetUserField = TargetField as SPFieldUser;
                        // Merging only happens when the target holds several users and AppendValue
                        // is set. Otherwise the current user replaces the target's value outright.
                        if (targetUserField.AllowMultipleValues && AppendValue)
                        {
                            try
                            {
                                // The existing target value is read back as a collection. If the
                                // column is empty the cast yields null, and the current user is
                                // assigned as the whole value instead.
                                SPFieldUserValueCollection userValues = TargetListItem[targetUserField.InternalName] as SPFieldUserValueCollection;
                                if (userValues != null)
                                {
                                    SPFieldUserValue userValue = SourceField.GetFieldValue(string.Format("{0};#{1}", spUser.ID, spUser.Name)) as SPFieldUserValue;
                                    if (userValue != null)
                                    {
                                        // Add does not check whether the user is already present,
                                        // so copying twice into the same item lists that user
                                        // twice.
                                        userValues.Add(userValue);
                                        TargetListItem[TargetField.InternalName] = userValues;
                                    }
                                }
                                else
                                {
                                    TargetListItem[TargetField.InternalName] = SourceField.GetFieldValue(string.Format("{0};#{1}", spUser.ID, spUser.Name));
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while merging is traced and swallowed, so Copy
                                // returns normally and the rest of this branch is skipped.
                                ProjectGlobal.GetTraceUtility().WriteTrace(ex);
                            }
                        }
                        else
                        {
                            TargetListItem[TargetField.InternalName] = SourceField.GetFieldValue(string.Format("{0};#{1}", spUser.ID, spUser.Name));
                        }
                    }
                    else
                    {
                        SPFieldUser sourceUserField = SourceField as SPFieldUser;
                        SPFieldUser targetUserField = TargetField as SPFieldUser;
                        // The copy proceeds when FieldUserCanBeSync accepts the field pair or when
                        // the source is the author column. Otherwise nothing is written to this
                        // target.
                        if (FieldUserCanBeSync(sourceUserField, targetUserField) || sourceUserField.InternalName == AuthorColumnName)
                        {
                            if (targetUserField.AllowMultipleValues && AppendValue)
                            {
                                try
                                {
                                    SPFieldUserValueCollection targetValues = TargetListItem[targetUserField.InternalName] as SPFieldUserValueCollection;
                                    if (targetValues != null)
                                    {
                                        if (sourceUserField.AllowMultipleValues)
                                        {
                                            // The source's stored string is parsed by the source
                                            // field into a collection or a single value, matching
                                            // its AllowMultipleValues. Existing target entries
                                            // stay first and source entries follow them, with no
                                            // removal of duplicates.
                                            SPFieldUserValueCollection sourceValues = sourceUserField.GetFieldValue(SourceListItem[sourceUserField.InternalName] as string) as SPFieldUserValueCollection;
                                            if (sourceValues != null)
                                            {
                                                targetValues.AddRange(sourceValues);
                                                TargetListItem[TargetField.InternalName] = targetValues;
                                            }
                                        }
                                        else
                                        {
                                            SPFieldUserValue sourceValue = sourceUserField.GetFieldValue(SourceListItem[sourceUserField.InternalName] as string) as SPFieldUserValue;
                                            if (sourceValue != null)
                                            {
                                                targetValues.Add(sourceValue);
                                                TargetListItem[TargetField.InternalName] = targetValues;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When the target is empty, the raw source value is
                                        // assigned unchanged, just as in the non-append branch
                                        // below.
                                        TargetListItem[TargetField.InternalName] = SourceListItem[sourceUserField.InternalName];
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ProjectGlobal.GetTraceUtility().WriteTrace(ex);
                                }
                            }
                            else
                            {
                                TargetListItem[targetUserField.InternalName] = SourceListItem[sourceUserField.InternalName];
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the display name of the single entry in the source column. A user gives the
        /// user's name; when User is null, the entry is looked up as a web group by LookupId and
        /// the group's name is used. Null, DBNull or a value that is not an SPFieldUserValue yields
        /// an empty string.
        /// </summary>
        private string GetSingleUserValue()
        {
            string result = string.Empty;
            object sourceValue = SourceField.GetFieldValue(SourceListItem[SourceField.InternalName] as string);
            if (sourceValue != null && !(sourceValue is DBNull))
            {
                SPFieldUserValue userValue = sourceValue as SPFieldUserValue;
                if (userValue != null)
                {
                    if (userValue.User != null)
                    {
                        result = userValue.User.Name;
                    }
                    else
                    {
                        SPGroup group = SourceListItem.Web.Groups.GetByID(userValue.LookupId);

                        if (group != null)
                        {
                            result = group.Name;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Joins the display names of every entry with "; ", resolving each one as
        /// GetSingleUserValue does. For example, users A and B followed by group G give "A; B; G".
        /// A missing value or one that is not a collection yields an empty string.
        /// </summary>
        private string GetMutipleUserValue()
        {
            StringBuilder builder = new StringBuilder();
            object sourceValue = SourceField.GetFieldValue(SourceListItem[SourceField.InternalName] as string);
            if (sourceValue != null && !(sourceValue is DBNull))
            {
                SPFieldUserValueCollection userValues = sourceValue as SPFieldUserValueCollection;
                if (userValues != null)
                {
                    bool first = true;
                    foreach (SPFieldUserValue userValue in userValues)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            // The separator is added before the entry is resolved. An entry that
                            // is neither a user nor a found group therefore leaves its separator
                            // behind, as in "A; ; B".
                            builder.Append("; ");
                        }

                        if (userValue.User != null)
                        {
                            builder.Append(userValue.User.Name);
                        }
                        else
                        {
                            SPGroup group = SourceListItem.Web.Groups.GetByID(userValue.LookupId);

                            if (group != null)
                            {
                                builder.Append(group.Name);
                            }
                        }
                    }
                }

            }

            return builder.ToString();
        }

        #endregion Overrided methods

        #region Static methods

        /// <summary>
        /// Accepts only a user source; every other source returns false. Text and Note targets
        /// always accept, Choice and MultiChoice only with FillInChoice, and invalid-typed targets
        /// only when they are the discussion column type. User targets depend on the UserState
        /// comparison below, and any other target type returns false.
        /// </summary>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool result = false;

            if (sourceField.Type == SPFieldType.User)
            {
                switch (targetField.Type)
                {
                    case SPFieldType.Text:
                    case SPFieldType.Note:
                        result = true;
                        break;
                    case SPFieldType.Choice:
                        result = (targetField as SPFieldChoice).FillInChoice;
                        break;
                    case SPFieldType.MultiChoice:
                        result = (targetField as SPFieldMultiChoice).FillInChoice;
                        break;
                    case SPFieldType.User:
                        SPFieldUser sourceUserField = sourceField as SPFieldUser;
                        SPFieldUser targetUserField = targetField as SPFieldUser;
                        UserState sourceUserState = new UserState(sourceUserField);
                        UserState targetUserState = new UserState(targetUserField);

                        // Refused when the source's OnlyUser or SingleValue is lower than the
                        // target's, or when Restriceted differs and the target's is not 0. The
                        // author and editor source columns bypass all three tests. For example, a
                        // source OnlyUser of 0 against a target's 1 gives 0 < 1, so the pair is
                        // refused unless the source is one of those two columns.
                        if ((sourceUserState.OnlyUser < targetUserState.OnlyUser || sourceUserState.SingleValue < targetUserState.SingleValue ||
                            (sourceUserState.Restriceted != targetUserState.Restriceted && targetUserState.Restriceted != 0)) &&
                            sourceField.InternalName != AuthorColumnName && sourceField.InternalName != EditorColumnName) break;

                        result = true;
                        break;
                    case SPFieldType.Invalid:
                        // The discussion column reports Invalid as its type, so it is recognised
                        // by its type string instead.
                        result = targetField.TypeAsString == DiscussionColumnFullName;
                        break;
                    default:
                        break;
                }
            }

            return result;
        }

        #endregion Static methods
    }
}
