/*
 * Pairs an expression's text with the list tags its column references point to. A new instance has
 * empty text and no tag collection, and it prints as its text.
 */
using System;
using System.Xml.Serialization;

namespace ElriFen.SharePoint.WebControls
{
	[Serializable]
	public class ColumnPickerExpressEntity
	{
        public String ExpressText
        {
            get;
            set;
        }

        public ColumnPickerListTagCollection PickerTags
        {
            get;
            set;
        }

		public ColumnPickerExpressEntity()
		{
            this.ExpressText = String.Empty;
            this.PickerTags = null;
		}

		public override string ToString()
		{
			return this.ExpressText;
		}
	}
}
