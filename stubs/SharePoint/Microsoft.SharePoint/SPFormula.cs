// Stand-in for Microsoft.SharePoint, which no registry serves: evaluation of calculated columns' formulas on an item.
// Understood: numbers, "text", TRUE/FALSE, [Column] and bare column names, the operators + - * / ^ & = <> < > <= >=
// and the functions IF, AND, OR, NOT, ISBLANK, ISERROR, ISNUMBER, CONCATENATE, LEFT, RIGHT, MID, LEN, UPPER, LOWER,
// PROPER, TRIM, FIND, SEARCH, SUBSTITUTE, REPT, TEXT, VALUE, ROUND, ROUNDUP, ROUNDDOWN, INT, ABS, MOD, SUM, MIN, MAX,
// AVERAGE, TODAY, NOW, DATE, YEAR, MONTH, DAY, HOUR, MINUTE, SECOND, WEEKDAY, DATEDIF. The result is written as
// SharePoint writes it: "float;#3", "string;#text", "datetime;#2020-01-31 00:00:00", "boolean;#1", "error;#...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.SharePoint
{
    internal class SPFormula
    {
        private class FormulaError : Exception
        {
            public FormulaError(string code) : base(code) { }
        }

        private readonly SPListItem item;
        private readonly List<string> tokens = new List<string>();
        private readonly HashSet<string> visiting;
        private int position;

        private SPFormula(SPListItem item, string formula, HashSet<string> visiting)
        {
            this.item = item;
            this.visiting = visiting;
            Tokenize(formula.TrimStart().TrimStart('='));
        }

        /// <summary>The stored text of a calculated column on the item.</summary>
        public static string Evaluate(SPListItem item, SPFieldCalculated field, HashSet<string> visiting = null)
        {
            visiting = visiting ?? new HashSet<string>();
            if (!visiting.Add(field.InternalName))
                return "error;#" + "#CIRCULAR!";
            try
            {
                var formula = new SPFormula(item, field.Formula, visiting);
                object value = formula.Expression();
                if (formula.position < formula.tokens.Count)
                    throw new FormulaError("#SYNTAX!");
                return Format(value, field.OutputType);
            }
            catch (FormulaError error)
            {
                return "error;#" + error.Message;
            }
            finally
            {
                visiting.Remove(field.InternalName);
            }
        }

        private static string Format(object value, SPFieldType type)
        {
            switch (type)
            {
                case SPFieldType.Number:
                case SPFieldType.Currency:
                case SPFieldType.Integer:
                    return "float;#" + ToNumber(value).ToString("0.##############", CultureInfo.InvariantCulture);
                case SPFieldType.DateTime:
                    return value == null ? "datetime;#" : "datetime;#" + ToDate(value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case SPFieldType.Boolean:
                    return "boolean;#" + (ToBool(value) ? "1" : "0");
                default:
                    return "string;#" + ToText(value);
            }
        }

        private void Tokenize(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (c == '"')
                {
                    var literal = new StringBuilder("\"");
                    i++;
                    while (i < text.Length)
                    {
                        if (text[i] == '"' && i + 1 < text.Length && text[i + 1] == '"') { literal.Append('"'); i += 2; continue; }
                        if (text[i] == '"') { i++; break; }
                        literal.Append(text[i++]);
                    }
                    tokens.Add(literal.ToString());
                }
                else if (c == '[')
                {
                    int end = text.IndexOf(']', i);
                    if (end < 0) throw new FormulaError("#SYNTAX!");
                    tokens.Add(text.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else if (char.IsDigit(c) || c == '.')
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                    tokens.Add(text.Substring(start, i - start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    tokens.Add(text.Substring(start, i - start));
                }
                else if ((c == '<' || c == '>') && i + 1 < text.Length && (text[i + 1] == '=' || c == '<' && text[i + 1] == '>'))
                {
                    tokens.Add(text.Substring(i, 2));
                    i += 2;
                }
                else
                {
                    tokens.Add(c == ';' ? "," : c.ToString());
                    i++;
                }
            }
        }

        private string Peek { get { return position < tokens.Count ? tokens[position] : null; } }

        private string Next()
        {
            if (position >= tokens.Count) throw new FormulaError("#SYNTAX!");
            return tokens[position++];
        }

        private void Expect(string token)
        {
            if (Next() != token) throw new FormulaError("#SYNTAX!");
        }

        private object Expression()
        {
            object left = Concatenation();
            while (Peek == "=" || Peek == "<>" || Peek == "<" || Peek == ">" || Peek == "<=" || Peek == ">=")
            {
                string op = Next();
                object right = Concatenation();
                int order = Compare(left, right);
                switch (op)
                {
                    case "=": left = order == 0; break;
                    case "<>": left = order != 0; break;
                    case "<": left = order < 0; break;
                    case ">": left = order > 0; break;
                    case "<=": left = order <= 0; break;
                    default: left = order >= 0; break;
                }
            }
            return left;
        }

        private object Concatenation()
        {
            object left = Sum();
            while (Peek == "&")
            {
                Next();
                left = ToText(left) + ToText(Sum());
            }
            return left;
        }

        private object Sum()
        {
            object left = Product();
            while (Peek == "+" || Peek == "-")
            {
                string op = Next();
                object right = Product();
                if (left is DateTime && op == "+") left = ((DateTime)left).AddDays(ToNumber(right));
                else if (left is DateTime && right is DateTime) left = (((DateTime)left) - (DateTime)right).TotalDays;
                else if (left is DateTime) left = ((DateTime)left).AddDays(-ToNumber(right));
                else if (right is DateTime && op == "+") left = ((DateTime)right).AddDays(ToNumber(left));
                else left = op == "+" ? ToNumber(left) + ToNumber(right) : ToNumber(left) - ToNumber(right);
            }
            return left;
        }

        private object Product()
        {
            object left = Power();
            while (Peek == "*" || Peek == "/")
            {
                string op = Next();
                double right = ToNumber(Power());
                if (op == "/" && right == 0) throw new FormulaError("#DIV/0!");
                left = op == "*" ? ToNumber(left) * right : ToNumber(left) / right;
            }
            return left;
        }

        private object Power()
        {
            object left = Unary();
            while (Peek == "^")
            {
                Next();
                left = Math.Pow(ToNumber(left), ToNumber(Unary()));
            }
            return left;
        }

        private object Unary()
        {
            if (Peek == "-") { Next(); return -ToNumber(Unary()); }
            if (Peek == "+") { Next(); return ToNumber(Unary()); }
            object value = Primary();
            if (Peek == "%") { Next(); return ToNumber(value) / 100; }
            return value;
        }

        private object Primary()
        {
            string token = Next();
            if (token == "(")
            {
                object value = Expression();
                Expect(")");
                return value;
            }
            if (token.StartsWith("\"")) return token.Substring(1);
            if (token.StartsWith("[")) return Column(token.Substring(1, token.Length - 2));
            double number;
            if (char.IsDigit(token[0]) || token[0] == '.')
            {
                if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) throw new FormulaError("#SYNTAX!");
                return number;
            }
            if (Peek == "(")
            {
                Next();
                var starts = new List<int>();
                if (Peek != ")")
                {
                    while (true)
                    {
                        starts.Add(position);
                        SkipArgument();
                        if (Peek == ",") { Next(); continue; }
                        break;
                    }
                }
                int end = position;
                Expect(")");
                int after = position;
                object result = Call(token.ToUpperInvariant(), starts, end);
                position = after;
                return result;
            }
            if (token.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (token.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            return Column(token);
        }

        /// <summary>Moves past one argument (to the next top-level comma or closing parenthesis).</summary>
        private void SkipArgument()
        {
            int depth = 0;
            while (position < tokens.Count)
            {
                string token = tokens[position];
                if (depth == 0 && (token == "," || token == ")")) return;
                if (token == "(") depth++;
                if (token == ")") depth--;
                position++;
            }
        }

        private object Argument(List<int> starts, int index)
        {
            if (index >= starts.Count) throw new FormulaError("#VALUE!");
            position = starts[index];
            return Expression();
        }

        private object Call(string name, List<int> starts, int end)
        {
            Func<int, object> arg = i => Argument(starts, i);
            Func<int, double> num = i => ToNumber(arg(i));
            Func<int, string> text = i => ToText(arg(i));
            Func<IEnumerable<object>> all = () => Enumerable.Range(0, starts.Count).Select(i => arg(i)).ToList();
            switch (name)
            {
                case "IF": return ToBool(arg(0)) ? arg(1) : (starts.Count > 2 ? arg(2) : (object)false);
                case "AND": return all().All(ToBool);
                case "OR": return all().Any(ToBool);
                case "NOT": return !ToBool(arg(0));
                case "ISBLANK": { object v = arg(0); return v == null || v as string == string.Empty; }
                case "ISERROR":
                    try { arg(0); return false; }
                    catch (FormulaError) { return true; }
                case "ISNUMBER": return arg(0) is double;
                case "CONCATENATE": return string.Concat(all().Select(ToText));
                case "LEFT": { string s = text(0); int n = starts.Count > 1 ? (int)num(1) : 1; return s.Substring(0, Math.Min(Math.Max(n, 0), s.Length)); }
                case "RIGHT": { string s = text(0); int n = starts.Count > 1 ? (int)num(1) : 1; n = Math.Min(Math.Max(n, 0), s.Length); return s.Substring(s.Length - n); }
                case "MID":
                    {
                        string s = text(0);
                        int from = Math.Max((int)num(1), 1) - 1, n = Math.Max((int)num(2), 0);
                        return from >= s.Length ? string.Empty : s.Substring(from, Math.Min(n, s.Length - from));
                    }
                case "LEN": return (double)text(0).Length;
                case "UPPER": return text(0).ToUpper(CultureInfo.CurrentCulture);
                case "LOWER": return text(0).ToLower(CultureInfo.CurrentCulture);
                case "PROPER": return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text(0).ToLower(CultureInfo.CurrentCulture));
                case "TRIM": return string.Join(" ", text(0).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                case "FIND":
                case "SEARCH":
                    {
                        int from = starts.Count > 2 ? (int)num(2) - 1 : 0;
                        string s = text(1);
                        if (from < 0 || from > s.Length) throw new FormulaError("#VALUE!");
                        int found = s.IndexOf(text(0), from, name == "FIND" ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                        if (found < 0) throw new FormulaError("#VALUE!");
                        return (double)(found + 1);
                    }
                case "SUBSTITUTE": return text(0).Replace(text(1), text(2));
                case "REPT": return string.Concat(Enumerable.Repeat(text(0), Math.Max((int)num(1), 0)));
                case "TEXT": return FormatText(arg(0), text(1));
                case "VALUE":
                    {
                        double value;
                        if (!double.TryParse(text(0), NumberStyles.Float, CultureInfo.CurrentCulture, out value)) throw new FormulaError("#VALUE!");
                        return value;
                    }
                case "ROUND": return Math.Round(num(0), starts.Count > 1 ? (int)num(1) : 0, MidpointRounding.AwayFromZero);
                case "ROUNDUP": { double f = Math.Pow(10, starts.Count > 1 ? num(1) : 0); double v = num(0); return (v < 0 ? -Math.Ceiling(-v * f) : Math.Ceiling(v * f)) / f; }
                case "ROUNDDOWN": { double f = Math.Pow(10, starts.Count > 1 ? num(1) : 0); return Math.Truncate(num(0) * f) / f; }
                case "INT": return Math.Floor(num(0));
                case "ABS": return Math.Abs(num(0));
                case "MOD": { double d = num(1); if (d == 0) throw new FormulaError("#DIV/0!"); double n = num(0); return n - d * Math.Floor(n / d); }
                case "SUM": return all().Sum(v => ToNumber(v));
                case "MIN": return all().Min(v => ToNumber(v));
                case "MAX": return all().Max(v => ToNumber(v));
                case "AVERAGE": return all().Average(v => ToNumber(v));
                // TODAY and NOW are worked out here each time the formula runs, whereas SharePoint
                // refuses calculated columns that contain such volatile functions.
                case "TODAY": return DateTime.Today;
                case "NOW": return DateTime.Now;
                case "DATE": return new DateTime((int)num(0), 1, 1).AddMonths((int)num(1) - 1).AddDays(num(2) - 1);
                case "YEAR": return (double)ToDate(arg(0)).Year;
                case "MONTH": return (double)ToDate(arg(0)).Month;
                case "DAY": return (double)ToDate(arg(0)).Day;
                case "HOUR": return (double)ToDate(arg(0)).Hour;
                case "MINUTE": return (double)ToDate(arg(0)).Minute;
                case "SECOND": return (double)ToDate(arg(0)).Second;
                // A second argument (the return type) is ignored, so the result is always 1 for
                // Sunday through 7 for Saturday, whereas SharePoint's WEEKDAY also takes the
                // return type into account.
                case "WEEKDAY": return (double)((int)ToDate(arg(0)).DayOfWeek + 1);
                case "DATEDIF":
                    {
                        DateTime from = ToDate(arg(0)), to = ToDate(arg(1));
                        if (to < from) throw new FormulaError("#NUM!");
                        // Only the units Y and M are handled, and every other unit gives whole
                        // days. SharePoint also understands MD, YM and YD.
                        switch (text(2).ToUpperInvariant())
                        {
                            case "Y": return (double)(to.Year - from.Year - (to < from.AddYears(to.Year - from.Year) ? 1 : 0));
                            case "M": return (double)((to.Year - from.Year) * 12 + to.Month - from.Month - (to.Day < from.Day ? 1 : 0));
                            default: return Math.Floor((to.Date - from.Date).TotalDays);
                        }
                    }
                // Any function outside this switch gives #NAME? here, though SharePoint formulas
                // also accept other functions such as CHOOSE and ISTEXT.
                default:
                    throw new FormulaError("#NAME?");
            }
        }

        /// <summary>A column's value on the item: numbers as doubles, dates, yes/no as booleans, the rest as text.</summary>
        private object Column(string name)
        {
            SPField field = item.Fields.Find(name);
            if (field == null) throw new FormulaError("#NAME?");
            var calculated = field as SPFieldCalculated;
            if (calculated != null)
            {
                string result = Evaluate(item, calculated, visiting);
                int separator = result.IndexOf(";#");
                string type = result.Substring(0, separator), content = result.Substring(separator + 2);
                switch (type)
                {
                    case "float": return ToNumber(content);
                    case "datetime": return content.Length == 0 ? null : (object)DateTime.Parse(content, CultureInfo.InvariantCulture);
                    case "boolean": return content == "1";
                    case "error": throw new FormulaError(content);
                    default: return content;
                }
            }
            object value = item[field.Id];
            if (value == null) return null;
            if (value is double || value is DateTime || value is bool) return value;
            if (value is int) return (double)(int)value;
            // Lookup values are given here as their display text, whereas SharePoint does not let
            // a calculated column refer to a lookup column.
            if (field is SPFieldLookup) return field.GetFieldValueAsText(value);
            if (field is SPFieldMultiChoice && !(field is SPFieldChoice)) return field.GetFieldValueAsText(value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only y, d, s, h/H and m/M become date parts, and every other character is kept as a
        /// literal. Because h always gives a 24-hour hour, AM/PM markers are not understood, unlike
        /// SharePoint's TEXT, which like Excel's shows 12-hour times with AM/PM.
        /// </summary>
        private static string FormatText(object value, string format)
        {
            if (value is DateTime)
            {
                var net = new StringBuilder();
                string f = format;
                for (int i = 0; i < f.Length; i++)
                {
                    char c = f[i];
                    if (c == 'm' || c == 'M')
                    {
                        int run = 1;
                        while (i + run < f.Length && char.ToLower(f[i + run]) == 'm') run++;
                        string before = net.ToString().TrimEnd(':', ' ');
                        bool minutes = before.EndsWith("h") || before.EndsWith("H");
                        net.Append(new string(minutes ? 'm' : 'M', run));
                        i += run - 1;
                    }
                    else if (c == 'h') net.Append('H');
                    else if (c == 'y' || c == 'd' || c == 's' || c == 'H') net.Append(c);
                    else net.Append('\\').Append(c);
                }
                return ((DateTime)value).ToString(net.ToString(), CultureInfo.CurrentCulture);
            }
            return ToNumber(value).ToString(format, CultureInfo.CurrentCulture);
        }

        private static int Compare(object left, object right)
        {
            if (left is DateTime || right is DateTime)
                return ToDate(left).CompareTo(ToDate(right));
            if (left is double || right is double)
                return ToNumber(left).CompareTo(ToNumber(right));
            if (left is bool || right is bool)
                return ToBool(left).CompareTo(ToBool(right));
            return string.Compare(ToText(left), ToText(right), StringComparison.OrdinalIgnoreCase);
        }

        private static double ToNumber(object value)
        {
            if (value == null) return 0;
            if (value is double) return (double)value;
            if (value is bool) return (bool)value ? 1 : 0;
            if (value is DateTime) return ((DateTime)value).ToOADate();
            string text = value.ToString();
            if (text.Length == 0) return 0;
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number;
            throw new FormulaError("#VALUE!");
        }

        private static DateTime ToDate(object value)
        {
            if (value is DateTime) return (DateTime)value;
            if (value is double) return DateTime.FromOADate((double)value);
            DateTime date;
            if (value != null && DateTime.TryParse(value.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out date)) return date;
            throw new FormulaError("#VALUE!");
        }

        private static bool ToBool(object value)
        {
            if (value == null) return false;
            if (value is bool) return (bool)value;
            if (value is double) return (double)value != 0;
            string text = value.ToString();
            if (text.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (text.Equals("FALSE", StringComparison.OrdinalIgnoreCase) || text.Length == 0) return false;
            throw new FormulaError("#VALUE!");
        }

        private static string ToText(object value)
        {
            if (value == null) return string.Empty;
            if (value is bool) return (bool)value ? "TRUE" : "FALSE";
            if (value is double) return ((double)value).ToString(CultureInfo.CurrentCulture);
            if (value is DateTime) return ((DateTime)value).ToString("d", CultureInfo.CurrentCulture);
            return value.ToString();
        }
    }
}
