/*
 * Base for classes that copy one field's value from a source list item to a target list item. Each
 * subclass implements Sync using the four item and field properties, which are set through the
 * constructor or one by one before Sync runs. The protected helpers serve subclasses.
 * FieldUserCanBeSync compares user-field settings, GetMultipleLineTextFieldType classifies a note
 * field, and GetTargetDateTime moves a date between the two webs' regional time zones.
 */
using System;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.ListTransfer.ItemCopy.Model;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public abstract class FieldSyncer
    {
        private SPField sourceField;

        private SPField targetField;

        private SPListItem sourceItem;

        private SPListItem targetItem;

        public FieldSyncer() { }

        public FieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
        {
            this.SourceItem = sourceItem;
            this.SourceField = sourceField;
            this.TargetItem = targetItem;
            this.TargetField = targetField;
        }

        public SPField SourceField { get { return sourceField; } set { sourceField = value; } }

        public SPField TargetField
        {
            get { return targetField; }
            set { targetField = value; }
        }

        public SPListItem SourceItem
        {
            get { return sourceItem; }
            set { sourceItem = value; }
        }

        public SPListItem TargetItem
        {
            get { return targetItem; }
            set { targetItem = value; }
        }

        public abstract void Sync();

        protected virtual bool FieldUserCanBeSync(SPFieldUser soruceFieldUser, SPFieldUser targetFieldUser)
        {
            UserState sourceUserState = new UserState(soruceFieldUser);
            UserState targetUserState = new UserState(targetFieldUser);

            // These checks compare values computed by UserState. Sync is refused when the source
            // is lower than the target on OnlyUser or SingleValue, or when Restriceted differs and
            // the target's value is not zero.
            if (sourceUserState.OnlyUser < targetUserState.OnlyUser)
            {
                return false;
            }
            if (sourceUserState.SingleValue < targetUserState.SingleValue)
            {
                return false;
            }
            if (sourceUserState.Restriceted != targetUserState.Restriceted && targetUserState.Restriceted != 0)
            {
                return false;
            }
            return true;
        }

        protected virtual MultipleLineTextType GetMultipleLineTextFieldType(SPFieldMultiLineText field)
        {
            // Rich text in Compatible mode maps to RichText, and rich text in any other mode stays
            // EnhancedRichText. Non-rich text is PlainText.
            MultipleLineTextType type = MultipleLineTextType.EnhancedRichText;
            if (field.RichText)
            {
                if (field.RichTextMode == SPRichTextMode.Compatible)
                {
                    type = MultipleLineTextType.RichText;
                }
            }
            else
            {
                type = MultipleLineTextType.PlainText;
            }

            return type;
        }

        protected virtual DateTime GetTargetDateTime(DateTime sourceDateTime)
        {
            DateTime oTargetDate = sourceDateTime;

            SPTimeZone sourceTimeZone = SourceItem.Web.RegionalSettings.TimeZone;
            SPTimeZone targetTimeZone = TargetItem.Web.RegionalSettings.TimeZone;

            // With matching zone ids the value is returned unchanged; otherwise it goes through
            // UTC. Example: 09:00 in a UTC+8 zone becomes 01:00 UTC, then 02:00 in a UTC+1 zone.
            if (sourceTimeZone.ID != targetTimeZone.ID)
            {
                DateTime utc = sourceTimeZone.LocalTimeToUTC(sourceDateTime);
                oTargetDate = targetTimeZone.UTCToLocalTime(utc);
            }

            return oTargetDate;
        }

    }
}
