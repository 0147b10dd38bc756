/*
 * Copies a calendar recurrence column between list items. For a recurrence target, Copy moves the
 * recurrence flag together with the recurrence pattern, start and end dates and event type. These
 * are read and written by fixed internal names on both items, and the target gets a new UID if it
 * has none. Other targets go through the base InternalCopy, subject to the same fill-in and
 * type-name checks CanCopy applies. File targets reject an empty value.
 */
namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
	using Microsoft.SharePoint;
	using Microsoft.SharePoint.Utilities;
	using System;

	public class RecurrenceFieldCopier : FieldCopier
	{
		/// <summary>
		/// Fixed internal names of the event columns that travel with a recurrence. They are used
		/// on both items whatever fields were picked as source and target.
		/// </summary>
		private static readonly string StartTimeInternalName = "EventDate";
		private static readonly string EndTimeInternalName = "EndDate";
		private static readonly string RecurrenceDataInternalName = "RecurrenceData";
		private static readonly string EventTypeInternalName = "EventType";
		private static readonly string UIDInternalName = "UID";

		public RecurrenceFieldCopier()
		{
		}

		public RecurrenceFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
			: base(listItem,sourceField, targetField)
		{
		}

		public RecurrenceFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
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
						this.InternalCopy();
					}
					break;
				case SPFieldType.Recurrence:
					TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
					TargetListItem[RecurrenceDataInternalName] = SourceListItem[RecurrenceDataInternalName];
					// Unboxing with (DateTime) throws NullReferenceException when a source date is
					// null, so both dates must be set on the source item.
					TargetListItem[StartTimeInternalName] = (DateTime)SourceListItem[StartTimeInternalName];
					TargetListItem[EndTimeInternalName] = (DateTime)SourceListItem[EndTimeInternalName];
					TargetListItem[EventTypeInternalName] = SourceListItem[EventTypeInternalName];
					// An existing UID on the target is kept, and only a missing one gets a fresh
					// Guid.
					if (TargetListItem[UIDInternalName] == null)
					{
						TargetListItem[UIDInternalName] = Guid.NewGuid();
					}
					break;
				case SPFieldType.Text:
				case SPFieldType.Note:
					this.InternalCopy();
					break;
				case SPFieldType.File:
					string selectedValue = null;
					try
					{
						// A null value becomes an empty string, and a conversion error leaves
						// null. Either way a file target then throws EmptyFileNameException.
						selectedValue = Convert.ToString(SourceListItem[SourceField.InternalName]);
					}
					catch (Exception)
					{
					}

					if (string.IsNullOrEmpty(selectedValue))
					{
						throw new EmptyFileNameException();
					}

					this.InternalCopy();
					break;
				case SPFieldType.Choice:
					if ((TargetField as SPFieldChoice).FillInChoice)
					{
						this.InternalCopy();
					}
					break;
				case SPFieldType.MultiChoice:
					if ((TargetField as SPFieldMultiChoice).FillInChoice)
					{
						this.InternalCopy();
					}
					break;
			}
		}

		/// <summary>
		/// Returns true only for a recurrence source. Choice targets need fill-in, and Invalid
		/// targets need the DiscussionColumnFullName type name.
		/// </summary>
		public static bool CanCopy(SPField sourceField, SPField targetField)
		{
			bool canCopy = false;

			if (sourceField.Type == SPFieldType.Recurrence)
			{
				switch (targetField.Type)
				{
					case SPFieldType.Text:
					case SPFieldType.Note:
					case SPFieldType.File:
					case SPFieldType.Recurrence:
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
				}
			}

			return canCopy;
		}
	}
}
