/*
 * Copies a multi-choice column into another column of a compatible type. CanCopy accepts exactly
 * the target types that Copy acts on. Multi-choice targets get the raw value, and text, note and
 * file targets go through the base InternalCopy. Choice targets do so only when fill-in is
 * allowed, and Invalid targets only when their type name matches DiscussionColumnFullName. Any
 * other target type is left unchanged.
 */
namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
	using Microsoft.SharePoint;
	using System;

	public class MultiChoiceFieldCopier : FieldCopier
	{
		public MultiChoiceFieldCopier()
		{
		}

		public MultiChoiceFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
			: base(listItem,sourceField, targetField)
		{
		}

		public MultiChoiceFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
			: base(sourceListItem, targetListItem, sourceField, targetField)
		{
		}

		public override void Copy()
		{
			switch (TargetField.Type)
			{
				case SPFieldType.Integer:
				case SPFieldType.DateTime:
				case SPFieldType.Counter:
					break;
				case SPFieldType.Invalid:
					if (TargetField.TypeAsString == DiscussionColumnFullName)
					{
						this.InternalCopy();
					}
					break;
				case SPFieldType.Choice:
					if ((TargetField as SPFieldChoice).FillInChoice)
					{
						this.InternalCopy();
					}
					break;
				case SPFieldType.MultiChoice:
					// Both sides are multi-choice, so the stored value is assigned without
					// conversion.
					TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
					break;
				case SPFieldType.Text:
				case SPFieldType.Note:
				case SPFieldType.File:
					string selectedValue = null;
					try
					{
						// Convert.ToString turns a null value into an empty string. Any conversion
						// exception is swallowed and leaves selectedValue null.
						selectedValue = Convert.ToString(SourceListItem[SourceField.InternalName]);
					}
					catch (Exception)
					{
					}

					// Only file targets reject an empty value, by throwing EmptyFileNameException.
					// Text and note targets still receive it through InternalCopy.
					if (string.IsNullOrEmpty(selectedValue) && TargetField.Type == SPFieldType.File)
					{
						throw new EmptyFileNameException();
					}
					
					this.InternalCopy();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Returns true only for a multi-choice source paired with one of the target types that
		/// Copy writes to.
		/// </summary>
		public static bool CanCopy(SPField sourceField, SPField targetField)
		{
			bool canCopy = false;

			if (sourceField.Type == SPFieldType.MultiChoice)
			{
				switch (targetField.Type)
				{
					case SPFieldType.Integer:
					case SPFieldType.DateTime:
					case SPFieldType.Counter:
						break;
					case SPFieldType.Text:
					case SPFieldType.Note:
					case SPFieldType.MultiChoice:
					case SPFieldType.File:
						canCopy = true;
						break;
					case SPFieldType.Choice:
						canCopy = (targetField as SPFieldChoice).FillInChoice;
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
