// Stand-in for SQL Server: reads the T-SQL that TEST4's pages send with ScriptDom and runs it in SQLite.
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>What one statement of a batch gave back: its columns and rows (a query), or the rows it changed.</summary>
public sealed class Result
{
    public string[] Columns = Array.Empty<string>();
    public List<string[]> Rows = new();
    public int Count;
}

/// <summary>A failed statement, sent to the client as a TDS error.</summary>
public sealed class SqlError(int number, string message) : Exception(message)
{
    public int Number { get; } = number;
}

/// <summary>One client's session on the SQLite file.</summary>
public sealed class Sql : IDisposable
{
    readonly SqliteConnection conn;

    public Sql(string file)
    {
        conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
        conn.Open();
        conn.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        conn.CreateFunction("tsql_left", (string s, long n) => s?.Substring(0, (int)Math.Min(n, s.Length)));
    }

    /// <summary>Creates the tables of the schema script in a new database file.</summary>
    public static void CreateIfNew(string file, string schemaFile)
    {
        if (File.Exists(file)) return;
        using var sql = new Sql(file);
        sql.Run(File.ReadAllText(schemaFile), _ => { });
    }

    /// <summary>Runs a T-SQL batch statement by statement, handing each result on; stops at the first failure.</summary>
    public void Run(string batch, Action<Result> each)
    {
        foreach (var statement in Translate(batch))
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = statement;
            var result = new Result();
            try
            {
                using var reader = cmd.ExecuteReader();
                result.Columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                while (reader.Read())
                    result.Rows.Add(Enumerable.Range(0, reader.FieldCount)
                        .Select(i => reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))
                        .ToArray());
                result.Count = reader.FieldCount > 0 ? result.Rows.Count : reader.RecordsAffected;
            }
            catch (SqliteException e)
            {
                var noTable = System.Text.RegularExpressions.Regex.Match(e.Message, "no such table: ([^']+)");
                if (noTable.Success) throw new SqlError(208, $"Invalid object name '{noTable.Groups[1].Value}'.");
                throw new SqlError(50000, e.Message);
            }
            each(result);
        }
    }

    /// <summary>Splits a T-SQL batch into statements written the way SQLite reads them.</summary>
    public static List<string> Translate(string batch)
    {
        var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(batch), out var errors);
        if (errors.Count > 0) throw new SqlError(102, errors[0].Message);
        var tokens = script.ScriptTokenStream;
        int Next(int i)
        {
            do i++; while (i < tokens.Count && tokens[i].TokenType is TSqlTokenType.WhiteSpace or TSqlTokenType.SingleLineComment or TSqlTokenType.MultilineComment);
            return i;
        }
        bool NextIs(int i, TSqlTokenType type) => Next(i) < tokens.Count && tokens[Next(i)].TokenType == type;

        var statements = new List<string>();
        foreach (var statement in script.Batches.SelectMany(b => b.Statements))
        {
            var text = new System.Text.StringBuilder();
            for (int i = statement.FirstTokenIndex; i <= statement.LastTokenIndex; i++)
            {
                var token = tokens[i];
                string word = token.Text.Trim('[', ']');
                if (i == statement.FirstTokenIndex && statement is InsertStatement && !NextIs(i, TSqlTokenType.Into))
                    text.Append(token.Text).Append(" Into");          // Insert T ... -> Insert Into T ...
                else if (i == statement.FirstTokenIndex && statement is DeleteStatement && !NextIs(i, TSqlTokenType.From))
                    text.Append(token.Text).Append(" From");          // delete T Where ... -> delete From T Where ...
                else if (token.TokenType == TSqlTokenType.Left && NextIs(i, TSqlTokenType.LeftParenthesis))
                    text.Append("tsql_left");
                else if (token.TokenType == TSqlTokenType.Identifier && word.Equals("isnull", StringComparison.OrdinalIgnoreCase) && NextIs(i, TSqlTokenType.LeftParenthesis))
                    text.Append("ifnull");
                else if (token.TokenType is TSqlTokenType.Identifier or TSqlTokenType.QuotedIdentifier && word.Equals("dbo", StringComparison.OrdinalIgnoreCase) && NextIs(i, TSqlTokenType.Dot))
                    i = Next(i);                                      // [dbo].[T] -> [T]: one database, one schema
                else
                    text.Append(token.Text);
            }
            statements.Add(text.ToString());
        }
        return statements;
    }

    public void Dispose() => conn.Dispose();
}
