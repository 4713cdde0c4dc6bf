// Stand-in SQL Server (stubs/SqlServer): translates the T-SQL that the Fichas queries use into SQLite.
// Only what the project's code sends: TOP n, CONVERT(DATE, x), CONVERT(date, 'yyyyMMdd'),
// CONVERT(VARCHAR(n), x, 120), date literals 'yyyyMMdd HH:mm:ss', scope_identity() after an
// INSERT without ';', IDENTITY keys and GO lines in scripts.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    /// <summary>
    /// Applies each regex rewrite to the whole batch before splitting it, then turns a TOP n at the
    /// start of a statement into LIMIT. Any other T-SQL reaches SQLite unchanged and may fail
    /// there, although SQL Server would accept it.
    /// </summary>
    public static class Traductor
    {
        const RegexOptions Opc = RegexOptions.IgnoreCase;

        public static List<string> Traducir(string tsql)
        {
            string sql = Regex.Replace(tsql, @"^\s*GO\s*$", ";", Opc | RegexOptions.Multiline);
            sql = Regex.Replace(sql, @"'(\d{4})(\d{2})(\d{2}) (\d{2}:\d{2}:\d{2})'", "'$1-$2-$3 $4'");
            sql = Regex.Replace(sql, @"CONVERT\s*\(\s*DATE\s*,\s*'(\d{4})(\d{2})(\d{2})'\s*\)", "date('$1-$2-$3')", Opc);
            sql = Regex.Replace(sql, @"CONVERT\s*\(\s*DATE\s*,\s*([\w.]+)\s*\)", "date($1)", Opc);
            sql = Regex.Replace(sql, @"CONVERT\s*\(\s*VARCHAR\s*\(\s*(\d+)\s*\)\s*,\s*([\w.]+)\s*,\s*120\s*\)",
                "substr(strftime('%Y-%m-%d %H:%M:%S', $2), 1, $1)", Opc);
            sql = Regex.Replace(sql, @"scope_identity\s*\(\s*\)", "last_insert_rowid()", Opc);
            sql = Regex.Replace(sql, @"\)\s*(SELECT\s+CAST\s*\(\s*last_insert_rowid)", "); $1", Opc);
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*(NOT\s+NULL\s+)?PRIMARY\s+KEY",
                "INTEGER PRIMARY KEY AUTOINCREMENT", Opc);

            List<string> sentencias = new List<string>();
            foreach (string sentencia in Separar(sql))
            {
                string s = sentencia;
                Match top = Regex.Match(s, @"^\s*SELECT\s+TOP\s+(\d+)", Opc);
                if (top.Success)
                    s = "SELECT " + s.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
                sentencias.Add(s);
            }
            return sentencias;
        }

        // Splits on ';' outside quotes and comments; drops empty statements.
        static IEnumerable<string> Separar(string sql)
        {
            StringBuilder actual = new StringBuilder();
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    int fin = sql.IndexOf('\'', i + 1);
                    while (fin >= 0 && fin + 1 < sql.Length && sql[fin + 1] == '\'')
                        fin = sql.IndexOf('\'', fin + 2);
                    if (fin < 0) fin = sql.Length - 1;
                    actual.Append(sql, i, fin - i + 1);
                    i = fin;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int fin = sql.IndexOf('\n', i);
                    i = fin < 0 ? sql.Length : fin;
                    actual.Append('\n');
                }
                else if (c == ';')
                {
                    if (actual.ToString().Trim().Length > 0) yield return actual.ToString().Trim();
                    actual.Clear();
                }
                else
                    actual.Append(c);
            }
            if (actual.ToString().Trim().Length > 0) yield return actual.ToString().Trim();
        }
    }
}
