namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
	using Microsoft.SharePoint;
	using Microsoft.SharePoint.Utilities;
	using System;

	public class NumberFieldCopier : FieldCopier
	{
		public NumberFieldCopier()
		{
		}

		public NumberFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
			: base(listItem, sourceField, targetField)
		{
		}
		
		public NumberFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
			: base(sourceListItem, targetListItem, sourceField, targetField)
		{
		}

		public override void Copy()
		{
			switch (TargetField.Type)
			{
				case SPFieldType.Invalid:
					if (TargetField.TypeAsString == DiscussionColumnFullName)
					{
						TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName] == null ? null : SPFieldNumber.GetFieldValueAsText(Convert.ToDouble(SourceListItem[SourceField.InternalName]), TargetListItem.ParentList.ParentWeb.UICulture, false, SPNumberFormatTypes.Automatic);
					}
					break;
				case SPFieldType.Number:
					// The (object) cast gives the conditional a type shared with null. The double
					// is stored as is, without culture formatting.
					TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName] == null ? null : (object)Convert.ToDouble(SourceListItem[SourceField.InternalName]);
					break;
				case SPFieldType.Text:
				case SPFieldType.Note:
					TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName] == null ? null : SPFieldNumber.GetFieldValueAsText(Convert.ToDouble(SourceListItem[SourceField.InternalName]), TargetListItem.ParentList.ParentWeb.UICulture, false, SPNumberFormatTypes.Automatic);
					break;
				case SPFieldType.File:
					string selectedValue = null;
					try
					{
						selectedValue = SourceListItem[SourceField.InternalName] == null ? null : SPFieldNumber.GetFieldValueAsText(Convert.ToDouble(SourceListItem[SourceField.InternalName]), TargetListItem.ParentList.ParentWeb.UICulture, false, SPNumberFormatTypes.Automatic);
					}
					catch (Exception)
					{
					}

					// Unlike the other cases, a missing value is not written as null for a file
					// target; EmptyFileNameException is thrown instead.
					if (string.IsNullOrEmpty(selectedValue))
					{
						throw new EmptyFileNameException();
					}

					// Recomputes the same text that selectedValue already holds for this value and
					// culture.
					TargetListItem[TargetField.InternalName] = SPFieldNumber.GetFieldValueAsText(Convert.ToDouble(SourceListItem[SourceField.InternalName]), TargetListItem.ParentList.ParentWeb.UICulture, false, SPNumberFormatTypes.Automatic);
					break;
				case SPFieldType.Choice:
					// Without fill-in, the choice target is left unchanged.
					if ((TargetField as SPFieldChoice).FillInChoice)
					{
						TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName] == null ? null : SPFieldNumber.GetFieldValueAsText(Convert.ToDouble(SourceListItem[SourceField.InternalName]), TargetListItem.ParentList.ParentWeb.UICulture, false, SPNumberFormatTypes.Automatic);
					}
					break;
				case SPFieldType.MultiChoice:
					if ((TargetField as SPFieldMultiChoice).FillInChoice)
					{
						TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName] == null ? null : SPFieldNumber.GetFieldValueAsText(Convert.ToDouble(SourceListItem[SourceField.InternalName]), TargetListItem.ParentList.ParentWeb.UICulture, false, SPNumberFormatTypes.Automatic);
					}
					break;
			}
		}

		/// <summary>
		/// Only number sources qualify. Number, text, note and file targets always do, and choice
		/// or multi-choice targets only with fill-in enabled.
		/// </summary>
		public static bool CanCopy(SPField sourceField, SPField targetField)
		{
			bool canCopy = false;

			if (sourceField.Type == SPFieldType.Number)
			{
				switch (targetField.Type)
				{
					case SPFieldType.Number:
					case SPFieldType.Text:
					case SPFieldType.Note:
					case SPFieldType.File:
						canCopy = true;
						break;
					case SPFieldType.Choice:
						canCopy = (targetField as SPFieldChoice).FillInChoice;
						break;
					case SPFieldType.MultiChoice:
						canCopy = (targetField as SPFieldMultiChoice).FillInChoice;
						break;
					case SPFieldType.Invalid:
						canCopy = targetField.TypeAsString == DiscussionColumnFullName;
						break;
					default:
						break;
				}
			}
			return canCopy;
		}
	}
}
