/*
 * Base class for function-call nodes in the expression tree, plus a registry that maps function
 * names to their node types. The static constructor fills the registry once from
 * ExpressionFunction names. IsFunctionName and the two CreateFunctionNode factories look names up
 * case-insensitively and create instances by reflection. A function's arguments are Expression
 * objects held in Parameters rather than in LeftNode or RightNode, and CheckNode enforces this.
 * The base CalculateType and Calculate forward to parameterless overloads, and Calculate first
 * hands the item to every parameter.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.SharePoint.ExpressionParser
{
    public abstract class FunctionNode : Node
    {
        /// <summary>
        /// Keys are the ExpressionFunction member names as produced by ToString; the dictionary is
        /// written only in the static constructor.
        /// </summary>
        private static readonly Dictionary<string,Type> functionTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Holds the name as the caller spelled it, not the registry key; ToString returns it.
        /// </summary>
        private string name = string.Empty;

        static FunctionNode()
        {
            // Every type registered here must derive from FunctionNode, because the factories cast
            // each created instance to it.
            functionTypes[ExpressionFunction.Abs.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.AbsFunction);
            functionTypes[ExpressionFunction.AddDays.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.AddDaysFunction);
            functionTypes[ExpressionFunction.AddHours.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.AddHoursFunction);
            functionTypes[ExpressionFunction.AddMonths.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.AddMonthsFunction);
            functionTypes[ExpressionFunction.AddYears.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.AddYearsFunction);
            functionTypes[ExpressionFunction.Day.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.DayFunction);
            functionTypes[ExpressionFunction.DiffDays.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.DiffDaysFunction);
            functionTypes[ExpressionFunction.DiffHours.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.DiffHoursFunction);
            functionTypes[ExpressionFunction.GetDate.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.GetDateFunction);
            functionTypes[ExpressionFunction.GetTime.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.GetTimeFunction);
            functionTypes[ExpressionFunction.Hour.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.HourFunction);
            functionTypes[ExpressionFunction.If.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.IfFunction);
            functionTypes[ExpressionFunction.IndexOf.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.IndexOfFunction);
            functionTypes[ExpressionFunction.IsChanged.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.IsChangedFunction);
            functionTypes[ExpressionFunction.Month.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.MonthFunction);
            functionTypes[ExpressionFunction.SubString.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.SubStringFunction);
            functionTypes[ExpressionFunction.ToDateTime.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.ToDateTimeFunction);
            functionTypes[ExpressionFunction.ToInt.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.ToIntegerFunction);
            functionTypes[ExpressionFunction.ToLower.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.ToLowerCaseFunction);
            functionTypes[ExpressionFunction.ToNumber.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.ToNumberFunction);
            functionTypes[ExpressionFunction.ToUpper.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.ToUpperCaseFunction);
            functionTypes[ExpressionFunction.ToPeople.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.ToPeopleFunction);
            functionTypes[ExpressionFunction.Weekday.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.WeekdayFunction);
            functionTypes[ExpressionFunction.Year.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.YearFunction);
            functionTypes[ExpressionFunction.IsNull.ToString()] = typeof(ElriFen.SharePoint.ExpressionParser.Function.IsNullFunction);
        }

        /// <summary>
        /// Returns the dictionary's live key collection; Dictionary gives no ordering guarantee, so
        /// callers cannot rely on the order.
        /// </summary>
        public static IEnumerable<string> AllFunctionNames
        {
            get
            {
                return functionTypes.Keys;
            }
        }

        public static bool IsFunctionName(string text)
        {
            // A linear scan with OrdinalIgnoreCase, so "indexof" and "INDEXOF" both match; unknown
            // or null text gives false.
            foreach (string functionName in FunctionNode.functionTypes.Keys)
            {
                if (functionName.Equals(text, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        protected FunctionNode()
        {
        }

        /// <summary>
        /// A function of the newer kind, which evaluates its parameters through their own expressions.
        /// </summary>
        protected FunctionNode(Microsoft.SharePoint.SPWeb currentWeb)
        {
            CurrentWeb = currentWeb;
        }

        /// <summary>
        /// As CreateFunctionNode(name); a function type with a constructor taking the web gets the web.
        /// </summary>
        public static FunctionNode CreateFunctionNode(string functionName, Microsoft.SharePoint.SPWeb currentWeb)
        {
            foreach (string key in functionTypes.Keys)
            {
                if (key.Equals(functionName, StringComparison.OrdinalIgnoreCase))
                {
                    // GetConstructor with a type array finds only public instance constructors, so
                    // a subclass needs a public constructor taking SPWeb; without one, the
                    // parameterless factory creates the node and the web is dropped.
                    var withWeb = functionTypes[key].GetConstructor(new[] { typeof(Microsoft.SharePoint.SPWeb) });
                    if (withWeb == null)
                    {
                        return CreateFunctionNode(functionName);
                    }
                    // Name keeps the caller's spelling, e.g. "indexOf", which ToString later
                    // returns.
                    FunctionNode node = (FunctionNode)withWeb.Invoke(new object[] { currentWeb });
                    node.Name = functionName;
                    return node;
                }
            }
            // A name that matches no key throws ArgumentException with no message.
            throw new ArgumentException();
        }

        /// <summary>
        /// The list and item given here are handed to the parameters, so that a function of the newer kind
        /// (which overrides the parameterless CalculateType and Calculate) works in any expression.
        /// </summary>
        public override Microsoft.SharePoint.SPFieldType CalculateType(Microsoft.SharePoint.SPList list)
        {
            // The list argument is not used; the parameterless CalculateType decides the type.
            return CalculateType();
        }

        public override object Calculate(Microsoft.SharePoint.SPListItem item)
        {
            // Each parameter receives the item before the parameterless Calculate runs, so the
            // parameters evaluate against this item; the order of these two steps matters.
            foreach (Expression parameter in parameters)
            {
                parameter.Item = item;
            }
            return Calculate();
        }

        public static FunctionNode CreateFunctionNode(string functionName)
        {
            foreach (string key in functionTypes.Keys)
            {
                if (key.Equals(functionName, StringComparison.OrdinalIgnoreCase))
                {
                    Type type = functionTypes[key];
                    // InvokeMember with CreateInstance and no arguments calls the type's public
                    // parameterless constructor; a type that lacks one makes this throw.
                    FunctionNode node = (FunctionNode)type.InvokeMember(null,
                                                       System.Reflection.BindingFlags.CreateInstance,
                                                       null, null, null);
                    node.Name = functionName;
                    return node;
                }
            }
            throw new ArgumentException();
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Subclasses call this at the start of CalculateType and Calculate, so operands parsed as
        /// left or right children instead of parameters are rejected with MoreNodeException.
        /// </summary>
        protected void CheckNode() 
        {
            if (LeftNode != null || RightNode != null)
            {
                throw new ExpressionException.MoreNodeException(this);
            }
        }

        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// Created with the node and never replaced, so Parameters is never null; callers add
        /// arguments to this list in order, and functions read them by index.
        /// </summary>
        private List<Expression> parameters = new List<Expression>();

        public List<Expression> Parameters
        {
            get
            {
                return parameters;
            }
        }
    }
}
