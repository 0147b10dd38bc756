/*
 * Holds the parsers that turn names found in an expression into Node objects, and supplies each
 * node's type and value from SharePoint list fields. NodeParserCollection keeps at most one parser
 * per formatter. In CreateNode it asks each parser, in insertion order, whether it can parse a
 * name, and hands the first match its CurrentWeb. FieldNodeParser resolves names against the
 * fields of its list and reads values from its current item, so Item must be set first, directly
 * or through SetQueryFieldParserItem or SetNoQueryFieldParserItem, before CalculateValue runs.
 * FieldRegexParser overrides value calculation to return display text, with optional rich-text
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

using ElriFen.SharePoint.WebControls;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// Duplicates are judged by NodeFormater rather than by parser identity. Add, Insert and the
    /// index setter throw DuplicateWaitObjectException when a parser with the same formatter is
    /// already held.
    /// </summary>
    public class NodeParserCollection : IList<INodeParser>
    {
        IList<INodeParser> nodeParsers;

        public NodeParserCollection(SPWeb currentWeb)
        {
            nodeParsers = new List<INodeParser>();
            // Stored only to be passed to each node that CreateNode builds.
            CurrentWeb = currentWeb;
        }

        public SPWeb CurrentWeb { get; set; }

        #region IList<INodeParser> 成員

        public void Add(INodeParser item)
        {
            if( !this.Contains(item) )
                this.nodeParsers.Add(item);
            else
                throw new DuplicateWaitObjectException();
        }

        public void Clear()
        {
            this.nodeParsers.Clear();
        }

        /// <summary>
        /// Matches on the formatter with the == operator, not on the parser itself, so a different
        /// parser object that shares a formatter counts as present.
        /// </summary>
        public bool Contains(INodeParser item)
        {
            foreach( var n in this.nodeParsers )
            {
                if( n.NodeFormater == item.NodeFormater )
                    return true;
            }
            return false;
        }

        public void CopyTo(INodeParser[] array, int arrayIndex)
        {
            this.nodeParsers.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return this.nodeParsers.Count; }
        }

        public bool IsReadOnly
        {
            get { return this.nodeParsers.IsReadOnly; }
        }

        /// <summary>
        /// Removes the first parser whose formatter Equals the item's formatter. Only when none
        /// matches does it fall back to removing the item by the list's own equality.
        /// </summary>
        public bool Remove(INodeParser item)
        {
            for(int i = 0; i < this.Count; i++)
            {
                if( this[i].NodeFormater.Equals(item.NodeFormater) )
                {
                    this.nodeParsers.RemoveAt(i);
                    return true;
                }
            }
            return this.nodeParsers.Remove(item);
        }

        #endregion

        #region IEnumerable<INodeParser> 成員

        public IEnumerator<INodeParser> GetEnumerator()
        {
            return this.nodeParsers.GetEnumerator();
        }

        #endregion

        #region IEnumerable 成員

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)this.nodeParsers).GetEnumerator();
        }

        #endregion

        #region IList<INodeParser> 成員

        /// <summary>
        /// The index is found by formatter, so it may point at a different parser object than item;
        /// returns -1 when no formatter matches.
        /// </summary>
        public int IndexOf(INodeParser item)
        {
            for(int i = 0; i < nodeParsers.Count; i++)
            {
                INodeParser parser = nodeParsers[i];
                if( parser.NodeFormater.Equals(item.NodeFormater) )
                    return i;
            }
            return -1;
        }

        public void Insert(int index, INodeParser item)
        {
            if( !Contains(item) )
                nodeParsers.Insert(index, item);
            else
                throw new DuplicateWaitObjectException();
        }

        public void RemoveAt(int index)
        {
            nodeParsers.RemoveAt(index);
        }

        public INodeParser this[int index]
        {
            get
            {
                return nodeParsers[index];
            }
            set
            {
                // The duplicate check also sees the parser already at index, so assigning a parser
                // with the same formatter into its own slot throws.
                if( !Contains(value) )
                    nodeParsers[index] = value;
                else
                    throw new DuplicateWaitObjectException();
            }
        }

        /// <summary>
        /// Finds the first field parser for the item's list whose IsQuery is true and points it at
        /// the item, which also resets its List to the item's parent list, then returns it. When no
        /// parser matches it returns null and leaves every parser unchanged.
        /// </summary>
        public FieldNodeParser SetQueryFieldParserItem(SPListItem item)
        {
            foreach(var parser in this.nodeParsers)
            {
                if( parser is FieldNodeParser &&
                    item.ParentList.ID == ( parser as FieldNodeParser ).List.ID &&
                    ( parser as FieldNodeParser ).IsQuery )
                {
                    ( parser as FieldNodeParser ).Item = item;
                    return parser as FieldNodeParser;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as SetQueryFieldParserItem, but it picks the parser whose IsQuery is false.
        /// </summary>
        public FieldNodeParser SetNoQueryFieldParserItem(SPListItem item)
        {
            foreach(var parser in this.nodeParsers)
            {
                if( parser is FieldNodeParser &&
                    item.ParentList.ID == ( parser as FieldNodeParser ).List.ID &&
                    ( parser as FieldNodeParser ).IsQuery == false )
                {
                    ( parser as FieldNodeParser ).Item = item;
                    return parser as FieldNodeParser;
                }
            }
            return null;
        }

        /// <summary>
        /// A field parser with no current item is taken as the one that supplies the query list.
        /// The first such parser wins, and null comes back if every field parser already has an
        /// item.
        /// </summary>
        public SPList GetQueryList()
        {
            foreach(var parser in this.nodeParsers)
            {
                if( parser is FieldNodeParser && ( parser as FieldNodeParser ).Item == null )
                {
                    return ( parser as FieldNodeParser ).List;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up by formatter using Equals and returns null instead of throwing when nothing
        /// matches.
        /// </summary>
        public INodeParser this[PickerItemFormater formatter]
        {
            get
            {
                foreach(var parser in this.nodeParsers)
                {
                    if( parser.NodeFormater.Equals(formatter) )
                    {
                        return parser;
                    }
                }
                return null;
            }
        }

        #endregion

        #region INodeParser 成員

        public INodeParser GetParser(PickerItemFormater formatter)
        {
            return this[formatter];
        }

        /// <summary>
        /// Order matters: the first parser whose CanParse accepts the name builds the node, so
        /// earlier-added parsers win when formatters overlap. Null means no parser claimed the
        /// name.
        /// </summary>
        public Node CreateNode(string nodeName)
        {
            foreach(var nodeParser in this.nodeParsers)
            {
                if( nodeParser.CanParse(nodeName) )
                    return nodeParser.CreateNodeByFormateName(nodeName, this.CurrentWeb);
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Resolves node names against the fields of one list and reads node values from one item of
    /// that list; IsQuery defaults to true.
    /// </summary>
    public class FieldNodeParser : INodeParser
    {
        SPList list;
        SPListItem item;
        bool isQuery = true;

        public SPList List
        {
            get { return this.list; }
        }

        public SPListItem Item
        {
            get { return this.item; }
            set
            {
                this.item = value;
                // Setting null keeps the previous list, so a parser built from a list still knows
                // its fields after its item is cleared.
                this.list = (this.item != null) ? this.item.ParentList : this.list;
            }
        }

        public bool IsQuery
        {
            get { return this.isQuery; }
            set { this.isQuery = value; }
        }

        public FieldNodeParser(SPList parseList, ColumnPickerItemFormater formater)
        {
            this.list = parseList;
            this.NodeFormater = formater;
        }

        public FieldNodeParser(SPListItem parseItem, ColumnPickerItemFormater formater)
        {
            this.item = parseItem;
            // A null item leaves List null until CanParse or the Item setter fills it in.
            if( item != null )
                this.list = item.ParentList;
            this.NodeFormater = formater;
        }

        #region INodeParser 成員

        /// <summary>
        /// Throws FieldNotFoundException, rather than returning a type, when the name matches no
        /// field of List.
        /// </summary>
        public virtual SPFieldType CalculateType(Node node)
        {
            SPField field = FieldUtility.GetRelatedField(List, node.NodeName);

            if( field == null )
                throw new FieldNotFoundException(node.NodeName);

            return FieldNode.GetFieldType(field);
        }

        /// <summary>
        /// Reads the raw value from Item, then converts it by field type so expressions compute on
        /// text. For example, a Text value is stripped to plain text with no length limit
        /// (int.MaxValue), and a null Text value becomes an empty string. Item must be set first,
        /// since it supplies the value and, for several types, the web.
        /// </summary>
        public virtual object CalculateValue(Node node)
        {
            SPField field = FieldUtility.GetRelatedField(List, node.NodeName);
            object value = FieldUtility.GetRelatedValue(Item, node.NodeName);

            // Handles [Calculated Field(yes/no)]
            if( field.Type == SPFieldType.Calculated )
            {
                value = ElriFen.SharePoint.ExpressionParser.FieldNode.GetCalculatedValue(field as SPFieldCalculated, value);
            }
            // Moderation status, should return text value to expression as computing value.
            else if( field.Type == SPFieldType.ModStat )
            {
                value = field.GetFieldValueAsText(value);
            }
            // Single line of text may contain line-break and other mark-up, should strip.
            else if( field.Type == SPFieldType.Text )
            {
                value = ( value == null ) ? string.Empty : SPHttpUtility.ConvertSimpleHtmlToText(value.ToString(), int.MaxValue);
            }
            // Multiple choice - return text value
            else if( field.Type == SPFieldType.MultiChoice )
            {
                value = FieldUtility.GetSingleTextValue(this.Item.Web, SPFieldType.MultiChoice, value);
            }
            // Workflow status - use display value
            else if( field.Type == SPFieldType.WorkflowStatus )
            {
                value = FieldUtility.GetDisplayValue(item, field);
            }
            // Lookup - return text value
            else if( field.Type == SPFieldType.Lookup )
            {
                value = FieldUtility.GetSingleTextValue(this.Item.Web, SPFieldType.Lookup, value);
            }

            // If the value is date-time, we may need to consider regionsal setting.
            if( value is DateTime )
                value = FieldUtility.GetWebLocalDateTime(Item, field, (DateTime)value);

            return value;
        }

        public PickerItemFormater NodeFormater
        {
            get;
            set;
        }

        /// <summary>
        /// Makes two checks: the formatter must recognise the name's markup, and the name with that
        /// markup removed must match a field of List. A parser built from an item gets its List
        /// filled in here on first use.
        /// </summary>
        public bool CanParse(string nodeName)
        {
            if( this.NodeFormater.IsCaptived(nodeName) )
            {
                if( this.List == null && this.Item != null )
                    this.list = this.item.ParentList;

                if( this.List != null )
                {
                    string originalNodeName = this.NodeFormater.GetOriginalText(nodeName);
                    if( FieldUtility.GetRelatedField(this.List, originalNodeName) != null )
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Create node-object from here.
        /// </summary>
        public virtual Node CreateNodeByFormateName(string nodeName, SPWeb currentWeb)
        {
            // Re-runs CanParse so a node is built only for names this parser accepts; the node
            // gets the stripped field name, not the formatted one.
            if(this.CanParse(nodeName))
            {
                string originalNodeName = this.NodeFormater.GetOriginalText(nodeName);
                return new FieldNode(originalNodeName, this, currentWeb);
            }
            return null;
        }

        #endregion
    }

    #region FieldRegexParser

    /// <summary>
    /// Returns display text for fields instead of the typed values the base class computes. Names
    /// that match no field come back unchanged as their own text.
    /// </summary>
    public class FieldRegexParser:FieldNodeParser
    {
        /// <param name="value"></param>
        /// <returns></returns>
        public delegate string ConvertRichText(string value);
        /// <summary>
        /// Left null unless set, in which case multi-line text fields return their display text
        /// without conversion.
        /// </summary>
        private ConvertRichText richTextConverter;

        /// <param name="parseItem"></param>
        /// <param name="formater"></param>
        public FieldRegexParser(SPListItem parseItem, ColumnPickerItemFormater formater)
            : base(parseItem, formater)
        { }

        /// <summary>
        /// Specifies the converter to convert rich text.
        /// </summary>
        public ConvertRichText RichTextConverter
        {
            get { return this.richTextConverter; }
            set { this.richTextConverter = value; }
        }

        /// <summary>
        /// Checks run in order: User fields join all user text values with commas, multi-line text
        /// goes through the converter when one is set, Lookup returns its single text value, and
        /// any other type returns the display text.
        /// </summary>
        public override object CalculateValue(Node node)
        {
            SPField field = FieldUtility.GetRelatedField(List, node.NodeName);
            if( field != null )
            {
                var rawValue = FieldUtility.GetRelatedValue(this.Item, node.NodeName);
                // Display text is computed up front, even for the types below that return
                // something else.
                var texts = FieldUtility.GetDisplayValue(this.Item, field, rawValue);

                #region for User

                if( field.Type == SPFieldType.User )
                    return string.Join(",", FieldUtility.GetMultiTextValues(this.Item.Web, field.Type, rawValue).ToArray());

                #endregion

                #region for rich-text convert

                if( field is SPFieldMultiLineText && this.RichTextConverter != null )
                    return this.RichTextConverter(texts);

                #endregion

                #region for lookup field

                if( field.Type == SPFieldType.Lookup )
                    return FieldUtility.GetSingleTextValue(this.Item.Web, field.Type, rawValue);

                #endregion

                return texts;
            }
            else
                return node.NodeName;
        }
    }

    #endregion
}
