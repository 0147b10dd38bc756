/*
 * A serializable condition holding its category, basic and advanced content, picker list tags and
 * reference tags. CheckBadReference asks each reference tag to validate itself against a context
 * and returns the ones that fail.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.SharePoint.WebControls
{
	[Serializable]
	public class Condition : IInterpretable
	{
		private ConditionCategory category;
		private string content;
		private string advancedContent;
		private ColumnPickerListTagCollection pickerListTags;
        public ReferenceTagCollection ReferenceTags { get; set; }
	
		public ConditionCategory Category
		{
			get
			{
				return category;
			}
			set
			{
				category = value;
			}
		}
		
		public string Content
		{
			get
			{
				return content;
			}
			set
			{
				content = value;
			}
		}

		public string AdvancedContent
		{
			get
			{
				return advancedContent;
			}
			set
			{
				advancedContent = value;
			}
		}

		public ColumnPickerListTagCollection PickerTags
		{
			get
			{
				return pickerListTags;
			}
			set
			{
				pickerListTags = value;
			}
		}

        public List<ReferenceTag> CheckBadReference(ReferenceContext context)
        {
            List<ReferenceTag> tags = new List<ReferenceTag>();

            // ReferenceTags must be set. An exception from a tag's IsValid, such as
            // ColumnReferenceTag's missing-id check, stops the scan and propagates; when all tags
            // are valid the list is empty.
            foreach (var tag in ReferenceTags)
            {
                if (!tag.IsValid(context))
                {
                    tags.Add(tag);
                }
            }
            return tags;
        }
	}
}
