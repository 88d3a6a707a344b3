// Stand-in for MS SQL Server's T-SQL dialect (part of the SqlClient stand-in): turns the statements the parts send into
// SQLite's (top n, isnull(, dbo., N'...', the sysobjects drop before CREATE TABLE) and does BULK INSERT itself.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    internal static class TSqlToSqlite
    {
        const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        const string Name = @"(?:\[(?:[^\]]|\]\])*\]|\w+)";
        const string Literal = @"'(?:[^']|'')*'";

        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"if\s+exists\s*\(\s*select\s+\*\s+from\s+dbo\.sysobjects\b.*?=\s*1\s*\)\s*drop\s+table\s+(" + Name + ")",
                "drop table if exists $1;", Opt);
            // Work on the text outside string literals: each literal becomes \u0001n\u0002 meanwhile.
            var literals = new List<string>();
            sql = Regex.Replace(sql, @"(?:\bN)?(" + Literal + ")", m => { literals.Add(m.Groups[1].Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", Opt);
            sql = Regex.Replace(sql, @"\bdbo\.", "", Opt);
            Match top;
            while ((top = Regex.Match(sql, @"\btop\s+(\d+)\s+", Opt | RegexOptions.RightToLeft)).Success)
            {
                // "select top n ..." ends at the parenthesis that closes its subquery, or at the end.
                int end = top.Index + top.Length, depth = 0;
                for (; end < sql.Length && (sql[end] != ')' || depth-- > 0); end++)
                    if (sql[end] == '(') depth++;
                sql = sql.Substring(0, top.Index) + sql.Substring(top.Index + top.Length, end - top.Index - top.Length)
                    + " limit " + top.Groups[1].Value + sql.Substring(end);
            }
            return Regex.Replace(sql, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        // BULK INSERT [db].dbo.[T] FROM 'file' WITH (FIELDTERMINATOR = '..', ROWTERMINATOR = '..'): loads the file's rows
        // into T (an empty value as NULL). Returns null for any other statement.
        internal static int? BulkInsert(string sql, SqliteConnection connection)
        {
            Match m = Regex.Match(sql, @"^\s*bulk\s+insert\s+(?:" + Name + @"?\.\w*\.)?(" + Name + @")\s*from\s*(" + Literal + @")\s*(?:with\s*\((.*)\))?\s*$", Opt);
            if (!m.Success) return null;
            string fields = Terminator(m.Groups[3].Value, "FIELDTERMINATOR", "\t"), rows = Terminator(m.Groups[3].Value, "ROWTERMINATOR", "\n");
            string text = File.ReadAllText(Unquote(m.Groups[2].Value));
            if (rows.EndsWith("\n")) text = text.Replace("\r\n", "\n");   // as SQL Server: \n stands for a line end
            int count = 0;
            using (SqliteTransaction transaction = connection.BeginTransaction())
            using (SqliteCommand insert = connection.CreateCommand())
            {
                foreach (string row in text.Split(new[] { rows }, StringSplitOptions.None))
                {
                    if (row.Length == 0) continue;
                    string[] values = row.Split(new[] { fields }, StringSplitOptions.None);
                    var names = new string[values.Length];
                    insert.Parameters.Clear();
                    for (int i = 0; i < values.Length; i++)
                        insert.Parameters.AddWithValue(names[i] = "@p" + i, values[i].Length == 0 ? (object)DBNull.Value : values[i]);
                    insert.CommandText = "insert into " + m.Groups[1].Value + " values (" + string.Join(",", names) + ")";
                    count += insert.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            return count;
        }

        static string Terminator(string options, string name, string byDefault)
        {
            Match m = Regex.Match(options, name + @"\s*=\s*(" + Literal + ")", Opt);
            return m.Success ? Regex.Unescape(Unquote(m.Groups[1].Value)) : byDefault;
        }

        static string Unquote(string literal) { return literal.Substring(1, literal.Length - 2).Replace("''", "'"); }
    }
}
