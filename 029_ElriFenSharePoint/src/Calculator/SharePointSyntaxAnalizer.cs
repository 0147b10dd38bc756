/*
 * Builds an ExpressionTree from condition text. If the parsers have no web, it takes the context's
 * web; it gives every FieldParser a column formatter built from the configuration's keywords; it
 * parses the text and attaches the context item when that item is a list item. It then walks the
 * parsed tree and rejects any function the configuration has not registered. Analysis changes the
 * shared NodeParserCollection in place, so the web and formatters it sets remain on those parsers
 * after the call.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.Core.Calculator;
using ElriFen.SharePoint.ConditionParser.Parsers;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.SharePoint.Calculator
{
    /// <summary>
    /// Parses a condition with 029's expression parser: the names in brackets through the node parsers (their
    /// columns and constants formatted with the configuration's keywords), on the context's web and item.
    /// A function that the configuration does not allow is an unknown symbol.
    /// </summary>
    public class SharePointSyntaxAnalizer
    {
        private readonly string text;
        private readonly AnalizerConfiguration configuration;
        private readonly ElriFen.SharePoint.ExpressionParser.NodeParserCollection nodeParsers;
        private readonly CalculatorContext context;

        public SharePointSyntaxAnalizer(string text, AnalizerConfiguration configuration,
            ElriFen.SharePoint.ExpressionParser.NodeParserCollection nodeParsers, CalculatorContext context)
        {
            this.text = text;
            this.configuration = configuration;
            this.nodeParsers = nodeParsers;
            this.context = context;
        }

        public ExpressionTree Analysis()
        {
            // The web is filled in only when missing, so a web the caller set beforehand wins over
            // the context's.
            if (nodeParsers.CurrentWeb == null)
            {
                nodeParsers.CurrentWeb = context.Web;
            }
            foreach (INodeParser parser in nodeParsers)
            {
                FieldParser fieldParser = parser as FieldParser;
                if (fieldParser != null)
                {
                    // Replaces whatever formatter the FieldParser had, so column names are read
                    // with the configuration's keywords.
                    fieldParser.NodeFormater = new ColumnPickerItemFormater(fieldParser.Prefix, configuration.KeyWords);
                }
            }

            Expression expression = new Expression(text, nodeParsers);
            // A context item that is not an SPListItem leaves Expression.Item unset.
            SPListItem item = context.Item as SPListItem;
            if (item != null)
            {
                expression.Item = item;
            }
            // The check runs before the tree is built, so an unregistered function makes Analysis
            // throw UnknownSymbolException and return no tree.
            CheckFunctions(expression);
            return new ExpressionTree(expression);
        }

        /// <summary>
        /// Walks the node tree depth first with an explicit stack, pushing both children of every
        /// node. Null children are pushed and then skipped when popped. Each function's parameter
        /// expressions are checked by a recursive call, because they are separate expressions and
        /// not child nodes.
        /// </summary>
        private void CheckFunctions(Expression expression)
        {
            Stack<Node> nodes = new Stack<Node>();
            nodes.Push(expression.RootNode);
            while (nodes.Count > 0)
            {
                Node node = nodes.Pop();
                if (node == null)
                {
                    continue;
                }
                FunctionNode function = node as FunctionNode;
                if (function != null)
                {
                    // For example, "Sum([A])" where Sum is not registered throws
                    // UnknownSymbolException("Sum").
                    if (!configuration.IsFunctionRegisted(function.Name))
                    {
                        throw new UnknownSymbolException(function.Name);
                    }
                    foreach (Expression parameter in function.Parameters)
                    {
                        CheckFunctions(parameter);
                    }
                }
                nodes.Push(node.LeftNode);
                nodes.Push(node.RightNode);
            }
        }
    }
}
