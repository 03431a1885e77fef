// Stand-in for the framework's criteria language (not the product's code): parses the criteria
// forms this project writes and evaluates them against stored records or live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DevExpress.Xpo;

namespace DevExpress.Data.Filtering
{
    public enum GroupOperatorType { And, Or }

    internal class EvalContext
    {
        public object Target;
        public IEnumerable<object> Rows;
        public Func<string, IEnumerable<object>> Join;
        public EvalContext With(object target) { return new EvalContext { Target = target, Join = Join }; }
    }

    /// <summary>
    /// No class here overrides ToString, so a criteria prints as its type name, unlike DevExpress,
    /// which prints the criteria text.
    /// </summary>
    public abstract class CriteriaOperator
    {
        internal abstract object Eval(EvalContext context);

        /// <summary>
        /// Bad syntax throws FormatException in this stub, where DevExpress throws
        /// CriteriaParserException. Only the forms the parser below reads are accepted.
        /// </summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return new CriteriaParser(criteria, parameters ?? new object[] { null }).ParseAll();
        }

        public static CriteriaOperator operator |(CriteriaOperator left, CriteriaOperator right)
        {
            return GroupOperator.Combine(GroupOperatorType.Or, left, right);
        }

        internal bool Fit(EvalContext context) { return IsTrue(Eval(context)); }

        internal static bool IsTrue(object value) { return value is bool && (bool)value; }

        /// <summary>Persistent objects compare by key, enums and bools as numbers.</summary>
        internal static object Normalize(object value)
        {
            if (value is XPBaseObject) return ((XPBaseObject)value).Key;
            if (value is Record) return ((Record)value).Key;
            if (value is bool) return (bool)value ? 1.0 : 0.0;
            if (value is Enum || value is int || value is long || value is double || value is decimal
                || value is float || value is short || value is byte) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>Returns null when the two values have no order.</summary>
        internal static int? Compare(object left, object right)
        {
            left = Normalize(left); right = Normalize(right);
            if (left == null || right == null) return left == null && right == null ? 0 : (int?)null;
            if (left is string && right is string) return string.CompareOrdinal((string)left, (string)right);
            if (left.GetType() == right.GetType() && left is IComparable) return ((IComparable)left).CompareTo(right);
            return left.Equals(right) ? 0 : (int?)null;
        }

        internal static object GetMember(object target, string path)
        {
            foreach (var part in path.Split('.'))
            {
                if (target == null) return null;
                var record = target as Record;
                if (record != null) { target = record.Get(part); continue; }
                var type = target.GetType();
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                var property = type.GetProperty(part, flags);
                if (property != null) { target = property.GetValue(target, null); continue; }
                FieldInfo field = null;
                for (var t = type; field == null && t != null; t = t.BaseType) field = t.GetField(part, flags);
                if (field == null) throw new InvalidOperationException("No member " + part + " on " + type.Name);
                target = field.GetValue(target);
            }
            return target;
        }
    }

    internal class OperandValue : CriteriaOperator
    {
        public object Value;
        public OperandValue(object value) { Value = value; }
        internal override object Eval(EvalContext context) { return Value; }
    }

    internal class OperandProperty : CriteriaOperator
    {
        public string Path;
        public OperandProperty(string path) { Path = path; }
        internal override object Eval(EvalContext context) { return GetMember(context.Target, Path); }
    }

    internal enum BinaryKind { Equal, NotEqual, Less, LessOrEqual, Greater, GreaterOrEqual, Like, Plus, Minus, Multiply, Divide }

    public class BinaryOperator : CriteriaOperator
    {
        readonly CriteriaOperator left, right;
        readonly BinaryKind kind;

        public BinaryOperator(string propertyName, object value) : this(new OperandProperty(propertyName), new OperandValue(value), BinaryKind.Equal) { }

        internal BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryKind kind)
        {
            this.left = left; this.right = right; this.kind = kind;
        }

