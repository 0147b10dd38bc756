/*
 * Keeps picker groups under unique names. Adding a group whose name is already taken renames it
 * with a numeric suffix and rewrites the prefixes of its column items, so their text and value
 * stay distinct from the earlier group's. Contains, IndexOf and Remove match groups by GroupName.
 * GetDataSourceListTags walks every column item to build one tag per distinct prefix, site, web
 * and list, carrying the group's IsQuery flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;


namespace ElriFen.SharePoint.WebControls
{
	public class PickerItemGroupCollection : IList<PickerItemGroup>
	{
		IList<PickerItemGroup> groupItems;

		public PickerItemGroupCollection()
		{
			this.groupItems = new List<PickerItemGroup>();
		}

		public void Add( PickerItemGroup group )
		{
			this.AddGroup( group );
		}

		/// <summary>
		/// Returns 0 when this exact object is already held or when its name is free; otherwise it
		/// appends the lowest free number. For example, with "Items" and "Items_1" taken, the group
		/// becomes "Items_2" and 2 is returned.
		/// </summary>
		private int CalculateNewGroup ( PickerItemGroup group )
		{
			// 先找看看有沒有參考對象
			foreach ( var g in this.groupItems )
			{
				if ( Object.ReferenceEquals ( g, group ) )
					return 0;
			}

			// 計算有沒有重複的名稱，有的話就自動給予新的 Prefix
			int groupIndx = 0;
			string newGroupName = group.GroupName;
			while ( this.ContainGroupName ( newGroupName ) )
			{
				groupIndx++;
				newGroupName = String.Format ( "{0}_{1}", group.GroupName, groupIndx.ToString() );
			}
			group.GroupName = newGroupName;
			return groupIndx;
		}

		/// <summary>
		/// 自動加入 Group，若發現有相同的 Group，自動修改這個 Group 要使用的 Prefix Item。
		/// </summary>
		/// <param name="group"></param>
		private void AddGroup( PickerItemGroup group )
		{
			// An index above 0 means the group was renamed, so its column item prefixes must
			// change to match.
			int index = CalculateNewGroup ( group );
			if ( index > 0 )
			{
				// 更改 Prefix ...
				foreach ( PickerItem item in group )
				{
					if ( !String.IsNullOrEmpty ( item.Prefix ) && item is ColumnPickerItem )
					{
						// The original prefix is recovered first, so the new prefix is always
						// built from the base prefix plus this index.
						string prefix = ColumnPickerItemFormater.GetOriginalPrefix ( item.Prefix );
						item.Prefix =
							String.Format( "{0}_{1}", prefix, index.ToString() );

						// Only the first occurrence of the prefix is replaced, by splitting into
						// at most two parts and joining with the new prefix. For example, text
						// "A:Title" with prefix "A" and index 1 becomes "A_1:Title"; text without
						// the prefix stays unchanged.
						string[] text = item.Text.Split ( new string[] { prefix }, 2, StringSplitOptions.None );
						string[] value = item.Value.Split ( new string[] { prefix }, 2, StringSplitOptions.None );

						item.Text = String.Join ( item.Prefix, text );
						item.Value = String.Join ( item.Prefix, value );
					}
				}
			}
			this.groupItems.Add ( group );
		}

		public bool ContainGroupName ( string groupName )
		{
			foreach ( var group in this.groupItems )
			{
				if ( group.GroupName == groupName )
					return true;
			}
			return false;
		}

    #region IList<PickerItemGroup> 成員

    public bool Contains(PickerItemGroup group)
    {
      return ContainGroupName (group.GroupName);
    }

    #endregion

		#region IList<PickerItemGroup> Members

		public void Clear()
		{
			this.groupItems.Clear();
		}

		public void CopyTo( PickerItemGroup[] array, int arrayIndex )
		{
			this.groupItems.CopyTo( array, arrayIndex );
		}

		/// <summary>
		/// Unlike Add, Insert does not rename: a group whose name is already present is skipped
		/// without error.
		/// </summary>
		public void Insert( int index, PickerItemGroup item )
		{
			if( this.Contains( item ) == false )
				this.groupItems.Insert( index, item );
		}

		/// <summary>
		/// Returns false without touching the list when no group has this name.
		/// </summary>
		public bool Remove( PickerItemGroup group )
		{
			return this.Contains( group ) ? this.groupItems.Remove( group ) : false;
		}

		public void RemoveAt( int index )
		{
			this.groupItems.RemoveAt( index );
		}

		public int IndexOf( PickerItemGroup group )
		{
			int indx = 0;
			foreach( PickerItemGroup g in this.groupItems )
			{
				if( g.GroupName == group.GroupName )
					return indx;
				indx++;
			}
			return -1;
		}

		#endregion

		#region IEnumerable<PickerItemGroup> Members

		public IEnumerator<PickerItemGroup> GetEnumerator()
		{
			return this.groupItems.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		public ColumnPickerListTagCollection GetDataSourceListTags()
		{
			ColumnPickerListTagCollection columnPickerListTags = new ColumnPickerListTagCollection();

			foreach( var group in this.groupItems )
			{
				foreach( var item in group )
				{
					if( !string.IsNullOrEmpty( item.Prefix ) && item is ColumnPickerItem )
					{
						var colorItem = item as ColumnPickerItem;
						ColumnPickerListTag colTag = new ColumnPickerListTag();

						// Tags store the original prefix, so groups renamed on add still map back
						// to the same base prefix.
						colTag.Prefix = ColumnPickerItemFormater.GetOriginalPrefix( colorItem.Prefix );
						colTag.SiteID = colorItem.SiteID;
						colTag.WebID = colorItem.WebID;
						colTag.ListID = colorItem.ListID;
            colTag.IsQuery = group.IsQuery;

						if ( !columnPickerListTags.Contains( colTag ) )
							columnPickerListTags.Add( colTag );
					}
				}
			}
			return columnPickerListTags;
		}

		#region IList<PickerItemGroup> Members


		public int Count
		{
			get { return this.groupItems.Count; }
		}

		public bool IsReadOnly
		{
			get { return this.groupItems.IsReadOnly; }
		}

		/// <summary>
		/// Out-of-range indexes return null on get and are ignored on set, instead of throwing.
		/// </summary>
		public PickerItemGroup this[int index]
		{
			get
			{
				return this.groupItems.Count > index && index >= 0 ?
					this.groupItems[index] : null;
			}
			set
			{
				if( this.groupItems.Count > index &&
					index >= 0 )
					this.groupItems[index] = value;
			}
		}

		#endregion

	}
}
