// Stand-in for the SQL where clauses that ArcGIS.Core.Data query filters and the selection tools
// accept: comparisons (=, <>, <, >, <=, >=), IS [NOT] NULL, IN (...), joined by AND / OR.
using System.Globalization;
using System.Text.RegularExpressions;

namespace ArcGIS.Core.Data
{
    public static class WhereClause
    {
        public static bool Matches(string? where, Func<string, object?> value)
        {
            if (string.IsNullOrWhiteSpace(where)) return true;
            return Regex.Split(where, @"\s+OR\s+", RegexOptions.IgnoreCase)
                .Any(or => Regex.Split(or, @"\s+AND\s+", RegexOptions.IgnoreCase).All(term => Term(term.Trim(), value)));
        }

        private static bool Term(string term, Func<string, object?> value)
        {
            // Parentheses are only trimmed from each term and never group anything, so a clause is
            // always read as ORs of ANDs, unlike SQL.
            term = term.Trim('(', ')', ' ').Replace("\"", "");
            Match m;
            if ((m = Regex.Match(term, @"^(\w+)\s+IS\s+(NOT\s+)?NULL$", RegexOptions.IgnoreCase)).Success)
                return (value(m.Groups[1].Value) == null) == !m.Groups[2].Success;
            if ((m = Regex.Match(term, @"^(\w+)\s+(NOT\s+)?IN\s*\(?(.*?)\)?$", RegexOptions.IgnoreCase)).Success)
            {
                var v = value(m.Groups[1].Value);
                bool found = m.Groups[3].Value.Split(',').Any(item => Compare(v, item.Trim()) == 0);
                return found != m.Groups[2].Success;
            }
            if ((m = Regex.Match(term, @"^('?[\w.\- ]*'?)\s*(<>|<=|>=|=|<|>)\s*('?[^']*'?)$")).Success)
            {
                string left = m.Groups[1].Value.Trim(), right = m.Groups[3].Value.Trim();
                int cmp = IsLiteral(left) ? -Compare(value(right), left) : Compare(value(left), right);
                if (IsLiteral(left) && IsLiteral(right)) cmp = string.Compare(left, right, StringComparison.Ordinal);
                return m.Groups[2].Value switch
                {
                    "=" => cmp == 0,
                    "<>" => cmp != 0,
                    "<" => cmp < 0,
                    ">" => cmp > 0,
                    "<=" => cmp <= 0,
                    _ => cmp >= 0
                };
            }
            throw new NotSupportedException("Where clause not supported: " + term);
        }

        private static bool IsLiteral(string s) => s.StartsWith('\'') || double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

        private static int Compare(object? value, string literal)
        {
            // A null value ranks below every literal except NULL, so x < 5 holds for a null x,
            // whereas in SQL that comparison is unknown.
            if (value == null) return literal.Equals("NULL", StringComparison.OrdinalIgnoreCase) ? 0 : -1;
            var text = literal.Trim('\'');
            if (value is IConvertible && value is not string && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return Convert.ToDouble(value, CultureInfo.InvariantCulture).CompareTo(number);
            return string.Compare(Convert.ToString(value, CultureInfo.InvariantCulture), text, StringComparison.Ordinal);
        }
    }
}
