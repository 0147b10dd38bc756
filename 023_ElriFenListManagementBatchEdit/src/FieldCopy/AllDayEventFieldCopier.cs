/*
 * Copies the value of an all-day-event field on a list item into a target field, and the target
 * field's type decides how the value is written. CanCopy is a static check of which target types
 * accept such a source. Copy does the write for the item pair set up through the base
 * constructors: the one-item constructor takes a single list item, and the other takes separate
 * source and target items. Text-like and discussion targets go through the base InternalCopy,
 * while Boolean and all-day-event targets take the raw value.
 */
namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    using System;
    using Microsoft.SharePoint;
    public class AllDayEventFieldCopier : FieldCopier
    {
        /// <summary>
        /// Internal names of the start and end time fields that travel with an all-day-event flag;
        /// Copy reads and writes both directly on the items.
        /// </summary>
        private static readonly string StartTimeInternalName = "EventDate";
        private static readonly string EndTimeInternalName = "EndDate";

        public AllDayEventFieldCopier()
        {
        }

        public AllDayEventFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        public AllDayEventFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }

        public override void Copy()
        {
            switch (TargetField.Type)
            {
                case SPFieldType.Text:
                case SPFieldType.Note:
                case SPFieldType.Choice:
                case SPFieldType.MultiChoice:
                    InternalCopy();
                    break;
                case SPFieldType.File:
                    // Check whether it is the empty file name.
                    string fileName = null;
                    // A failure to read or convert the value is swallowed here, which leaves
                    // fileName null so it is treated the same as an empty name below.
                    try
                    {
                        fileName = Convert.ToString(SourceListItem[SourceField.InternalName]);
                    }
                    catch (Exception)
                    {
                    }

                    if (string.IsNullOrEmpty(fileName))
                    {
                        throw new EmptyFileNameException();
                    }
                    else
                    {
                        InternalCopy();
                    }
                    break;
                case SPFieldType.Boolean:
                    TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
                    break;
                // The flag is copied together with the start and end times so the target item
                // keeps the same event span; unboxing to DateTime throws if either source time is
                // null.
                case SPFieldType.AllDayEvent:
                    TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
                    TargetListItem[StartTimeInternalName] = (DateTime)SourceListItem[StartTimeInternalName];
                    TargetListItem[EndTimeInternalName] = (DateTime)SourceListItem[EndTimeInternalName];
                    break;
                // Invalid covers custom field types; only the one whose type string equals
                // DiscussionColumnFullName is copied, and any other is left untouched.
                case SPFieldType.Invalid:
                    if (TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        InternalCopy();
                    }
                    break;
            }
        }

        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool canCopy = false;

            if (sourceField.Type == SPFieldType.AllDayEvent)
            {
                switch (targetField.Type)
                {
                    case SPFieldType.Text:
                    case SPFieldType.Note:
                    case SPFieldType.File:
                    case SPFieldType.AllDayEvent:
                        canCopy = true;
                        break;
                    // A choice target accepts values outside its own list only when fill-in
                    // choices are allowed, so that flag decides the result.
                    case SPFieldType.Choice:
                        canCopy = ((SPFieldChoice)targetField).FillInChoice;
                        break;
                    case SPFieldType.MultiChoice:
                        canCopy = ((SPFieldMultiChoice)targetField).FillInChoice;
                        break;
                    case SPFieldType.Invalid:
                        canCopy = targetField.TypeAsString == DiscussionColumnFullName;
                        break;
                }
            }

            return canCopy;
        }
    }
}
