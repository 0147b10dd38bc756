/*
 * Holds one entry of a navigation tree: its identifier, display text, value, icon, kind and child
 * entries. SiteTreeService fills these for webs, lists and folders.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.ListTransfer.Data
{
	internal class TreeNode
	{
		private string _id;

		private string _text;

		private string _value;

		private string _imageUrl;

		private NodeType _type;

		private List<TreeNode> _childNodes;

		/// <summary>
		/// Defaults to true, so a node reports children until a builder finds none it can show and
		/// sets it false.
		/// </summary>
		private bool _containSubNodes = true;

		public string Id
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}

		public string Text
		{
			get
			{
				return this._text;
			}
			set
			{
				this._text = value;
			}
		}

		public string Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

		public string ImageUrl
		{
			get
			{
				return this._imageUrl;
			}
			set
			{
				this._imageUrl = value;
			}
		}

		public NodeType Type
		{
			get
			{
				return this._type;
			}
			set
			{
				this._type = value;
			}
		}

		public bool ContainSubNodes
		{
			get
			{
				return this._containSubNodes;
			}
			set
			{
				this._containSubNodes = value;
			}
		}

		public List<TreeNode> ChildNodes
		{
			get
			{
				// The child list is created on first read, so callers can add to ChildNodes
				// without a null check; there is no setter.
				if (this._childNodes == null)
				{
					this._childNodes = new List<TreeNode>();
				}
				return this._childNodes;
			}
		}
	}
}