        internal override object Eval(EvalContext context)
        {
            var a = left.Eval(context);
            var b = right.Eval(context);
            switch (kind)
            {
                case BinaryKind.Equal: return Compare(a, b) == 0;
                case BinaryKind.NotEqual: return Compare(a, b) != 0;
                case BinaryKind.Less: return Compare(a, b) < 0;
                case BinaryKind.LessOrEqual: return Compare(a, b) <= 0;
                case BinaryKind.Greater: return Compare(a, b) > 0;
                case BinaryKind.GreaterOrEqual: return Compare(a, b) >= 0;
                case BinaryKind.Like:
                    if (a == null || b == null) return false;
                    var pattern = "^" + Regex.Escape(b.ToString()).Replace("%", ".*").Replace("_", ".") + "$";
                    return Regex.IsMatch(a.ToString(), pattern, RegexOptions.Singleline);
            }
            var x = Normalize(a); var y = Normalize(b);
            if (x == null || y == null) return null;
            if (kind == BinaryKind.Plus && (x is string || y is string)) return x.ToString() + y;
            double p = Convert.ToDouble(x, CultureInfo.InvariantCulture), q = Convert.ToDouble(y, CultureInfo.InvariantCulture);
            switch (kind)
            {
                case BinaryKind.Plus: return p + q;
                case BinaryKind.Minus: return p - q;
                case BinaryKind.Multiply: return p * q;
                default: return p / q;
            }
        }
    }

    internal class NotOperator : CriteriaOperator
    {
        readonly CriteriaOperator operand;
        readonly bool negate;
        public NotOperator(CriteriaOperator operand, bool negate) { this.operand = operand; this.negate = negate; }
        internal override object Eval(EvalContext context)
        {
            var value = operand.Eval(context);
            if (!negate) return !IsTrue(value);
            return value == null ? null : (object)(-Convert.ToDouble(Normalize(value), CultureInfo.InvariantCulture));
        }
    }

    internal class IsNullOperator : CriteriaOperator
    {
        readonly CriteriaOperator operand;
        public IsNullOperator(CriteriaOperator operand) { this.operand = operand; }
        internal override object Eval(EvalContext context) { return operand.Eval(context) == null; }
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperatorType OperatorType { get; set; }
        public List<CriteriaOperator> Operands { get; } = new List<CriteriaOperator>();

        public GroupOperator() { }

        /// <summary>
        /// Always returns a new group here, even when there is one non-null operand or none. An
        /// empty And group then fits every row and an empty Or group fits none. DevExpress instead
        /// returns the lone operand itself, or null.
        /// </summary>
        public static CriteriaOperator Combine(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            var group = new GroupOperator { OperatorType = type };
            group.Operands.AddRange(operands.Where(o => !ReferenceEquals(o, null)));
            return group;
        }

        internal override object Eval(EvalContext context)
        {
            if (OperatorType == GroupOperatorType.And) return Operands.All(o => o.Fit(context));
            return Operands.Any(o => o.Fit(context));
        }
    }

    public class InOperator : CriteriaOperator
    {
        readonly CriteriaOperator operand;
        readonly List<CriteriaOperator> values;

        public InOperator(string propertyName, IEnumerable values)
            : this(new OperandProperty(propertyName), values.Cast<object>().Select(v => (CriteriaOperator)new OperandValue(v))) { }

        internal InOperator(CriteriaOperator operand, IEnumerable<CriteriaOperator> values)
        {
            this.operand = operand; this.values = values.ToList();
        }

        internal override object Eval(EvalContext context)
        {
            var value = operand.Eval(context);
            return values.Any(v => Compare(value, v.Eval(context)) == 0);
        }
    }

    /// <summary>Sum, Avg, Max, Min or Count over the evaluated rows or over a free join.</summary>
    internal class AggregateOperand : CriteriaOperator
    {
        public string JoinType, Function;
        public CriteriaOperator Condition, Expression;

        internal override object Eval(EvalContext context)
        {
            var rows = JoinType == null ? context.Rows : context.Join(JoinType);
            var matched = rows.Where(r => ReferenceEquals(Condition, null) || Condition.Fit(context.With(r))).ToList();
            if (Function == "count") return matched.Count;
            var values = matched.Select(r => Expression.Eval(context.With(r))).Where(v => v != null).ToList();
            if (values.Count == 0) return null;
            switch (Function)
            {
                case "sum": return values.Sum(v => Convert.ToDouble(Normalize(v), CultureInfo.InvariantCulture));
                case "avg": return values.Average(v => Convert.ToDouble(Normalize(v), CultureInfo.InvariantCulture));
                case "max": return values.Aggregate((m, v) => Compare(v, m) > 0 ? v : m);
                case "min": return values.Aggregate((m, v) => Compare(v, m) < 0 ? v : m);
            }
            throw new NotSupportedException(Function);
        }
    }

    internal class CriteriaParser
    {
        readonly List<string> tokens = new List<string>();
        readonly object[] parameters;
        int position, parameterIndex;

        public CriteriaParser(string text, object[] parameters)
        {
            this.parameters = parameters;
            var lexer = new Regex(@"\s*('(?:[^']|'')*'|\d+(?:\.\d+)?|\w[\w.]*|<>|<=|>=|!=|\S)");
            foreach (Match m in lexer.Matches(text ?? string.Empty)) tokens.Add(m.Groups[1].Value);
        }

        string Peek { get { return position < tokens.Count ? tokens[position] : null; } }
        bool IsWord(string word) { return string.Equals(Peek, word, StringComparison.OrdinalIgnoreCase); }
        bool Accept(string token)
        {
            if (!IsWord(token)) return false;
            position++;
            return true;
        }
        void Expect(string token)
        {
            if (!Accept(token)) throw new FormatException("Expected " + token + " at " + (Peek ?? "end"));
        }

        public CriteriaOperator ParseAll()
        {
            if (tokens.Count == 0) return null;
            var result = ParseOr();
            if (Peek != null) throw new FormatException("Unexpected " + Peek);
            return result;
        }

        CriteriaOperator ParseOr()
        {
            var left = ParseAnd();
            while (Accept("or") || Accept("|")) left = GroupOperator.Combine(GroupOperatorType.Or, left, ParseAnd());
            return left;
        }

        CriteriaOperator ParseAnd()
        {
            var left = ParseNot();
            while (Accept("and") || Accept("&")) left = GroupOperator.Combine(GroupOperatorType.And, left, ParseNot());
            return left;
        }

        CriteriaOperator ParseNot()
        {
            if (Accept("not") || Accept("!")) return new NotOperator(ParseNot(), false);
            return ParseComparison();
        }

        static readonly Dictionary<string, BinaryKind> comparisons = new Dictionary<string, BinaryKind>(StringComparer.OrdinalIgnoreCase) {
            { "=", BinaryKind.Equal }, { "<>", BinaryKind.NotEqual }, { "!=", BinaryKind.NotEqual }, { "<", BinaryKind.Less },
            { "<=", BinaryKind.LessOrEqual }, { ">", BinaryKind.Greater }, { ">=", BinaryKind.GreaterOrEqual }, { "like", BinaryKind.Like } };

        CriteriaOperator ParseComparison()
        {
            var left = ParseAdditive();
            BinaryKind kind;
            if (Peek != null && comparisons.TryGetValue(Peek, out kind))
            {
                position++;
                return new BinaryOperator(left, ParseAdditive(), kind);
            }
            if (Accept("in"))
            {
                Expect("(");
                var values = new List<CriteriaOperator>();
                do values.Add(ParseAdditive()); while (Accept(","));
                Expect(")");
                return new InOperator(left, values);
            }
            if (Accept("is"))
            {
                var negate = Accept("not");
                Expect("null");
                CriteriaOperator isNull = new IsNullOperator(left);
                return negate ? new NotOperator(isNull, false) : isNull;
            }
            return left;
        }

        CriteriaOperator ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (IsWord("+") || IsWord("-"))
            {
                var kind = tokens[position++] == "+" ? BinaryKind.Plus : BinaryKind.Minus;
                left = new BinaryOperator(left, ParseMultiplicative(), kind);
            }
            return left;
        }

        CriteriaOperator ParseMultiplicative()
        {
            var left = ParseUnary();
            while (IsWord("*") || IsWord("/"))
            {
                var kind = tokens[position++] == "*" ? BinaryKind.Multiply : BinaryKind.Divide;
                left = new BinaryOperator(left, ParseUnary(), kind);
            }
            return left;
        }

        CriteriaOperator ParseUnary()
        {
            if (Accept("-")) return new NotOperator(ParseUnary(), true);
            return ParsePrimary();
        }

        static readonly string[] aggregates = { "sum", "avg", "max", "min", "count" };

        CriteriaOperator ParsePrimary()
        {
            var token = Peek;
            if (token == null) throw new FormatException("Unexpected end of criteria");
            position++;
            if (token == "?") return new OperandValue(parameters[parameterIndex++]);
            if (token == "(")
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }
            if (token.StartsWith("'")) return new OperandValue(token.Substring(1, token.Length - 2).Replace("''", "'"));
            if (char.IsDigit(token[0]))
                return new OperandValue(token.Contains(".") ? (object)double.Parse(token, CultureInfo.InvariantCulture) : int.Parse(token, CultureInfo.InvariantCulture));
            if (token == "[")
            {
                if (Accept("<"))
                {
                    var join = new AggregateOperand { JoinType = tokens[position++] };
                    Expect(">"); Expect("]"); Expect("[");
                    join.Condition = ParseOr();
                    Expect("]"); Expect(".");
                    ParseAggregateCall(join, tokens[position++]);
                    return join;
                }
                var path = tokens[position++];
                Expect("]");
                return new OperandProperty(path);
            }
            if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase)) return new OperandValue(null);
            if (string.Equals(token, "true", StringComparison.OrdinalIgnoreCase)) return new OperandValue(true);
            if (string.Equals(token, "false", StringComparison.OrdinalIgnoreCase)) return new OperandValue(false);
            if (IsWord("(") && aggregates.Contains(token.ToLowerInvariant()))
            {
                var aggregate = new AggregateOperand();
                ParseAggregateCall(aggregate, token);
                return aggregate;
            }
            return new OperandProperty(token);
        }

        void ParseAggregateCall(AggregateOperand aggregate, string function)
        {
            aggregate.Function = function.ToLowerInvariant();
            Expect("(");
            if (!IsWord(")")) aggregate.Expression = ParseOr();
            Expect(")");
        }
    }
}
