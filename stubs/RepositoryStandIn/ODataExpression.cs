// Stands in for the repository's data services (part 029) for their clients: the $filter, $orderby and
// key expressions of the OData URI conventions (v1-v3), parsed and evaluated over the entries the stand-in keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace WellaNor.Repository.StandIn
{
    /// <summary>A parsed expression: a literal, a member path, an operator, a function call or an any/all lambda.</summary>
    internal sealed class ODataExpression
    {
        private string kind, name;
        private object value;
        private string[] path;
        private ODataExpression[] args;

        public static ODataExpression Parse(string text)
        {
            var parser = new Parser(text);
            var result = parser.Or();
            parser.End();
            return result;
        }

        public static object ParseLiteral(string text)
        {
            var parser = new Parser(text);
            var token = parser.Next();
            parser.End();
            if (token.Kind != 'l') throw new FormatException("Not a literal: " + text);
            return token.Value;
        }

        /// <summary>Key predicate "1", "guid'…'" or "A=1,B='x'" as (name or null, value) pairs.</summary>
        public static List<KeyValuePair<string, object>> ParseKey(string text)
        {
            return SplitTop(text).Select(part =>
            {
                int eq = part.IndexOf('=');
                int quote = part.IndexOf('\'');
                return eq > 0 && (quote < 0 || eq < quote)
                    ? new KeyValuePair<string, object>(part.Substring(0, eq).Trim(), ParseLiteral(part.Substring(eq + 1)))
                    : new KeyValuePair<string, object>(null, ParseLiteral(part));
            }).ToList();
        }

        public static List<KeyValuePair<ODataExpression, bool>> ParseOrderBy(string text)
        {
            return SplitTop(text).Select(item =>
            {
                item = item.Trim();
                bool desc = item.EndsWith(" desc", StringComparison.OrdinalIgnoreCase);
                if (desc || item.EndsWith(" asc", StringComparison.OrdinalIgnoreCase)) item = item.Substring(0, item.LastIndexOf(' '));
                return new KeyValuePair<ODataExpression, bool>(Parse(item), desc);
            }).ToList();
        }

        /// <summary>Splits on commas that are outside quotes and parentheses.</summary>
        public static List<string> SplitTop(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && c == ',') { parts.Add(text.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(text.Substring(start));
            return parts.Where(p => p.Trim().Length > 0).ToList();
        }

        /// <summary>Evaluates against <paramref name="it"/>; <paramref name="member"/> steps from a value to its member.</summary>
        public object Evaluate(object it, Func<object, string, object> member)
        {
            return Eval(it, member, new Dictionary<string, object>());
        }

        public static bool Truth(object value)
        {
            return value is bool && (bool)value;
        }

        private object Eval(object it, Func<object, string, object> member, Dictionary<string, object> vars)
        {
            switch (kind)
            {
                case "lit":
                    return value;
                case "path":
                case "lambda":
                    object current = it;
                    int i = 0;
                    if (path[0] == "$it") i = 1;
                    else if (vars.TryGetValue(path[0], out current)) i = 1;
                    else current = it;
                    for (; i < path.Length && current != null; i++) current = member(current, path[i]);
                    if (kind == "path") return current;
                    var items = (current as IEnumerable ?? new object[0]).Cast<object>();
                    if (args.Length == 0) return name == "any" ? items.Any() : true;
                    Func<object, bool> test = x =>
                    {
                        var inner = new Dictionary<string, object>(vars);
                        inner[(string)value] = x;
                        return Truth(args[0].Eval(it, member, inner));
                    };
                    return name == "any" ? items.Any(test) : items.All(test);
                case "op":
                    var a = args[0].Eval(it, member, vars);
                    if (name == "not") return !Truth(a);
                    if (name == "neg") return a == null ? null : Arith("sub", 0L, a);
                    if (name == "and") return Truth(a) && Truth(args[1].Eval(it, member, vars));
                    if (name == "or") return Truth(a) || Truth(args[1].Eval(it, member, vars));
                    var b = args[1].Eval(it, member, vars);
                    switch (name)
                    {
                        case "eq": return Equal(a, b);
                        case "ne": return !Equal(a, b);
                        case "lt": return a != null && b != null && Compare(a, b) < 0;
                        case "le": return a != null && b != null && Compare(a, b) <= 0;
                        case "gt": return a != null && b != null && Compare(a, b) > 0;
                        case "ge": return a != null && b != null && Compare(a, b) >= 0;
                        default: return a == null || b == null ? null : Arith(name, a, b);
                    }
                default:
                    return Call(args.Select(x => x.Eval(it, member, vars)).ToArray());
            }
        }

        private object Call(object[] v)
        {
            Func<int, string> s = i => v[i] == null ? null : Text(v[i]);
            if (v.Length > 0 && v[0] == null && name != "concat") return null;
            const StringComparison ci = StringComparison.OrdinalIgnoreCase;
            switch (name)
            {
                case "substringof": return v[1] != null && s(1).IndexOf(s(0), ci) >= 0;
                case "contains": return v[1] != null && s(0).IndexOf(s(1), ci) >= 0;
                case "startswith": return v[1] != null && s(0).StartsWith(s(1), ci);
                case "endswith": return v[1] != null && s(0).EndsWith(s(1), ci);
                case "indexof": return (long)s(0).IndexOf(s(1) ?? string.Empty, ci);
                case "tolower": return s(0).ToLowerInvariant();
                case "toupper": return s(0).ToUpperInvariant();
                case "trim": return s(0).Trim();
                case "length": return (long)s(0).Length;
                case "concat": return s(0) + s(1);
                case "replace": return s(0).Replace(s(1), s(2));
                case "substring":
                    int from = Convert.ToInt32(v[1], CultureInfo.InvariantCulture);
                    return v.Length > 2 ? s(0).Substring(from, Convert.ToInt32(v[2], CultureInfo.InvariantCulture)) : s(0).Substring(from);
                case "year": return (long)((DateTime)v[0]).Year;
                case "month": return (long)((DateTime)v[0]).Month;
                case "day": return (long)((DateTime)v[0]).Day;
                case "hour": return (long)((DateTime)v[0]).Hour;
                case "minute": return (long)((DateTime)v[0]).Minute;
                case "second": return (long)((DateTime)v[0]).Second;
                case "round": return Math.Round(Convert.ToDecimal(v[0], CultureInfo.InvariantCulture));
                case "floor": return Math.Floor(Convert.ToDecimal(v[0], CultureInfo.InvariantCulture));
                case "ceiling": return Math.Ceiling(Convert.ToDecimal(v[0], CultureInfo.InvariantCulture));
                // cast gives back its first argument unchanged and ignores the type it names.
                // OData's cast converts the value to that type.
                case "cast": return v[0];
                // OData functions that this switch lacks, such as isof, throw here, and Dispatch
                // answers them with 400.
                default: throw new NotSupportedException("Function not supported by the stand-in: " + name);
            }
        }

        private static bool IsNumber(object x)
        {
            return x is long || x is int || x is short || x is byte || x is decimal || x is double || x is float;
        }

        private static object Arith(string op, object a, object b)
        {
            if (a is double || b is double || a is float || b is float)
            {
                double x = Convert.ToDouble(a, CultureInfo.InvariantCulture), y = Convert.ToDouble(b, CultureInfo.InvariantCulture);
                return op == "add" ? x + y : op == "sub" ? x - y : op == "mul" ? x * y : op == "div" ? x / y : x % y;
            }
            decimal m = Convert.ToDecimal(a, CultureInfo.InvariantCulture), n = Convert.ToDecimal(b, CultureInfo.InvariantCulture);
            return op == "add" ? m + n : op == "sub" ? m - n : op == "mul" ? m * n : op == "div" ? m / n : m % n;
        }

        public static string Text(object x)
        {
            if (x is DateTime) return XmlConvert.ToString((DateTime)x, XmlDateTimeSerializationMode.RoundtripKind);
            if (x is bool) return (bool)x ? "true" : "false";
            return Convert.ToString(x, CultureInfo.InvariantCulture);
        }

        /// <summary>Nulls are equal to each other only; strings compare without case, as the repository's SQL collation does.</summary>
        public static bool Equal(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            return Compare(a, b) == 0;
        }

        /// <summary>Orders two values; nulls sort first.</summary>
        public static int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (IsNumber(a) && IsNumber(b))
            {
                if (a is double || b is double || a is float || b is float)
                    return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            }
            if (a is DateTime && b is DateTime) return ((DateTime)a).Ticks.CompareTo(((DateTime)b).Ticks);
            if (a is DateTimeOffset && b is DateTimeOffset) return ((DateTimeOffset)a).CompareTo((DateTimeOffset)b);
            if (a is bool && b is bool) return ((bool)a).CompareTo((bool)b);
            if (a is Guid && b is Guid) return ((Guid)a).CompareTo((Guid)b);
            return string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
        }

        private static ODataExpression Node(string kind, string name, params ODataExpression[] args)
        {
            return new ODataExpression { kind = kind, name = name, args = args };
        }

        private struct Token
        {
            public char Kind; // 'i' identifier, 'l' literal, 'p' punctuation, '-' minus, 'e' end
            public string Text;
            public object Value;
        }

        private sealed class Parser
        {
            private static readonly string[] Comparisons = { "eq", "ne", "lt", "le", "gt", "ge" };
            private readonly string s;
            private int p;

            public Parser(string text) { s = text; }

            public void End()
            {
                var t = Next();
                if (t.Kind != 'e') throw new FormatException("Unexpected '" + (t.Text ?? Text(t.Value)) + "' in: " + s);
            }

            public ODataExpression Or() { return Binary(And, "or"); }
            private ODataExpression And() { return Binary(Comparison, "and"); }
            private ODataExpression Comparison() { return Binary(Additive, Comparisons); }
            private ODataExpression Additive() { return Binary(Multiplicative, "add", "sub"); }
            private ODataExpression Multiplicative() { return Binary(Unary, "mul", "div", "mod"); }

            private ODataExpression Binary(Func<ODataExpression> operand, params string[] ops)
            {
                var left = operand();
                for (var t = Peek(); t.Kind == 'i' && ops.Contains(t.Text); t = Peek())
                {
                    Next();
                    left = Node("op", t.Text, left, operand());
                }
                return left;
            }

            private ODataExpression Unary()
            {
                var t = Peek();
                if (t.Kind == 'i' && t.Text == "not") { Next(); return Node("op", "not", Unary()); }
                if (t.Kind == '-') { Next(); return Node("op", "neg", Unary()); }
                return Primary();
            }

            private ODataExpression Primary()
            {
                var t = Next();
                if (t.Kind == 'l') return new ODataExpression { kind = "lit", value = t.Value };
                if (Is(t, "(")) { var inner = Or(); Expect(")"); return inner; }
                if (t.Kind != 'i') throw new FormatException("Unexpected token in: " + s);
                if (Is(Peek(), "("))
                {
                    Next();
                    var list = new List<ODataExpression>();
                    if (!Is(Peek(), ")")) do list.Add(Or()); while (Is(Peek(), ",") && Next().Kind == 'p');
                    Expect(")");
                    return Node("call", t.Text.ToLowerInvariant(), list.ToArray());
                }
                var segments = new List<string> { t.Text };
                while (Is(Peek(), "/"))
                {
                    Next();
                    var seg = Next();
                    if ((seg.Text == "any" || seg.Text == "all") && Is(Peek(), "("))
                    {
                        Next();
                        var lambda = Node("lambda", seg.Text);
                        lambda.path = segments.ToArray();
                        if (!Is(Peek(), ")"))
                        {
                            lambda.value = Next().Text;
                            Expect(":");
                            lambda.args = new[] { Or() };
                        }
                        Expect(")");
                        return lambda;
                    }
                    segments.Add(seg.Text);
                }
                return new ODataExpression { kind = "path", path = segments.ToArray() };
            }

            private static bool Is(Token t, string punct) { return t.Kind == 'p' && t.Text == punct; }

            private void Expect(string punct)
            {
                if (!Is(Next(), punct)) throw new FormatException("Expected '" + punct + "' in: " + s);
            }

            private Token Peek()
            {
                int save = p;
                var t = Next();
                p = save;
                return t;
            }

            public Token Next()
            {
                while (p < s.Length && char.IsWhiteSpace(s[p])) p++;
                if (p >= s.Length) return new Token { Kind = 'e' };
                char c = s[p];
                if ("(),/:".IndexOf(c) >= 0) { p++; return new Token { Kind = 'p', Text = c.ToString() }; }
                if (c == '\'') return new Token { Kind = 'l', Value = Quoted() };
                if (char.IsDigit(c) || (c == '-' && p + 1 < s.Length && char.IsDigit(s[p + 1]))) return Number();
                if (c == '-') { p++; return new Token { Kind = '-', Text = "-" }; }
                if (!char.IsLetter(c) && c != '_' && c != '$') throw new FormatException("Unexpected '" + c + "' in: " + s);
                int start = p;
                while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '_' || s[p] == '.' || s[p] == '$')) p++;
                string word = s.Substring(start, p - start);
                if (p < s.Length && s[p] == '\'') return new Token { Kind = 'l', Value = Typed(word, Quoted()) };
                if (word == "null") return new Token { Kind = 'l' };
                if (word == "true" || word == "false") return new Token { Kind = 'l', Value = word == "true" };
                return new Token { Kind = 'i', Text = word };
            }

            private string Quoted()
            {
                var text = new System.Text.StringBuilder();
                for (p++; p < s.Length; p++)
                {
                    if (s[p] != '\'') text.Append(s[p]);
                    else if (p + 1 < s.Length && s[p + 1] == '\'') text.Append(s[++p]);
                    else { p++; return text.ToString(); }
                }
                throw new FormatException("Unterminated string in: " + s);
            }

            private Token Number()
            {
                int start = p;
                bool real = false;
                if (s[p] == '-') p++;
                while (p < s.Length && char.IsDigit(s[p])) p++;
                if (p < s.Length && s[p] == '.') { real = true; for (p++; p < s.Length && char.IsDigit(s[p]); p++) { } }
                if (p + 1 < s.Length && (s[p] == 'e' || s[p] == 'E') && (char.IsDigit(s[p + 1]) || s[p + 1] == '-' || s[p + 1] == '+'))
                {
                    real = true;
                    for (p += 2; p < s.Length && char.IsDigit(s[p]); p++) { }
                }
                string digits = s.Substring(start, p - start);
                char suffix = p < s.Length ? char.ToUpperInvariant(s[p]) : '\0';
                if ("LMDF".IndexOf(suffix) >= 0 && suffix != '\0') p++;
                object v;
                if (suffix == 'D' || suffix == 'F' || (real && digits.IndexOfAny(new[] { 'e', 'E' }) >= 0)) v = double.Parse(digits, NumberStyles.Float, CultureInfo.InvariantCulture);
                else if (real || suffix == 'M') v = decimal.Parse(digits, NumberStyles.Float, CultureInfo.InvariantCulture);
                else v = long.Parse(digits, CultureInfo.InvariantCulture);
                return new Token { Kind = 'l', Value = v };
            }

            private static object Typed(string prefix, string raw)
            {
                switch (prefix.ToLowerInvariant())
                {
                    case "guid": return Guid.Parse(raw);
                    case "datetime": return XmlConvert.ToDateTime(raw, XmlDateTimeSerializationMode.RoundtripKind);
                    case "datetimeoffset": return XmlConvert.ToDateTimeOffset(raw);
                    case "time": return XmlConvert.ToTimeSpan(raw);
                    case "x":
                    // Binary literals stay as the raw hex text instead of becoming a byte array as
                    // OData binary literals do, so they compare as strings.
                    case "binary": return raw;
                    default: throw new FormatException("Unknown literal type " + prefix);
                }
            }
        }
    }
}
