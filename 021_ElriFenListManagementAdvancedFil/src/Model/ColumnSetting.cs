/*
 * Describes one filterable column as stored in the saved configuration and bound to the
 * configuration page; two instances are equal whenever their internal names match, whatever their
 * other values.
 */
using System;
using System.Web;
using System.Xml.Serialization;

namespace ElriFen.ListManagement.AdvancedFilter.Model
{
	[Serializable]
	public class ColumnSetting
	{
		/// <summary>
		/// SPField internal name
		/// </summary>
		public string InternalName { get; set; }

		/// <summary>
		/// SPField display name
		/// </summary>
		[XmlIgnore]
		public string DisplayName { get; set; }

		/// <summary>
		/// SPField display type
		/// </summary>
		public string ColumnType { get; set; }

		/// <summary>
		/// Display name for end users
		/// </summary>
		public string CustomName { get; set; }

		/// <summary>
		/// Display position
		/// </summary>
		public int Position { get; set; }

		public override bool Equals(object obj)
		{
			if ((obj == null) || !(obj is ColumnSetting))
				return false;
			return InternalName == (obj as ColumnSetting).InternalName;
		}

		public override int GetHashCode()
		{
			// Hashes only InternalName, to stay consistent with Equals.
			return InternalName.GetHashCode();
		}
	}
}
