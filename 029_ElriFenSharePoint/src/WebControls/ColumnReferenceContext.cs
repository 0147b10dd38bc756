/*
 * Serializable data describing where column references come from. ColumnPickerListTag names a
 * site, web and list, plus an item and a prefix, and ColumnPickerListTagCollection keeps tags
 * distinct by their text form. Variable describes a named, typed value with a default and a copy
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.SharePoint.WebControls
{
	[Serializable]
	public class ColumnPickerListTagCollection : List<ColumnPickerListTag>
	{
		public ColumnPickerListTagCollection()
		{

		}

		/// <param name="listTag"></param>
		/// <returns></returns>
		public bool Contains(ColumnPickerListTag listTag)
		{
			// Two tags count as the same when their Prefix, SiteID, WebID, ListID and ItemID
			// strings all match; IsQuery is not part of the comparison.
			foreach( var tag in this )
			{
				if( tag.ToString() == listTag.ToString() )
					return true;
			}
			return false;
		}
	}

  [Serializable]
  public class ColumnPickerListTag
  {
    public string SiteID{get;set;}
    public string WebID{get;set;}
    public string ListID{get;set;}
    public int ItemID{get;set;}
    public string Prefix{get;set;}
		/// <summary>
		/// True only when the site, web and list ids are all non-empty; ItemID and Prefix are not
		/// checked.
		/// </summary>
		public bool IsValidate
		{
			get
			{
				return !String.IsNullOrEmpty( SiteID ) &&
				       !String.IsNullOrEmpty( WebID ) &&
				       !String.IsNullOrEmpty( ListID );
			}
		}

    public bool IsQuery{get;set;}

		public ColumnPickerListTag()
		{
			SiteID = string.Empty;
			WebID = string.Empty;
			ListID = string.Empty;
			ItemID = -1; // #760
      Prefix = string.Empty; // #787
		}

    /// <summary>
    /// A freshly built tag prints as ";;;;-1", because every string starts empty and ItemID starts
    /// at -1.
    /// </summary>
    public override string ToString()
    {
      return String.Format("{0};{1};{2};{3};{4}", Prefix, SiteID, WebID, ListID, ItemID.ToString());
    }
	}

	[Serializable]
	public class Variable:ICloneable
	{
		public string Name { get; set; }
		public VariableType VariableType { get; set; }
		public string DefaultValue { get; set; }
		public string Description { get; set; }

		public string VariableTypeAndName
		{
			get
			{
				return ( this.VariableType.ToString() != null && Name != null ) ?
				       string.Format( "{0}_{1}", this.VariableType.ToString(), Name ) :
				       string.Empty;
			}
		}

		/// <summary>
		/// Compares only Name and VariableType; DefaultValue and Description are ignored.
		/// </summary>
		public bool EqualsWith (Variable variable)
		{
			return  Name == variable.Name &&
						  this.VariableType == variable.VariableType;
		}

		#region ICloneable Members

		public object Clone()
		{
			var variable = new Variable(
				)
                {
                    Name = this.Name,
                    VariableType = this.VariableType,
                    DefaultValue = this.DefaultValue,
                    Description = this.Description
                };

			return variable;
		}

		#endregion
	}

}
