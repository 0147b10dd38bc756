/*
 * Copies a workflow status column into a text-like, choice or discussion target as its display
 * text. CanCopy admits a workflow status source only with Text or Note targets, fill-in Choice or
 * MultiChoice targets, or an invalid-typed target whose type string is DiscussionColumnFullName.
 * Copy writes the status text, wrapped as a one-entry multi-choice value for MultiChoice targets.
 */
namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    using System;

    using Microsoft.SharePoint;

    using ElriFen.ListManagement.BatchEdit;
    using ElriFen.ListManagement.BatchEdit.Model;

    public class WorkflowStatusFieldCopier : FieldCopier
    {
        #region Constructors
        public WorkflowStatusFieldCopier()
            : base()
        {
        }

        public WorkflowStatusFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {

        }

        public WorkflowStatusFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {

        }
        #endregion Constructors

        #region Overrided methods

        public override void Copy()
        {
            // Copy accepts the same targets as CanCopy, including fill-in choice columns.
            if (TargetField.Type == SPFieldType.Text || TargetField.Type == SPFieldType.Note || TargetField.Type == SPFieldType.Choice || TargetField.TypeAsString == DiscussionColumnFullName)
            {
                // GetFieldValueAsText turns the stored status into the text the column displays,
                // so the target receives readable status text.
                TargetListItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceListItem[SourceField.InternalName]);
            }
            else if (TargetField.Type == SPFieldType.MultiChoice)
            {
                // A MultiChoice target needs its delimited multi-choice format, so the status text
                // becomes that value's only entry.
                SPFieldMultiChoiceValue multiChoiceValue = new SPFieldMultiChoiceValue();
                multiChoiceValue.Add(SourceField.GetFieldValueAsText(SourceListItem[SourceField.InternalName]));
                // ToString yields the ";#"-delimited string multi-choice columns store, so a
                // status text S becomes ";#S;#".
                TargetListItem[TargetField.InternalName] = multiChoiceValue.ToString();
            }
        }
        #endregion Overrided methods

        #region Static methods

        /// <summary>
        /// Only a WorkflowStatus source is accepted. Choice targets need FillInChoice because the
        /// status text may not be one of their defined choices, and other target types return
        /// false.
        /// </summary>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool result = false;

            if (sourceField.Type == SPFieldType.WorkflowStatus)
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
                    case SPFieldType.Invalid:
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
