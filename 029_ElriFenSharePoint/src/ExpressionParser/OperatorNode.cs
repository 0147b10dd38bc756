/*
 * Gives each expression operator its symbol, readable text, precedence and CAML element, and turns
 * a comparison node into a CAML query fragment. The constructor fixes the operator and derives
 * Precedence from it. MakeCamlQueryString needs exactly one side to be an ExternalFieldNode: that
 * side writes its own fragment, the other side is evaluated against the current item into a Value
 * element, and the operator is mirrored when the field is on the right. When neither side is
 * external, the whole node is evaluated and its Boolean result is thrown as
 * ConstantResultException for the caller to handle. TestMakeCamlQuery walks the same branches with
 * types only, so no item is needed.
 */
using System;
using System.Linq;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.SharePoint.ExpressionParser
{
    public abstract class OperatorNode : Node
    {
        /// <summary>
        /// Set only by the constructor, so a node's operator and precedence never change after
        /// creation.
        /// </summary>
        private ExpressionOperator op;
        /// <summary>
        /// Symbol returned by ToString, which CalculationException uses as its message when built
        /// from a node. Any enum value not listed throws NotSupportedException.
        /// </summary>
        public static string GetOperator(ExpressionOperator op)
        {
            switch (op)
            {  
                case ExpressionOperator.LogicalNegation:
                    return "!";
                case ExpressionOperator.BitwiseComplement:
                    return "~";
                case ExpressionOperator.Multiplication:
                    return "*";
                case ExpressionOperator.Division:
                    return "/";
                case ExpressionOperator.Modulus:
                    return "%";
                case ExpressionOperator.Addition:
                    return "+";
                case ExpressionOperator.Subtraction:
                    return "-";
                case ExpressionOperator.BitwiseShiftLeft:
                    return "<<";
                case ExpressionOperator.BitwiseShiftRight:
                    return ">>";
                case ExpressionOperator.LessThan:
                    return "<";
                case ExpressionOperator.LessThanOrEqualTo:
                    return "<=";
                case ExpressionOperator.GreaterThan:
                    return ">";
                case ExpressionOperator.GreaterThanOrEqualTo:
                    return ">=";
                case ExpressionOperator.EqualTo:
                    return "==";
                case ExpressionOperator.NotEqualTo:
                    return "!=";
                case ExpressionOperator.BitwiseAnd:
                    return "&";
                case ExpressionOperator.BitwiseExclusiveOr:
                    return "^";
                case ExpressionOperator.BitwiseOr:
                    return "|";
                case ExpressionOperator.In:
                    return "IN";
                case ExpressionOperator.LogicalAnd:
                    return "&&";
                case ExpressionOperator.LogicalOr:
                    return "||";

                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Readable phrase for an operator, ending with its symbol in parentheses. Unlisted values
        /// throw NotSupportedException.
        /// </summary>
        public static string GetOperatorText(ExpressionOperator op)
        {
            switch (op)
            {
                case ExpressionOperator.LogicalNegation:
                    return "is NOT (!)";
                case ExpressionOperator.BitwiseComplement:
                    return "Bitwise COMPLEMENT (~)";
                case ExpressionOperator.Multiplication:
                    return "multiplied by (*)";
                case ExpressionOperator.Division:
                    return "divided by (/)";
                case ExpressionOperator.Modulus:
                    return "remainder (%)";
                case ExpressionOperator.Addition:
                    return "plus (+)";
                case ExpressionOperator.Subtraction:
                    return "minus (-)";
                case ExpressionOperator.BitwiseShiftLeft:
                    return "Bitwise LEFT SHIFT (<<)";
                case ExpressionOperator.BitwiseShiftRight:
                    return "Bitwise RIGHT SHIFT (>>)";
                case ExpressionOperator.LessThan:
                    return "is less than (<)";
                case ExpressionOperator.LessThanOrEqualTo:
                    return "is less than or equal to (<=)";
                case ExpressionOperator.GreaterThan:
                    return "is greater than (>)";
                case ExpressionOperator.GreaterThanOrEqualTo:
                    return "is greater than or equal to (>=)";
                case ExpressionOperator.EqualTo:
                    return "is equal to (==)";
                case ExpressionOperator.NotEqualTo:
                    return "is not equal to (!=)";
                case ExpressionOperator.BitwiseAnd:
                    return "Bitwise AND (&)";
                case ExpressionOperator.BitwiseExclusiveOr:
                    return "Bitwise XOR (^)";
                case ExpressionOperator.BitwiseOr:
                    return "Bitwise OR (|)";
                case ExpressionOperator.In:
                    return "object/string is a part of (IN)";
                case ExpressionOperator.LogicalAnd:
                    return "AND (&&)";
                case ExpressionOperator.LogicalOr:
                    return "OR (||)";

                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Values fall from 18 for the unary operators through 16 (multiplicative), 15 (additive),
        /// 14 (shifts), 13 (relational), 12 (equality), 11, 10 and 9 (bitwise and, xor, or), 8
        /// (In), 7 (&amp;&amp;) down to 6 (||). This follows C# operator order. All stay below
        /// MaxPrecedence, which the Node constructor gives to every node that is not an operator.
        /// For example, Multiplication gets 16 and Addition gets 15.
        /// </summary>
        public static int GetPrecedence(ExpressionOperator op)
        {
            switch (op)
            {
                case ExpressionOperator.LogicalNegation:
                    return Node.MaxPrecedence - 2;
                case ExpressionOperator.BitwiseComplement:
                    return Node.MaxPrecedence - 2;

                case ExpressionOperator.Multiplication:
                    return Node.MaxPrecedence - 4;
                case ExpressionOperator.Division:
                    return Node.MaxPrecedence - 4;
                case ExpressionOperator.Modulus:
                    return Node.MaxPrecedence - 4;
                case ExpressionOperator.Addition:
                    return Node.MaxPrecedence - 5;
                case ExpressionOperator.Subtraction:
                    return Node.MaxPrecedence - 5;
                case ExpressionOperator.BitwiseShiftLeft:
                    return Node.MaxPrecedence - 6;
                case ExpressionOperator.BitwiseShiftRight:
                    return Node.MaxPrecedence - 6;
                case ExpressionOperator.LessThan:
                    return Node.MaxPrecedence - 7;
                case ExpressionOperator.LessThanOrEqualTo:
                    return Node.MaxPrecedence - 7;
                case ExpressionOperator.GreaterThan:
                    return Node.MaxPrecedence - 7;
                case ExpressionOperator.GreaterThanOrEqualTo:
                    return Node.MaxPrecedence - 7;
                case ExpressionOperator.EqualTo:
                    return Node.MaxPrecedence - 8;
                case ExpressionOperator.NotEqualTo:
                    return Node.MaxPrecedence - 8;
                case ExpressionOperator.BitwiseAnd:
                    return Node.MaxPrecedence - 9;
                case ExpressionOperator.BitwiseExclusiveOr:
                    return Node.MaxPrecedence - 10;
                case ExpressionOperator.BitwiseOr:
                    return Node.MaxPrecedence - 11;
                case ExpressionOperator.In:
                    return Node.MaxPrecedence - 12;
                case ExpressionOperator.LogicalAnd:
                    return Node.MaxPrecedence - 13;
                case ExpressionOperator.LogicalOr:
                    return Node.MaxPrecedence - 14;

                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Only the six comparisons and &amp;&amp;/|| have a CAML element. {0} receives the field
        /// fragment and the value fragment joined together. Any other operator throws
        /// NotSupportedException.
        /// </summary>
        public static string GetOperatorCamlTemplate(ExpressionOperator op)
        {
            switch (op)
            {
                case ExpressionOperator.LessThan:
                    return "<Lt>{0}</Lt>";
                case ExpressionOperator.LessThanOrEqualTo:
                    return "<Leq>{0}</Leq>";
                case ExpressionOperator.GreaterThan:
                    return "<Gt>{0}</Gt>";
                case ExpressionOperator.GreaterThanOrEqualTo:
                    return "<Geq>{0}</Geq>";
                case ExpressionOperator.EqualTo:
                    return "<Eq>{0}</Eq>";
                case ExpressionOperator.NotEqualTo:
                    return "<Neq>{0}</Neq>";
                case ExpressionOperator.LogicalAnd:
                    return "<And>{0}</And>";
                case ExpressionOperator.LogicalOr:
                    return "<Or>{0}</Or>";

                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Precedence must be derived here, because the base Node constructor has already set it to
        /// MaxPrecedence.
        /// </summary>
        public OperatorNode(ExpressionOperator op)
        {
            this.op = op;
            this.Precedence = GetPrecedence(this.op);
        }
        public ExpressionOperator Operator
        {
            get
            {
                return op;
            }
        }
        public override string ToString()
        {
            return GetOperator(op);
        }
        /// <summary>
        /// Returns one CAML element such as &lt;Lt&gt;…&lt;/Lt&gt;, or throws when the node cannot
        /// become a field-versus-value filter.
        /// </summary>
        public override string MakeCamlQueryString(SPList externalList,SPList currentList,SPListItem currentItem)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;

            // Kept in a local because it is replaced by the mirrored operator when the external
            // field is on the right.
            ExpressionOperator currentOperator = this.Operator;
            // two external fields can not be compared
            if (this.LeftNode is ExternalFieldNode)
            {
                if (!(this.RightNode is ExternalFieldNode))
                {
                    // The external field produces its own fragment, and the opposite operand is
                    // evaluated against the current list and item into a Value element.
                    leftString = this.LeftNode.MakeCamlQueryString(externalList, currentList, currentItem);
                    rightString = MakeValueNode(this.RightNode, currentList, currentItem);
                }
                else
                {
                    // CAML compares a field with a value, so a field-to-field comparison is
                    // rejected.
                    throw new Exception("can not compare two external field");
                }
            }
            else
            {
                if (this.RightNode is ExternalFieldNode)
                {
                    // need change order
                    currentOperator = ReverseOperator(this.Operator);

                    // The field is written first and the value second, which is why the operator
                    // was mirrored. For example, 5 < [Ext] becomes <Gt>, giving field then 5.
                    leftString = this.RightNode.MakeCamlQueryString(externalList, currentList, currentItem);
                    rightString = MakeValueNode(this.LeftNode, currentList, currentItem);
                }
                else
                {
                    // from here neither left nor right node is external field
                    object value = this.Calculate(currentItem);
                    // Calculate runs before CalculateType, so an evaluation error surfaces first.
                    // A Boolean result is not a filter and is reported as ConstantResultException
                    // carrying true or false, which the caller must catch.
                    SPFieldType resultType = this.CalculateType(currentList);
                    if (resultType == SPFieldType.Boolean)
                    {
                        bool isTrue = Convert.ToBoolean(value);
                        throw new ElriFen.SharePoint.ExpressionParser.ExpressionException.ConstantResultException(isTrue);
                    }
                    else
                    {
                        // A non-Boolean result, such as a number from an addition, cannot stand as
                        // a filter condition.
                        throw new TypeNotMatchException(this);
                    }
                }
            }
            // Throws NotSupportedException for operators without a CAML element, for example
            // Addition with an external field operand.
            string returnFormat = GetOperatorCamlTemplate(currentOperator);

            // The two fragments are concatenated in order, field first, into the element.
            return string.Format(returnFormat, leftString + rightString);
            
        }
        /// <summary>
        /// Mirrors rather than negates, because a &lt; b equals b &gt; a. EqualTo and NotEqualTo
        /// are symmetric and stay as they are. Any other operator, including &amp;&amp; and ||,
        /// throws NotSupportedException.
        /// </summary>
        private ExpressionOperator ReverseOperator(ExpressionOperator op)
        {
            switch (op)
            {
                case ExpressionOperator.LessThan:
                    return ExpressionOperator.GreaterThan;
                case ExpressionOperator.LessThanOrEqualTo:
                    return ExpressionOperator.GreaterThanOrEqualTo;
                case ExpressionOperator.GreaterThan:
                    return ExpressionOperator.LessThan;
                case ExpressionOperator.GreaterThanOrEqualTo:
                    return ExpressionOperator.LessThanOrEqualTo;
                case ExpressionOperator.EqualTo:
                    return ExpressionOperator.EqualTo;
                case ExpressionOperator.NotEqualTo:
                    return ExpressionOperator.NotEqualTo;
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// The type comes from currentList and the value from currentItem, and the type name also
        /// labels the Value element.
        /// </summary>
        private string MakeValueNode(Node node,SPList currentList,SPListItem currentItem)
        {
            SPFieldType type = node.CalculateType(currentList);
            object value = node.Calculate(currentItem);
            // CAML expects dates in ISO 8601 text, so DateTime values are converted before
            // formatting.
            if (type == SPFieldType.DateTime)
            {
                DateTime currentDT = Convert.ToDateTime(value);
                value = SPUtility.CreateISO8601DateTimeFromSystemDateTime(currentDT);
            }

            // The Type attribute is the SPFieldType enum name, such as Number or Text.
            // SecurityElement.Escape keeps markup characters from breaking the XML; for example,
            // A&B becomes A&amp;B.
            return string.Format("<Value Type='{0}'>{1}</Value>", type.ToString(), System.Security.SecurityElement.Escape(Convert.ToString(value)));
        }
        /// <summary>
        /// Dry run of MakeCamlQueryString without an item. It only confirms that the non-external
        /// operand's type resolves (CalculateType throws otherwise) and that a fully local
        /// comparison types as Boolean, which it accepts instead of raising
        /// ConstantResultException.
        /// </summary>
        public override void TestMakeCamlQuery(SPList currentList, SPList externalList, bool containCurrentFields)
        {
            base.TestMakeCamlQuery(currentList, externalList, containCurrentFields);

            // two external fields can not be compared
            if (this.LeftNode is ExternalFieldNode)
            {
                if (!(this.RightNode is ExternalFieldNode))
                {
                    this.RightNode.CalculateType(currentList);
                }
                else
                {
                    // Same field-to-field rule as in MakeCamlQueryString.
                    throw new Exception("can not compare two external field");
                }
            }
            else
            {
                if (this.RightNode is ExternalFieldNode)
                {
                     this.LeftNode.CalculateType(currentList);
                }
                else
                {
                    // from here neither left nor right node is external field
                    SPFieldType resultType = this.CalculateType(currentList);
                    if (resultType == SPFieldType.Boolean)
                    {
                        return;
                    }
                    else
                    {
                        // Unlike MakeCamlQueryString, this branch throws ResultNotBooleanException
                        // instead of TypeNotMatchException.
                        throw new ResultNotBooleanException(this);
                    }
                }
            }
        }
    }
}
