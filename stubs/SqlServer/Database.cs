// Stand-in for SQL Server (not the real server): runs T-SQL batches on an in-memory SQLite
// database. It turns into SQLite the T-SQL that the library and its tests send: [schema].[table]
// names, N'...' literals, CREATE TABLE with IDENTITY(1,1), PRIMARY KEY and NOT NULL, IF EXISTS
// ... ELSE ..., BEGIN ... END, BEGIN/COMMIT TRANSACTION and SCOPE_IDENTITY(). Every table it
// creates is also written into sys_* tables laid out like SQL Server's sys.tables, sys.columns,
// sys.types, sys.indexes, sys.index_columns and sys.identity_columns, so catalog queries over
// sys.* run against the tables as the stand-in holds them. An identity column must be the whole
// primary key: it becomes SQLite's INTEGER PRIMARY KEY, which a trigger renumbers from the seed by
// the increment. Triggers also store 'True'/'False' written to a bit column as 1/0, and such a
// literal compared with a bit column's name is written as 1/0.
using System.Data;
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public enum SqlType { Int, Bit, Float, Decimal, DateTime, Guid, NVarChar, VarBinary }

public sealed record Column(string Name, SqlType Type, int Size = 4, int Precision = 18, int Scale = 0, bool IsMax = false);

/// <summary>
/// One statement's outcome: a result set (Columns and Rows), a row count, or an error.
/// </summary>
public sealed class Result
{
    public List<Column>? Columns;
    public List<object?[]> Rows = new();
    public long Count = -1;
    public string? Error;
    /// <summary>TDS's code for the statement: SELECT 0xC1, INSERT 0xC3, DELETE 0xC4, UPDATE 0xC5.</summary>
    public ushort Command;

    public static Result Failure(string message) => new() { Error = message };
}

internal enum TokenKind { Word, Name, Text, Number, Symbol }

internal readonly record struct Token(TokenKind Kind, string Text)
{
    public bool Is(string word) => (Kind == TokenKind.Word || Kind == TokenKind.Symbol) && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
}

internal abstract record Statement;
internal sealed record Simple(List<Token> Tokens) : Statement;
internal sealed record Block(List<Statement> Body) : Statement;
internal sealed record Condition(List<Token> Test, Statement Then, Statement? Else) : Statement;
internal sealed record Transaction(string Command) : Statement;

public sealed class Database : IDisposable
{
    private static readonly string[] TypeNames =
    {
        "int", "bigint", "smallint", "tinyint", "bit", "decimal", "numeric", "money", "smallmoney", "float", "real",
        "datetime", "datetime2", "date", "smalldatetime", "time", "datetimeoffset", "uniqueidentifier",
        "nvarchar", "varchar", "nchar", "char", "ntext", "text", "sysname", "xml",
        "varbinary", "binary", "image", "timestamp",
    };

