/*
 * Copies a moderation-status column of a list item into another column as text. CanCopy decides
 * from the two field types whether a pair is supported. Copy then writes the source field's
 * display text into the target. For a multi-choice target, that text is wrapped as a one-entry
 * value. Copy does not recheck fill-in settings, so callers should consult CanCopy first.
 */
namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
	using Microsoft.SharePoint;
	using Microsoft.SharePoint.Utilities;

	public class ModStatFieldCopier : FieldCopier
	{
		public ModStatFieldCopier()
		{
		}

		public ModStatFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
			: base(listItem,sourceField, targetField)
		{
		}

		public ModStatFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
			: base(sourceListItem, targetListItem, sourceField, targetField)
		{
		}

		public override void Copy()
		{
			// Choice and multi-choice targets pass CanCopy when they allow fill-in values, so the
			// status text is written to them as a fill-in value.
			if (this.TargetField.Type == SPFieldType.Text || this.TargetField.Type == SPFieldType.Note || this.TargetField.Type == SPFieldType.Choice || this.TargetField.TypeAsString == DiscussionColumnFullName)
			{
				TargetListItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceListItem[SourceField.InternalName]);
			}
			else if (this.TargetField.Type == SPFieldType.MultiChoice)
			{
				// A multi-choice column takes an SPFieldMultiChoiceValue, so the status text
				// becomes its single entry.
				SPFieldMultiChoiceValue multiChoiceValue = new SPFieldMultiChoiceValue();
				multiChoiceValue.Add(SourceField.GetFieldValueAsText(SourceListItem[SourceField.InternalName]));
				TargetListItem[TargetField.InternalName] = multiChoiceValue;
			}
		}

		/// <summary>
		/// Returns false unless the source is a moderation-status field. Integer, DateTime, Counter
		/// and any unlisted target type also stay false.
		/// </summary>
		public static bool CanCopy(SPField sourceField, SPField targetField)
		{
			bool canCopy = false;

			if (sourceField.Type == SPFieldType.ModStat)
			{
				switch (targetField.Type)
				{
					case SPFieldType.Integer:
					case SPFieldType.DateTime:
					case SPFieldType.Counter:
						break;
					case SPFieldType.Text:
					case SPFieldType.Note:
						canCopy = true;
						break;
					case SPFieldType.Choice:
						canCopy = (targetField as SPFieldChoice).FillInChoice;
						break;
					case SPFieldType.MultiChoice:
						canCopy = (targetField as SPFieldMultiChoice).FillInChoice;
						break;
					// An Invalid target type qualifies only when its type name string equals
					// DiscussionColumnFullName.
					case SPFieldType.Invalid:
						canCopy = targetField.TypeAsString == DiscussionColumnFullName;
						break;
				}
			}

			return canCopy;
		}
	}
}
