/*
 * String constants naming filter operators, each value equal to its field name. Being const, they
 * are compiled into the code that uses them.
 */
namespace ElriFen.Calendar.Model
{
    public class FilterOperators
    {
        public const string Equal = "Equal";
        public const string NotEqual = "NotEqual";
        public const string GreaterThan = "GreaterThan";
        public const string LessThan = "LessThan";
        public const string LessThanEqual = "LessThanEqual";
        public const string GreaterThanEqual = "GreaterThanEqual";
        public const string HasValue = "HasValue";
        public const string HasNoValue = "HasNoValue";
        public const string BeginsWith = "BeginsWith";
        public const string Contains = "Contains";
    }
}