    private static readonly HashSet<string> StatementStarts = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "IF", "ELSE", "BEGIN", "END", "COMMIT", "ROLLBACK",
    };

    private readonly SqliteConnection _connection = new("Data Source=:memory:");
    private readonly object _sync = new();
    private bool _inTransaction;
    private readonly Dictionary<long, (long Next, long Increment)> _identities = new();
    private long? _scopeIdentity;

    public Database()
    {
        _connection.Open();
        // One identity counter per table and one SCOPE_IDENTITY value are kept for this whole
        // Database. An insert by any caller therefore changes what the next SCOPE_IDENTITY()
        // returns, unlike SQL Server, where SCOPE_IDENTITY() is kept per session and scope.
        _connection.CreateFunction("next_identity", (long table) =>
        {
            var (next, increment) = _identities[table];
            _identities[table] = (next + increment, increment);
            return (_scopeIdentity = next).Value;
        });
        _connection.CreateFunction("scope_identity", () => _scopeIdentity);
        Execute(@"CREATE TABLE sys_schemas(schema_id INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE);
CREATE TABLE sys_tables(object_id INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE, schema_id INTEGER);
CREATE TABLE sys_types(user_type_id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE sys_columns(object_id INTEGER, column_id INTEGER, name TEXT COLLATE NOCASE, user_type_id INTEGER, max_length INTEGER, precision INTEGER, scale INTEGER, is_nullable INTEGER, is_identity INTEGER, is_computed INTEGER);
CREATE TABLE sys_indexes(object_id INTEGER, index_id INTEGER, is_primary_key INTEGER);
CREATE TABLE sys_index_columns(object_id INTEGER, index_id INTEGER, column_id INTEGER, key_ordinal INTEGER);
CREATE TABLE sys_identity_columns(object_id INTEGER, column_id INTEGER, seed_value INTEGER, increment_value INTEGER);
INSERT INTO sys_schemas VALUES(1, 'dbo');");
        for (int i = 0; i < TypeNames.Length; i++)
            Execute("INSERT INTO sys_types VALUES($id, $name)", ("$id", i + 1), ("$name", TypeNames[i]));
    }

    public void Dispose() => _connection.Dispose();

    /// <summary>
    /// Runs a batch under one lock. The first failing statement ends the batch with an error, and
    /// a transaction it left open is rolled back.
    /// </summary>
    public List<Result> Run(string sql, List<(string Name, object? Value)> parameters)
    {
        var results = new List<Result>();
        lock (_sync)
        {
            try
            {
                var tokens = Tokenize(sql);
                int pos = 0;
                foreach (var statement in ParseBlock(tokens, ref pos, false))
                    Run(statement, parameters, results);
            }
            catch (Exception ex)
            {
                results.Add(Result.Failure(ex.Message));
                // Here any failing statement ends the whole batch and rolls back an open
                // transaction. SQL Server with XACT_ABORT off differs: many statement errors, such
                // as a constraint violation, end only that statement, and the transaction stays
                // open while the batch runs on.
                if (_inTransaction) Execute("ROLLBACK");
                _inTransaction = false;
            }
        }
        return results;
    }

    private void Run(Statement statement, List<(string Name, object? Value)> parameters, List<Result> results)
    {
        switch (statement)
        {
            case Block block:
                foreach (var inner in block.Body) Run(inner, parameters, results);
                break;
            case Transaction transaction:
                // A BEGIN TRANSACTION inside an open one is ignored here, so the first COMMIT
                // commits everything. SQL Server instead raises @@TRANCOUNT on each nested BEGIN,
                // and an inner COMMIT only lowers it.
                if (transaction.Command == "BEGIN" && _inTransaction) break;
                if (transaction.Command != "BEGIN" && !_inTransaction) throw new InvalidOperationException($"The {transaction.Command} TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                Execute(transaction.Command);
                _inTransaction = transaction.Command == "BEGIN";
                break;
            case Condition condition:
                using (var command = Command($"SELECT CASE WHEN {Translate(condition.Test)} THEN 1 ELSE 0 END", parameters))
                {
                    if (Convert.ToInt64(command.ExecuteScalar()) == 1) Run(condition.Then, parameters, results);
                    else if (condition.Else != null) Run(condition.Else, parameters, results);
                }
                break;
            case Simple simple when simple.Tokens.Count > 1 && simple.Tokens[0].Is("CREATE") && simple.Tokens[1].Is("TABLE"):
                CreateTable(simple.Tokens);
                results.Add(new Result());
                break;
            case Simple simple:
                var result = Query(Translate(simple.Tokens), parameters);
                result.Command = simple.Tokens[0].Text.ToUpperInvariant() switch { "SELECT" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
                results.Add(result);
                break;
        }
    }

    private SqliteCommand Command(string sql, IEnumerable<(string Name, object? Value)> parameters)
    {
        var command = _connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
            if (sql.Contains(name, StringComparison.OrdinalIgnoreCase))
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command;
    }

    private void Execute(string sql, params (string Name, object? Value)[] parameters)
    {
        using var command = Command(sql, parameters);
        command.ExecuteNonQuery();
    }

    private Result Query(string sql, List<(string Name, object? Value)> parameters)
    {
        var result = new Result();
        var origins = new List<(string Name, string? Table, string? Column)>();
        using (var command = Command(sql, parameters))
        using (var reader = command.ExecuteReader())
        {
            if (reader.FieldCount == 0) return new Result { Count = reader.RecordsAffected };
            var schema = reader.GetSchemaTable();
            for (int i = 0; i < reader.FieldCount; i++)
                origins.Add((reader.GetName(i), schema.Rows[i]["BaseTableName"] as string, schema.Rows[i]["BaseColumnName"] as string));
            while (reader.Read())
            {
                var row = new object?[reader.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                result.Rows.Add(row);
            }
        }
        result.Columns = origins.Select((o, i) => Describe(o.Name, o.Table, o.Column, result.Rows, i)).ToList();
        result.Count = result.Rows.Count;
        return result;
    }

    /// <summary>
    /// A column read from a table takes its declared type from the catalog; any other column takes
    /// the type of its values.
    /// </summary>
    private Column Describe(string name, string? table, string? column, List<object?[]> rows, int index)
    {
        var values = rows.Select(r => r[index]).Where(v => v != null).ToList();
        if (!string.IsNullOrEmpty(table) && !string.IsNullOrEmpty(column))
        {
            using var command = Command(@"SELECT tp.name, c.max_length, c.precision, c.scale FROM sys_columns c
JOIN sys_tables t ON t.object_id = c.object_id JOIN sys_types tp ON tp.user_type_id = c.user_type_id
WHERE t.name = $table AND c.name = $column", new[] { ("$table", (object?)table), ("$column", column) });
            using var reader = command.ExecuteReader();
            if (reader.Read())
            {
                bool isMax = reader.GetInt32(1) == -1 || values.Any(v => Values.ToText(v!).Length > 4000);
                switch (reader.GetString(0))
                {
                    case "int": return new Column(name, SqlType.Int);
                    case "bigint": return new Column(name, SqlType.Int, 8);
                    case "smallint": return new Column(name, SqlType.Int, 2);
                    case "tinyint": return new Column(name, SqlType.Int, 1);
                    case "bit": return new Column(name, SqlType.Bit);
                    case "decimal":
                    case "numeric":
                    case "money":
                    case "smallmoney": return new Column(name, SqlType.Decimal, Precision: reader.GetInt32(2), Scale: reader.GetInt32(3));
                    case "float":
                    case "real": return new Column(name, SqlType.Float);
                    case "datetime":
                    case "datetime2":
                    case "date":
                    case "smalldatetime": return new Column(name, SqlType.DateTime);
                    case "uniqueidentifier": return new Column(name, SqlType.Guid);
                    case "varbinary":
                    case "binary":
                    case "image":
                    case "timestamp": return new Column(name, SqlType.VarBinary, IsMax: isMax);
                    default: return new Column(name, SqlType.NVarChar, IsMax: isMax);
                }
            }
        }
        if (values.Any(v => v is string)) return new Column(name, SqlType.NVarChar, IsMax: values.Any(v => Values.ToText(v!).Length > 4000));
        if (values.Any(v => v is byte[])) return new Column(name, SqlType.VarBinary, IsMax: values.Any(v => v is byte[] b && b.Length > 8000));
        if (values.Any(v => v is double)) return new Column(name, SqlType.Float);
        // A column that does not come straight from a table is typed by the values it returned. If
        // it has no rows or only nulls, it falls through to a 4-byte int. SQL Server would give
        // the declared type of the expression instead.
        return new Column(name, SqlType.Int, values.All(v => Values.ToLong(v!) is >= int.MinValue and <= int.MaxValue) ? 4 : 8);
    }

    private static List<Token> Tokenize(string sql)
    {
        var tokens = new List<Token>();
        char At(int i) => i < sql.Length ? sql[i] : '\0';
        int pos = 0;
        while (pos < sql.Length)
        {
            char c = sql[pos];
            int start = pos;
            if (char.IsWhiteSpace(c)) { pos++; continue; }
            if (c == '-' && At(pos + 1) == '-') { while (pos < sql.Length && sql[pos] != '\n') pos++; continue; }
            if (c == '/' && At(pos + 1) == '*') { int end = sql.IndexOf("*/", pos + 2, StringComparison.Ordinal); pos = end < 0 ? sql.Length : end + 2; continue; }
            if ((c == 'N' || c == 'n') && At(pos + 1) == '\'') { pos++; start++; c = '\''; }
            if (c == '\'')
            {
                pos++;
                while (true)
                {
                    if (pos >= sql.Length) throw new FormatException("Unclosed quotation mark after the character string.");
                    if (sql[pos] == '\'' && At(pos + 1) == '\'') { pos += 2; continue; }
                    if (sql[pos++] == '\'') break;
                }
                tokens.Add(new Token(TokenKind.Text, sql[start..pos]));
            }
            else if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"';
                var name = new StringBuilder();
                pos++;
                while (true)
                {
                    if (pos >= sql.Length) throw new FormatException("Unclosed quoted identifier.");
                    if (sql[pos] == close && At(pos + 1) == close) { name.Append(close); pos += 2; continue; }
                    if (sql[pos] == close) { pos++; break; }
                    name.Append(sql[pos++]);
                }
                tokens.Add(new Token(TokenKind.Name, name.ToString()));
            }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(pos + 1))))
            {
                while (pos < sql.Length && (char.IsLetterOrDigit(sql[pos]) || sql[pos] == '.')) pos++;
                tokens.Add(new Token(TokenKind.Number, sql[start..pos]));
            }
            else if (char.IsLetter(c) || c is '_' or '@' or '#')
            {
                while (pos < sql.Length && (char.IsLetterOrDigit(sql[pos]) || sql[pos] is '_' or '@' or '#' or '$')) pos++;
                tokens.Add(new Token(TokenKind.Word, sql[start..pos]));
            }
            else
            {
                string pair = sql.Substring(pos, Math.Min(2, sql.Length - pos));
                pos += pair is "<>" or "<=" or ">=" or "!=" or "||" ? 2 : 1;
                tokens.Add(new Token(TokenKind.Symbol, sql[start..pos]));
            }
        }
        return tokens;
    }

    private static List<Statement> ParseBlock(List<Token> tokens, ref int pos, bool untilEnd)
    {
        var statements = new List<Statement>();
        while (pos < tokens.Count)
        {
            if (tokens[pos].Is(";")) { pos++; continue; }
            if (untilEnd && tokens[pos].Is("END")) { pos++; return statements; }
            statements.Add(ParseStatement(tokens, ref pos));
        }
        if (untilEnd) throw new FormatException("Incorrect syntax: BEGIN without END.");
        return statements;
    }

    private static Statement ParseStatement(List<Token> tokens, ref int pos)
    {
        bool NextIsTransaction(int at) => at < tokens.Count && (tokens[at].Is("TRAN") || tokens[at].Is("TRANSACTION"));
        var first = tokens[pos];
        if (first.Is("BEGIN"))
        {
            if (NextIsTransaction(pos + 1)) { pos += 2; return new Transaction("BEGIN"); }
            pos++;
            return new Block(ParseBlock(tokens, ref pos, true));
        }
        if (first.Is("COMMIT") || first.Is("ROLLBACK"))
        {
            pos++;
            if (NextIsTransaction(pos)) pos++;
            return new Transaction(first.Text.ToUpperInvariant());
        }
        if (first.Is("IF"))
        {
            pos++;
            var test = ReadStatement(tokens, ref pos, false);
            var then = ParseStatement(tokens, ref pos);
            int look = pos;
            while (look < tokens.Count && tokens[look].Is(";")) look++;
            if (look >= tokens.Count || !tokens[look].Is("ELSE")) return new Condition(test, then, null);
            pos = look + 1;
            return new Condition(test, then, ParseStatement(tokens, ref pos));
        }
        return new Simple(ReadStatement(tokens, ref pos, first.Is("INSERT")));
    }

    /// <summary>
    /// A statement ends at a semicolon or where the next statement starts, outside parentheses and
    /// CASE ... END; SELECT continues an INSERT before VALUES and follows UNION.
    /// </summary>
    private static List<Token> ReadStatement(List<Token> tokens, ref int pos, bool isInsert)
    {
        var statement = new List<Token>();
        int depth = 0, cases = 0;
        while (pos < tokens.Count)
        {
            var token = tokens[pos];
            if (depth == 0 && cases == 0 && statement.Count > 0)
            {
                if (token.Is(";")) break;
                if (token.Kind == TokenKind.Word && StatementStarts.Contains(token.Text))
                {
                    bool continues = token.Is("SELECT") && ((isInsert && !statement.Any(t => t.Is("VALUES"))) || statement[^1].Is("UNION") || statement[^1].Is("ALL"));
                    if (!continues) break;
                }
            }
            if (token.Is("(")) depth++;
            else if (token.Is(")")) depth--;
            else if (token.Is("CASE")) cases++;
            else if (token.Is("END") && cases > 0) cases--;
            statement.Add(token);
            pos++;
        }
        return statement;
    }

    private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    /// <summary>
    /// Writes the tokens back as SQLite: [schema].[table] and dbo.table become "table", sys.x
    /// becomes sys_x, WITH(NOLOCK) is dropped, 0x.. becomes X'..' and 'True'/'False' next to
    /// =, &lt;&gt; or != and a bit column's name becomes 1/0.
    /// </summary>
    private string Translate(List<Token> tokens)
    {
        bool IsBit(int column, int op)
        {
            if (column < 0 || column >= tokens.Count || tokens[op].Text is not ("=" or "<>" or "!=") || tokens[column].Kind is not (TokenKind.Name or TokenKind.Word)) return false;
            using var command = Command(@"SELECT 1 FROM sys_columns c JOIN sys_types tp ON tp.user_type_id = c.user_type_id
WHERE tp.name = 'bit' AND c.name = $name", new[] { ("$name", (object?)tokens[column].Text) });
            return command.ExecuteScalar() != null;
        }
        var sql = new StringBuilder();
        for (int i = 0; i < tokens.Count; i++)
        {
            var token = tokens[i];
            if (token.Is("WITH") && i + 3 < tokens.Count && tokens[i + 1].Is("(") && tokens[i + 2].Is("NOLOCK") && tokens[i + 3].Is(")"))
            {
                i += 3;
                continue;
            }
            string text;
            if (i + 2 < tokens.Count && tokens[i + 1].Is(".") && tokens[i + 2].Kind is TokenKind.Name or TokenKind.Word
                && (token.Kind == TokenKind.Name || token.Is("dbo") || token.Is("sys")))
            {
                text = token.Is("sys") ? "sys_" + tokens[i + 2].Text : Quote(tokens[i + 2].Text);
                i += 2;
            }
            else if (token.Kind == TokenKind.Name) text = Quote(token.Text);
            else if (token.Kind == TokenKind.Number && token.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) text = $"X'{token.Text[2..]}'";
            else if (token.Kind == TokenKind.Text && token.Text.ToLowerInvariant() is "'true'" or "'false'" && (IsBit(i - 2, i - 1) || IsBit(i + 2, i + 1)))
                text = token.Text.Equals("'true'", StringComparison.OrdinalIgnoreCase) ? "1" : "0";
            else text = token.Text;
            bool joined = sql.Length == 0 || text == "." || sql[^1] == '.';
            sql.Append(joined ? text : " " + text);
        }
        return sql.ToString();
    }

    private static (string Schema, string Table) ReadTableName(List<Token> tokens, ref int pos)
    {
        string first = tokens[pos++].Text;
        if (pos < tokens.Count && tokens[pos].Is("."))
        {
            pos++;
            return (first, tokens[pos++].Text);
        }
        return ("dbo", first);
    }

    /// <summary>
    /// Creates the SQLite table and records it, with its columns, primary key and identity, in the
    /// sys_* catalog.
    /// </summary>
    private void CreateTable(List<Token> tokens)
    {
        int pos = 2;
        var (schema, table) = ReadTableName(tokens, ref pos);
        if (pos >= tokens.Count || !tokens[pos].Is("(")) throw new FormatException("Incorrect syntax near CREATE TABLE.");
        var items = new List<List<Token>> { new() };
        int depth = 0;
        for (pos++; pos < tokens.Count; pos++)
        {
            var token = tokens[pos];
            if (token.Is("(")) depth++;
            if (token.Is(")") && depth-- == 0) break;
            if (token.Is(",") && depth == 0) items.Add(new());
            else items[^1].Add(token);
        }

        var columns = new List<(string Name, string Type, string? Args, bool NotNull, bool Identity, long Seed, long Increment, List<Token>? Default)>();
        var primaryKey = new List<string>();
        foreach (var item in items.Where(i => i.Count > 0))
        {
            int at = item[0].Is("CONSTRAINT") ? 2 : 0;
            if (item[at].Is("PRIMARY"))
            {
                primaryKey.AddRange(item.Skip(at).Where(t => t.Kind is TokenKind.Name || (t.Kind == TokenKind.Word && !t.Is("PRIMARY") && !t.Is("KEY") && !t.Is("CLUSTERED") && !t.Is("NONCLUSTERED") && !t.Is("ASC") && !t.Is("DESC"))).Select(t => t.Text));
                continue;
            }
            string name = item[0].Text;
            string type = item[1].Text.ToLowerInvariant();
            int i = 2;
            string? args = null;
            if (i < item.Count && item[i].Is("("))
            {
                var parts = new List<string>();
                for (i++; !item[i].Is(")"); i++) parts.Add(item[i].Text);
                args = string.Concat(parts);
                i++;
            }
            bool notNull = false, identity = false;
            long seed = 1, increment = 1;
            List<Token>? defaultValue = null;
            for (; i < item.Count; i++)
            {
                if (item[i].Is("NOT") && i + 1 < item.Count && item[i + 1].Is("NULL")) { notNull = true; i++; }
                else if (item[i].Is("PRIMARY")) { primaryKey.Add(name); i++; }
                else if (item[i].Is("IDENTITY"))
                {
                    identity = true;
                    if (i + 5 < item.Count && item[i + 1].Is("("))
                    {
                        seed = long.Parse(item[i + 2].Text, CultureInfo.InvariantCulture);
                        increment = long.Parse(item[i + 4].Text, CultureInfo.InvariantCulture);
                        i += 5;
                    }
                }
                else if (item[i].Is("DEFAULT"))
                {
                    defaultValue = new List<Token>();
                    while (i + 1 < item.Count && !item[i + 1].Is("NOT") && !item[i + 1].Is("NULL") && !item[i + 1].Is("PRIMARY") && !item[i + 1].Is("IDENTITY") && !item[i + 1].Is("CONSTRAINT"))
                        defaultValue.Add(item[++i]);
                }
            }
            if (Array.IndexOf(TypeNames, type) < 0) throw new FormatException($"Column, parameter, or variable #{columns.Count + 1}: Cannot find data type {type}.");
            columns.Add((name, type, args, notNull, identity, seed, increment, defaultValue));
        }

        string? rowId = columns.Where(c => c.Identity).Select(c => c.Name).FirstOrDefault();
        if (rowId != null && (primaryKey.Count != 1 || !primaryKey[0].Equals(rowId, StringComparison.OrdinalIgnoreCase)))
            throw new NotSupportedException("The stand-in supports an identity column only as the whole primary key.");
        // The schema is dropped from the SQLite table name, so the same table name under two
        // schemas collides here. SQL Server keeps such tables apart.
        var ddl = new StringBuilder($"CREATE TABLE {Quote(table)} (");
        ddl.Append(string.Join(", ", columns.Select(c =>
        {
            if (c.Identity) return Quote(c.Name) + " INTEGER PRIMARY KEY";
            bool isText = c.Type is "nvarchar" or "varchar" or "nchar" or "char" or "ntext" or "text" or "sysname";
            string declared = c.Args == null || c.Args.Equals("max", StringComparison.OrdinalIgnoreCase) ? c.Type : $"{c.Type}({c.Args})";
            return Quote(c.Name) + " " + declared + (isText ? " COLLATE NOCASE" : "") + (c.NotNull ? " NOT NULL" : "")
                + (c.Default == null ? "" : " DEFAULT " + Translate(c.Default));
        })));
        if (rowId == null && primaryKey.Count > 0) ddl.Append(", PRIMARY KEY (" + string.Join(", ", primaryKey.Select(Quote)) + ")");
        ddl.Append(')');
        Execute(ddl.ToString());

        // Catalog rows are written only by CREATE TABLE. After a later DROP TABLE or ALTER TABLE,
        // the sys_* rows stay as first written, whereas SQL Server's catalog views follow the
        // change.
        Execute("INSERT INTO sys_schemas(name) SELECT $name WHERE NOT EXISTS (SELECT 1 FROM sys_schemas WHERE name = $name)", ("$name", schema));
        Execute("INSERT INTO sys_tables(name, schema_id) SELECT $table, schema_id FROM sys_schemas WHERE name = $schema", ("$table", table), ("$schema", schema));
        long objectId;
        using (var command = Command("SELECT last_insert_rowid()", Array.Empty<(string, object?)>())) objectId = (long)command.ExecuteScalar()!;
        if (primaryKey.Count > 0) Execute("INSERT INTO sys_indexes VALUES($id, 1, 1)", ("$id", objectId));
        for (int i = 0; i < columns.Count; i++)
        {
            var c = columns[i];
            int keyOrder = primaryKey.FindIndex(k => k.Equals(c.Name, StringComparison.OrdinalIgnoreCase)) + 1;
            var (maxLength, precision, scale) = Sizes(c.Type, c.Args);
            Execute(@"INSERT INTO sys_columns SELECT $id, $column, $name, user_type_id, $max, $precision, $scale, $nullable, $identity, 0
FROM sys_types WHERE name = $type",
                ("$id", objectId), ("$column", i + 1), ("$name", c.Name), ("$max", maxLength), ("$precision", precision), ("$scale", scale),
                ("$nullable", c.NotNull || c.Identity || keyOrder > 0 ? 0 : 1), ("$identity", c.Identity ? 1 : 0), ("$type", c.Type));
            if (keyOrder > 0) Execute("INSERT INTO sys_index_columns VALUES($id, 1, $column, $order)", ("$id", objectId), ("$column", i + 1), ("$order", keyOrder));
            if (c.Identity)
            {
                Execute("INSERT INTO sys_identity_columns VALUES($id, $column, $seed, $increment)", ("$id", objectId), ("$column", i + 1), ("$seed", c.Seed), ("$increment", c.Increment));
                _identities[objectId] = (c.Seed, c.Increment);
            }
        }
        var bits = columns.Where(c => c.Type == "bit").Select(c => Quote(c.Name))
            .Select(c => $"{c} = CASE WHEN lower({c}) IN ('true', 'false') THEN lower({c}) = 'true' ELSE {c} END").ToList();
        // After each insert, this trigger overwrites any value given for the identity column with
        // the next number from the counter. SQL Server instead rejects an explicit identity value
        // unless IDENTITY_INSERT is on.
        var onInsert = rowId == null ? bits : bits.Prepend($"{Quote(rowId)} = next_identity({objectId})").ToList();
        foreach (var (when, sets) in new[] { ("INSERT", onInsert), ("UPDATE", bits) })
            if (sets.Count > 0)
                Execute($"CREATE TRIGGER {Quote(table + "_" + when)} AFTER {when} ON {Quote(table)} BEGIN UPDATE {Quote(table)} SET {string.Join(", ", sets)} WHERE rowid = NEW.rowid; END");
    }

    /// <summary>
    /// max_length, precision and scale as SQL Server's sys.columns gives them: nvarchar counts
    /// bytes, and max is -1.
    /// </summary>
    private static (int MaxLength, int Precision, int Scale) Sizes(string type, string? args)
    {
        var parts = (args ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
        bool isMax = parts.Length > 0 && parts[0].Equals("max", StringComparison.OrdinalIgnoreCase);
        int Arg(int index, int fallback) => parts.Length > index && !isMax ? int.Parse(parts[index], CultureInfo.InvariantCulture) : fallback;
        switch (type)
        {
            case "int": return (4, 10, 0);
            case "bigint": return (8, 19, 0);
            case "smallint": return (2, 5, 0);
            case "tinyint": return (1, 3, 0);
            case "bit": return (1, 1, 0);
            case "decimal":
            case "numeric":
                int precision = Arg(0, 18);
                return (precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17, precision, Arg(1, 0));
            case "money": return (8, 19, 4);
            case "smallmoney": return (4, 10, 4);
            case "float": return (8, 53, 0);
            case "real": return (4, 24, 0);
            case "datetime": return (8, 23, 3);
            case "datetime2": return (8, 27, 7);
            case "date": return (3, 10, 0);
            case "smalldatetime": return (4, 16, 0);
            case "time": return (5, 16, 7);
            case "datetimeoffset": return (10, 34, 7);
            case "uniqueidentifier": return (16, 0, 0);
            case "nvarchar":
            case "nchar": return (isMax ? -1 : Arg(0, 1) * 2, 0, 0);
            case "varchar":
            case "char":
            case "varbinary":
            case "binary": return (isMax ? -1 : Arg(0, 1), 0, 0);
            case "sysname": return (256, 0, 0);
            case "timestamp": return (8, 0, 0);
            case "xml": return (-1, 0, 0);
            default: return (16, 0, 0);
        }
    }
}

/// <summary>
/// Converts between SQLite's stored values and the .NET values TDS encodes.
/// </summary>
internal static class Values
{
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static long ToLong(object value) => value switch
    {
        long l => l,
        double d => (long)d,
        string s when bool.TryParse(s, out bool b) => b ? 1 : 0,
        _ => Convert.ToInt64(value, Invariant),
    };

    public static bool ToBool(object value) => ToDouble(value) != 0;

    public static double ToDouble(object value) => Convert.ToDouble(value, Invariant);

    public static decimal ToDecimal(object value) => value is double d ? (decimal)d : Convert.ToDecimal(value, Invariant);

    public static DateTime ToDateTime(object value) => value is string s ? DateTime.Parse(s, Invariant) : Convert.ToDateTime(value, Invariant);

    public static Guid ToGuid(object value) => value is byte[] b && b.Length == 16 ? new Guid(b) : Guid.Parse(ToText(value));

    public static string ToText(object value) => value is double d ? d.ToString("R", Invariant) : Convert.ToString(value, Invariant) ?? "";

    public static string DateText(DateTime value) => value.ToString(value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", Invariant);

    public static decimal Power(int scale)
    {
        decimal result = 1;
        for (int i = 0; i < scale; i++) result *= 10;
        return result;
    }
}
