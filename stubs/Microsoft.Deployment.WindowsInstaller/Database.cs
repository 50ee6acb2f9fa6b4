// Stand-in for the WiX DTF Database (Microsoft.Deployment.WindowsInstaller): the installer's tables,
// held in memory. It runs the plain forms of installer SQL its callers use:
//   INSERT INTO t (c, ...) VALUES (v, ...)          (the first insert into a table fixes its columns)
//   UPDATE t SET c=v, ... [WHERE c=v [AND c=v ...]]
//   SELECT c FROM t [WHERE ...]                     (ExecuteScalar: the first row's value)
// Names may be in `backticks`, strings in 'quotes', other values are integers. A table or column
// that does not exist fails the query, as in Windows Installer.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class Database
    {
        private readonly Dictionary<string, List<string>> columns = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, List<Dictionary<string, object>>> rows = new Dictionary<string, List<Dictionary<string, object>>>();

        public void Execute(string sql)
        {
            sql = sql.Replace("`", string.Empty).Trim();
            Match m = Regex.Match(sql, @"^INSERT\s+INTO\s+(\w+)\s*\((.*)\)\s*VALUES\s*\((.*)\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                this.Insert(m.Groups[1].Value, SplitList(m.Groups[2].Value), SplitList(m.Groups[3].Value).Select(ParseValue).ToList());
                return;
            }

            m = Regex.Match(sql, @"^UPDATE\s+(\w+)\s+SET\s+(.*?)(?:\s+WHERE\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
            {
                throw new InstallerException("Bad query syntax: " + sql);
            }

            string table = m.Groups[1].Value;
            var sets = ParseAssignments(table, m.Groups[2].Value, @"\s*,\s*");
            foreach (var row in this.Select(table, m.Groups[3].Value))
            {
                foreach (var set in sets)
                {
                    row[set.Key] = set.Value;
                }
            }
        }

        public object ExecuteScalar(string sql)
        {
            sql = sql.Replace("`", string.Empty).Trim();
            Match m = Regex.Match(sql, @"^SELECT\s+(\w+)\s+FROM\s+(\w+)(?:\s+WHERE\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
            {
                throw new InstallerException("Bad query syntax: " + sql);
            }

            string column = m.Groups[1].Value;
            this.CheckColumn(m.Groups[2].Value, column);
            var row = this.Select(m.Groups[2].Value, m.Groups[3].Value).FirstOrDefault();
            return row == null ? null : row[column];
        }

        private void Insert(string table, List<string> names, List<object> values)
        {
            if (names.Count != values.Count)
            {
                throw new InstallerException("Bad query syntax: column and value counts differ");
            }

            // The first insert into an unknown table creates it with that insert's columns; in
            // Windows Installer an INSERT into a table the database does not hold fails instead.
            if (!this.columns.ContainsKey(table))
            {
                this.columns[table] = names;
                this.rows[table] = new List<Dictionary<string, object>>();
            }

            var row = this.columns[table].ToDictionary(c => c, c => (object)null);
            for (int i = 0; i < names.Count; i++)
            {
                this.CheckColumn(table, names[i]);
                row[names[i]] = values[i];
            }

            // No primary key is checked, so a second insert with the same key adds another row;
            // Windows Installer rejects an INSERT whose primary key values match an existing row.
            this.rows[table].Add(row);
        }

        private IEnumerable<Dictionary<string, object>> Select(string table, string where)
        {
            var conditions = string.IsNullOrEmpty(where) ? new Dictionary<string, object>() : ParseAssignments(table, where, @"\s+AND\s+");
            this.CheckColumn(table, null);
            return this.rows[table].Where(r => conditions.All(c => Equals(r[c.Key], c.Value))).ToList();
        }

        private Dictionary<string, object> ParseAssignments(string table, string text, string separator)
        {
            var result = new Dictionary<string, object>();
            foreach (string part in Regex.Split(text, separator + @"(?=(?:[^']*'[^']*')*[^']*$)", RegexOptions.IgnoreCase))
            {
                int equals = part.IndexOf('=');
                if (equals <= 0)
                {
                    throw new InstallerException("Bad query syntax: " + text);
                }

                string name = part.Substring(0, equals).Trim();
                this.CheckColumn(table, name);
                result[name] = ParseValue(part.Substring(equals + 1));
            }

            return result;
        }

        private void CheckColumn(string table, string column)
        {
            if (!this.columns.ContainsKey(table))
            {
                throw new InstallerException("No such table: " + table);
            }

            if (column != null && !this.columns[table].Contains(column))
            {
                throw new InstallerException(string.Format("No column {0} in table {1}", column, table));
            }
        }

        private static List<string> SplitList(string text)
        {
            return Regex.Split(text, @"\s*,\s*(?=(?:[^']*'[^']*')*[^']*$)").Select(s => s.Trim()).ToList();
        }

        private static object ParseValue(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '\'' && text[text.Length - 1] == '\'')
            {
                return text.Substring(1, text.Length - 2);
            }

            int number;
            if (int.TryParse(text, out number))
            {
                return number;
            }

            throw new InstallerException("Bad value: " + text);
        }
    }
}
