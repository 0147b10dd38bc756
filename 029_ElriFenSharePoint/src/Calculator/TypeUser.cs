using System.Collections.Generic;
using ElriFen.Core.Calculator;
using ElriFen.Core.Calculator.DataTypes;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.SharePoint.Calculator.Type
{
    /// <summary>
    /// A user value (as "id;#name") computed by an ExpressionTree.
    /// </summary>
    public class TypeUser : DataType
    {
        /// <summary>
        /// The functions that give users; a configuration allows them once RegistRelatedFunction is called.
        /// </summary>
        internal static readonly ICollection<string> RelatedFunctions = new[] { ExpressionFunction.ToPeople.ToString() };

        public TypeUser(object value)
            : base(value)
        {
        }

        public static void RegistRelatedFunction(AnalizerConfiguration configuration)
        {
            configuration.RegistFunctions(RelatedFunctions);
        }
    }
}
