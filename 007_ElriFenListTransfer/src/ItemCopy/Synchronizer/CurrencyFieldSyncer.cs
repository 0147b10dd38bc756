using Microsoft.SharePoint;
using System;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    #region CurrencyFieldSyncer    
    /// <summary>
    /// FieldSyncer for currency field
    /// </summary>
    public class CurrencyFieldSyncer:FieldSyncer
    {
        /// <summary>
        /// Initializes a FieldSyncer instance
        /// </summary>
        public CurrencyFieldSyncer()
            : base()
        {
        }

        /// <summary>
        /// Initializes a FieldSyncer instance
        /// </summary>
        /// <param name="sourceItem">Source item</param>
        /// <param name="sourceField">Source field</param>
        /// <param name="targetItem">Target item</param>
        /// <param name="targetField">Target field</param>
        public CurrencyFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }              
        /// <summary>
        /// Sync field data
        /// </summary>
        public override void Sync()
        {
            // A null source value returns before any write, so an existing target value is kept
            // rather than cleared.
            if (SourceItem[SourceField.InternalName] == null) return;
            switch(TargetField.Type)
            {
                case SPFieldType.Number:
                    TargetItem[TargetField.InternalName] = Convert.ToDouble(SourceItem[SourceField.InternalName]);
                    break;
                case SPFieldType.Currency:
                    TargetItem[TargetField.InternalName] = Convert.ToDouble(SourceItem[SourceField.InternalName]);
                    break;
                case SPFieldType.Text:  //single line text
                case SPFieldType.Note:  //multiple lines text
                    // Text targets get the formatted display text rather than the number.
                    TargetItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
                    break;
            }                      
        }    
    }
    #endregion
}
