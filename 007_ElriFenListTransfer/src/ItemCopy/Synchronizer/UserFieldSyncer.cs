/*
 * Copies a person-field value from a source SharePoint list item to a target item, choosing the
 * path by the target field's type. For a user target it copies the raw value, unless a
 * UserOperation was given through the internal constructor; then each source user is looked up by
 * login name and replaced with the matching target-side value. For text or note targets it writes
 * the source value's edit-form string. Items and fields come from the FieldSyncer base, and Sync
 * only assigns to TargetItem without calling Update, so the caller must save the item.
 */
using Microsoft.SharePoint;
using ElriFen.ListTransfer.Utilities;
using System;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// 使用者欄位Field做同步
    /// </summary>
    public class UserFieldSyncer : FieldSyncer
    {
        /// <summary>
        /// 取得或設定使用者資訊操作類別
        /// </summary>
        private UserOperation userInfoOperation;

        /// <summary>
        /// 初始化<see cref="UserFieldSyncer"/>類別新執行個體
        /// </summary>
        public UserFieldSyncer()
        { }

        /// <summary>
        /// 初始化<see cref="UserFieldSyncer"/>類別新執行個體
        /// </summary>
        /// <param name="sourceItem">來源List項目</param>
        /// <param name="sourceField">來源資料行</param>
        /// <param name="targetItem">目標List項目</param>
        /// <param name="targetField">目標資料行</param>
        public UserFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        { }

        /// <summary>
        /// 初始化<see cref="UserFieldSyncer"/>類別新執行個體
        /// </summary>
        /// <param name="sourceItem">來源List項目</param>
        /// <param name="sourceField">來源資料行</param>
        /// <param name="targetItem">目標List項目</param>
        /// <param name="targetField">目標資料行</param>
        /// <param name="userInfoOperation">使用者資訊操作類別</param>
        internal UserFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField, UserOperation userInfoOperation)
            : this(sourceItem, sourceField, targetItem, targetField)
        {
            // Stays null when either public constructor is used, which makes Sync copy the raw
            // source value instead of looking users up.
            this.userInfoOperation = userInfoOperation;
        }

        /// <summary>
        /// 同步
        /// </summary>
        public override void Sync()
        {
            // Any target type other than User, Text or Note falls through with no change to the
            // target item.
            switch (TargetField.Type)
            {
                case SPFieldType.User:
                    SPFieldUser sourceUserField = SourceField as SPFieldUser;
                    SPFieldUser targetUserField = TargetField as SPFieldUser;
                    // Both fields come from as casts, and nothing is written unless the base
                    // class's FieldUserCanBeSync check accepts this pair.
                    if (FieldUserCanBeSync(sourceUserField, targetUserField))
                    {
                        object sourceValue = SourceItem[sourceUserField.InternalName];

                        if (userInfoOperation != null)
                        {
                            // 設為目標SPFieldUserValue or SPFieldUserValueCollection
                            if (sourceValue != null)
                            {
                                // Re-parses the stored lookup string into a typed value, an
                                // SPFieldUserValue for a single-user field or an
                                // SPFieldUserValueCollection for a multi-user field, which the two
                                // branches below tell apart.
                                sourceValue = sourceUserField.GetFieldValue(sourceValue.ToString());

                                // Single
                                SPFieldUserValue sourceUserFieldValue;
                                SPUser sourceUser;
                                SPFieldUserValue targetUserFieldValue;

                                if (sourceValue is SPFieldUserValue)
                                {
                                    sourceUserFieldValue = (SPFieldUserValue)sourceValue;
                                    sourceUser = sourceUserFieldValue.User;

                                    // A source entry with no SPUser, or a login with no match on
                                    // the target side, leaves the target field as it was rather
                                    // than clearing it.
                                    if (sourceUser != null)
                                    {
                                        // 搜尋目標Site有相同LoginName的使用者
                                        targetUserFieldValue = userInfoOperation.GetFieldUserValue(sourceUser.LoginName);
                                        if (targetUserFieldValue != null)
                                        {
                                            TargetItem[targetUserField.InternalName] = targetUserFieldValue.ToString();
                                        }
                                    }
                                }
                                // Multi
                                else if (sourceValue is SPFieldUserValueCollection)
                                {
                                    var sourceUserFieldValues = (SPFieldUserValueCollection)sourceValue;
                                    var targetUserFieldValueCollection = new SPFieldUserValueCollection();
                                    // Unresolved users are dropped, so if none match, the target
                                    // field is overwritten with an empty collection, unlike the
                                    // single-user case, which leaves the target untouched.
                                    foreach (var fieldUserValue in sourceUserFieldValues)
                                    {
                                        sourceUserFieldValue = fieldUserValue;
                                        sourceUser = sourceUserFieldValue.User;
                                        if (sourceUser != null)
                                        {
                                            targetUserFieldValue = userInfoOperation.GetFieldUserValue(sourceUser.LoginName);
                                            if (targetUserFieldValue != null)
                                            {
                                                targetUserFieldValueCollection.Add(userInfoOperation.GetFieldUserValue(sourceUser.LoginName));
                                            }
                                        }
                                    }

                                    // 設定其成為SPFieldUserValueCollection
                                    TargetItem[targetUserField.InternalName] = targetUserFieldValueCollection;
                                }
                            }
                        }
                        else
                        {
                            // Without a UserOperation the raw value, null included, is copied as
                            // is, so the user IDs it carries are reused on the target unchanged.
                            TargetItem[targetUserField.InternalName] = sourceValue;
                        }
                    }
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    // GetFieldValueForEdit turns the stored user value into its editable text form
                    // so it fits a plain text or note column.
                    TargetItem[TargetField.InternalName] = SourceField.GetFieldValueForEdit(SourceItem[SourceField.InternalName]);
                    break;
            }
        }
    }
}
