/*
 * Recognizes the constants Now and Today in a condition, written bare or as "prefix.Name", and
 * turns them into a NowNode or TodayNode tied to a web. CanParse and CreateNodeByFormateName both
 * go through the private ConstantFormater, which strips the prefix and compares names without
 * regard to case. The node then computes its type against the item's parent list and its value
 * against the item itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.SharePoint.ConditionParser.Parsers
{
    /// <summary>
    /// The SharePoint constants of a condition, [Now] and [Today] (or [Prefix.Now] ...), computed for an item's web.
    /// </summary>
    public class SPConstantParser : INodeParser
    {
        private readonly SPListItem item;

        public SPConstantParser(string prefix, SPListItem item)
        {
            this.item = item;
            // NodeFormater is publicly settable, and CanParse and CreateNodeByFormateName both
            // depend on it. Replacing it changes which names this parser accepts.
            NodeFormater = new ConstantFormater(prefix);
        }

        public static List<string> GetDefaultNodeNames()
        {
            return new List<string> { NowNode.ConstantNodeName, TodayNode.ConstantNodeName };
        }

        public PickerItemFormater NodeFormater { get; set; }

        public SPFieldType CalculateType(Node node)
        {
            return node.CalculateType(item.ParentList);
        }

        public object CalculateValue(Node node)
        {
            return node.Calculate(item);
        }

        public bool CanParse(string nodeName)
        {
            return NodeFormater.IsCaptived(nodeName);
        }

        public Node CreateNodeByFormateName(string nodeName, SPWeb currentWeb)
        {
            if (!CanParse(nodeName))
            {
                return null;
            }
            string name = NodeFormater.GetOriginalText(nodeName);
            Node node;
            // Only Now is tested by name, so any other name that passed CanParse becomes a
            // TodayNode. This holds only while GetDefaultNodeNames lists just these two.
            if (name.Equals(NowNode.ConstantNodeName, StringComparison.OrdinalIgnoreCase))
            {
                node = new NowNode();
            }
            else
            {
                node = new TodayNode();
            }
            node.NodeName = name;
            node.CurrentWeb = currentWeb;
            return node;
        }

        private class ConstantFormater : PickerItemFormater
        {
            public ConstantFormater(string prefix)
                : base(prefix)
            {
            }

            public override bool IsCaptived(string text)
            {
                // With prefix "Item", "Item.today" is stripped to "today" and matches Today.
                // "Other.Now" is left whole and matches nothing.
                return GetDefaultNodeNames().Exists(n => n.Equals(GetOriginalText(text), StringComparison.OrdinalIgnoreCase));
            }

            public override string GetOriginalText(string text)
            {
                // The prefix must match with exact case because StartsWith is ordinal, while the
                // constant name after it may be in any case.
                if (!string.IsNullOrEmpty(NodePrefix) && text.StartsWith(NodePrefix + ".", StringComparison.Ordinal))
                {
                    return text.Substring(NodePrefix.Length + 1);
                }
                return text;
            }
        }
    }
}
