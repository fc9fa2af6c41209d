// Stand-in for Microsoft SQL Server (not available here): the databases (one SQLite file each), their
// catalog of T-SQL types and modules, and the per-connection session state.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed class ColDef
{
    public string Name { get; set; }
    public string TypeText { get; set; }
    public bool Nullable { get; set; } = true;
    public bool Identity { get; set; }
    public long Seed { get; set; } = 1;
    public string Default { get; set; }
    [System.Text.Json.Serialization.JsonIgnore] SqlType _t;
    [System.Text.Json.Serialization.JsonIgnore] public SqlType Type { get => _t ??= SqlType.Parse(TypeText); set { _t = value; TypeText = value.ToString(); } }
}

public sealed class TableDef
{
    public string Name; public List<ColDef> Cols = new(); public string SqlName; public bool Temp; public DbInfo Db;
    public ColDef IdentityCol => Cols.FirstOrDefault(c => c.Identity);
    public ColDef Col(string n) => Cols.FirstOrDefault(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase));
}

public sealed class ModuleDef { public string Name; public char Kind; public string Text; public TSqlFragment Parsed; }

public sealed class DbInfo
{
    public string Name; public string Path; public int Id; public DateTime Created;
    public string Alias => "d" + Id.ToString(CultureInfo.InvariantCulture);
    public DbCatalog Cat;
}

/// <summary>The objects of one database, kept in its file in the table __tsql_objects.</summary>
public sealed class DbCatalog
{
    public readonly Dictionary<string, TableDef> TablesByName = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, ModuleDef> Modules = new(StringComparer.OrdinalIgnoreCase);
    public TableDef Table(string n) => TablesByName.TryGetValue(n, out var t) ? t : null;
    public ModuleDef Module(string n) => Modules.TryGetValue(n, out var m) ? m : null;
    public IEnumerable<(string name, char kind)> Objects() => TablesByName.Values.Select(t => (t.Name, 'U')).Concat(Modules.Values.Select(m => (m.Name, m.Kind)));
}

public sealed class Engine
{
    public readonly string DataDir;
    readonly ConcurrentDictionary<string, DbInfo> _dbs = new(StringComparer.OrdinalIgnoreCase);
    public readonly SemaphoreSlim Gate = new(1, 1);
    /// <summary>
    /// Increment returns the new value, so a database without a stored id gets 6 or more, whereas
    /// SQL Server gives its first user database id 5.
    /// </summary>
    int _nextId = 5, _nextSpid = 50;
    public int NextSpid() => Interlocked.Increment(ref _nextSpid);
    public volatile int CatalogVersion;

    public Engine(string dataDir)
    {
        DataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(DataDir);
        var idFile = Path.Combine(DataDir, "databases.txt");
        // databases.txt keeps name<TAB>id so that ids stay stable
        var ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        if (File.Exists(idFile))
            foreach (var line in File.ReadAllLines(idFile))
            {
                var p = line.Split('\t');
                if (p.Length == 2 && int.TryParse(p[1], out var id)) ids[p[0]] = id;
            }
        foreach (var f in Directory.GetFiles(DataDir, "*.mdf.sqlite"))
        {
            var name = Path.GetFileName(f)[..^".mdf.sqlite".Length];
            int id = ids.TryGetValue(name, out var i) ? i : 0;
            Register(name, f, id);
        }
        foreach (var sys in new[] { ("master", 1), ("tempdb", 2), ("model", 3), ("msdb", 4) })
            if (GetDb(sys.Item1) == null) CreateDbFile(sys.Item1, sys.Item2);
    }

    DbInfo Register(string name, string path, int id)
    {
        if (id <= 0) id = Interlocked.Increment(ref _nextId);
        else if (id > _nextId) _nextId = id;
        var d = new DbInfo { Name = name, Path = path, Id = id, Created = File.GetCreationTimeUtc(path) };
        _dbs[name] = d;
        SaveIds();
        return d;
    }

    void SaveIds()
    {
        lock (_dbs) File.WriteAllLines(Path.Combine(DataDir, "databases.txt"), _dbs.Values.OrderBy(d => d.Id).Select(d => d.Name + "\t" + d.Id));
    }

    public DbInfo GetDb(string name) => name != null && _dbs.TryGetValue(name.Trim(), out var d) ? d : null;
    public DbInfo GetDbById(long id) => _dbs.Values.FirstOrDefault(d => d.Id == id);
    public IEnumerable<DbInfo> AllDbs() => _dbs.Values.OrderBy(d => d.Id);

    static string SafeFile(string name)
    {
        foreach (var c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
        return name;
    }

    public DbInfo CreateDbFile(string name, int id = 0)
    {
        if (GetDb(name) != null) throw new SqlError(1801, 16, $"Database '{name}' already exists. Choose a different database name.");
        var path = Path.Combine(DataDir, SafeFile(name) + ".mdf.sqlite");
        using (var c = new SqliteConnection("Data Source=" + path))
        {
            c.Open();
            using var cmd = c.CreateCommand();
            cmd.CommandText = "PRAGMA journal_mode=WAL; CREATE TABLE IF NOT EXISTS __tsql_objects(name TEXT PRIMARY KEY COLLATE NOCASE, kind TEXT, def TEXT);";
            cmd.ExecuteNonQuery();
        }
        SqliteConnection.ClearAllPools();
        return Register(name, path, id);
    }

    /// <summary>
    /// Ids here come from a hash of the lowercased database and object name, so a name keeps its id
    /// across runs and two names can share one; SQL Server assigns ids that do not follow from
    /// names.
    /// </summary>
    public static int ObjectId(string db, string name)
    {
        unchecked
        {
            int h = 17;
            foreach (var ch in (db + "." + name).ToLowerInvariant()) h = h * 31 + ch;
            return (h & 0x3FFFFFFF) + 1000;
        }
    }

    public void InvalidateCatalogs()
    {
        foreach (var d in _dbs.Values) d.Cat = null;
    }
}

public sealed class Var
{
    public string Name; public SqlType Type; public object Value; public TableDef Table;
}

/// <summary>One scope of execution: a batch, a procedure or a dynamic SQL string.</summary>
public sealed class Frame
{
    public readonly Session S;
    public DbInfo Db;
    public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    public int Depth;
    public string ProcName;
    public SqlError CaughtError;
    public long? ScopeIdentity;
    public readonly List<string> TempTablesCreated = new();
    public Frame(Session s, DbInfo db, int depth) { S = s; Db = db; Depth = depth; }
    public bool InProc => Depth > 0;

    public Var GetVar(string name)
    {
        if (!name.StartsWith('@')) name = "@" + name;
        if (Vars.TryGetValue(name, out var v)) return v;
        throw new SqlError(137, 15, $"Must declare the scalar variable \"{name}\".");
    }

    public Var Declare(string name, SqlType t, object value = null)
    {
        if (!name.StartsWith('@')) name = "@" + name;
        var v = new Var { Name = name, Type = t, Value = value };
        Vars[name] = v;
        return v;
    }
}

public sealed partial class Session : IDisposable
{
    public readonly Engine E;
    public readonly int Spid;
    public readonly string User, App;
    public DbInfo LoginDb, CurrentDb;
    public SqliteConnection Conn;
    public TokenWriter Out;
    public int TranCount;
    public long TranId;
    public bool NoCount, FmtOnly;
    public long RowCount;
    public int LastError;
    bool _holdsGate;
    readonly HashSet<int> _attached = new();
    readonly Dictionary<string, TableDef> _temps = new(StringComparer.OrdinalIgnoreCase);
    int _tempCounter;

    public Session(Engine e, DbInfo db, string user, string app)
    {
        E = e; LoginDb = CurrentDb = db; User = string.IsNullOrEmpty(user) ? "sa" : user; App = app ?? "";
        Spid = e.NextSpid();
        Conn = new SqliteConnection("Data Source=:memory:");
        Conn.Open();
        Functions.Register(this);
        Exec("PRAGMA temp_store=MEMORY;");
        foreach (var d in E.AllDbs()) Attach(d);
    }

    public void Dispose()
    {
        try { if (TranCount > 0) Exec("ROLLBACK"); } catch { }
        TranCount = 0;
        LeaveGate();
        Conn?.Dispose();
    }

    // ------------------------------------------------------------------ gate (one request at a time)
    public void EnterGate()
    {
        if (_holdsGate) return;
        // One gate serves all sessions, so requests run one at a time and a waiter fails after 60
        // seconds with 1222, while SQL Server runs sessions side by side and by default waits on
        // locks without a limit.
        if (!E.Gate.Wait(TimeSpan.FromSeconds(60))) throw new SqlError(1222, 16, "Lock request time out period exceeded.");
        _holdsGate = true;
    }

    public void LeaveGate()
    {
        // An open transaction keeps the gate, so every other session waits until it ends; SQL
        // Server does not serialize sessions this way.
        if (_holdsGate && TranCount == 0) { _holdsGate = false; E.Gate.Release(); }
    }

    // ------------------------------------------------------------------ SQLite helpers
    public void Attach(DbInfo d)
    {
        if (_attached.Contains(d.Id)) return;
        // SQL Server lets a transaction use any database, but here a database not yet attached to
        // this connection cannot be reached inside a transaction.
        if (TranCount > 0) throw new SqlError(3902, 16, $"Database '{d.Name}' cannot be used inside this transaction by the stand-in; open the connection again.");
        using var cmd = Conn.CreateCommand();
        cmd.CommandText = $"ATTACH DATABASE $p AS \"{d.Alias}\"";
        cmd.Parameters.AddWithValue("$p", d.Path);
        cmd.ExecuteNonQuery();
        cmd.Parameters.Clear();
        cmd.CommandText = $"PRAGMA \"{d.Alias}\".busy_timeout=10000;";
        cmd.ExecuteNonQuery();
        _attached.Add(d.Id);
    }

    public DbCatalog Catalog(DbInfo d)
    {
        Attach(d);
        if (d.Cat != null) return d.Cat;
        var cat = new DbCatalog();
        using var cmd = Conn.CreateCommand();
        cmd.CommandText = $"SELECT name, kind, def FROM \"{d.Alias}\".__tsql_objects";
        using var r = cmd.ExecuteReader();
        while (r.Read())
        {
            string name = r.GetString(0), kind = r.GetString(1), def = r.GetString(2);
            if (kind == "U")
            {
                var t = new TableDef { Name = name, Db = d, SqlName = $"\"{d.Alias}\".{Tx.Q(name)}", Cols = JsonSerializer.Deserialize<List<ColDef>>(def) };
                cat.TablesByName[name] = t;
            }
            else cat.Modules[name] = new ModuleDef { Name = name, Kind = kind[0], Text = def };
        }
        d.Cat = cat;
        return cat;
    }

    public void SaveObject(DbInfo d, string name, char kind, string def)
    {
        using var cmd = Conn.CreateCommand();
        cmd.CommandText = $"INSERT OR REPLACE INTO \"{d.Alias}\".__tsql_objects(name, kind, def) VALUES ($n, $k, $d)";
        cmd.Parameters.AddWithValue("$n", name); cmd.Parameters.AddWithValue("$k", kind.ToString()); cmd.Parameters.AddWithValue("$d", def);
        cmd.ExecuteNonQuery();
    }

    public void DeleteObject(DbInfo d, string name)
    {
        using var cmd = Conn.CreateCommand();
        cmd.CommandText = $"DELETE FROM \"{d.Alias}\".__tsql_objects WHERE name = $n";
        cmd.Parameters.AddWithValue("$n", name);
        cmd.ExecuteNonQuery();
    }

    public void SaveTable(TableDef t)
    {
        if (t.Temp) return;
        SaveObject(t.Db, t.Name, 'U', JsonSerializer.Serialize(t.Cols));
    }

    public TableDef GetTemp(string name) => _temps.TryGetValue(name, out var t) ? t : null;

    public TableDef AddTemp(string name, List<ColDef> cols)
    {
        if (_temps.ContainsKey(name)) throw new SqlError(2714, 16, $"There is already an object named '{name}' in the database.");
        var t = new TableDef { Name = name, Temp = true, Cols = cols, SqlName = "temp." + Tx.Q("t" + (++_tempCounter) + "_" + name), Db = CurrentDb };
        _temps[name] = t;
        return t;
    }

    public void DropTemp(string name)
    {
        if (!_temps.TryGetValue(name, out var t)) return;
        try { Exec("DROP TABLE IF EXISTS " + t.SqlName); } catch { }
        _temps.Remove(name);
    }

    /// <summary>Temp tables created inside a rolled-back transaction are gone from SQLite too.</summary>
    public void ForgetRolledBackTemps()
    {
        foreach (var kv in _temps.ToList())
        {
            var raw = kv.Value.SqlName[(kv.Value.SqlName.IndexOf('.') + 1)..].Trim('"');
            using var cmd = Conn.CreateCommand();
            cmd.CommandText = "SELECT count(*) FROM sqlite_temp_master WHERE type = 'table' AND name = $n";
            cmd.Parameters.AddWithValue("$n", raw);
            if (Convert.ToInt64(cmd.ExecuteScalar()) == 0) _temps.Remove(kv.Key);
        }
    }

    public TableDef NewTableVariable(string name, List<ColDef> cols)
    {
        return new TableDef { Name = name, Temp = true, Cols = cols, SqlName = "temp." + Tx.Q("v" + (++_tempCounter) + "_" + name.TrimStart('@')), Db = CurrentDb };
    }

    public int Exec(string sql, Dictionary<string, object> ps = null)
    {
        using var cmd = Cmd(sql, ps);
        return cmd.ExecuteNonQuery();
    }

    SqliteCommand Cmd(string sql, Dictionary<string, object> ps)
    {
        var cmd = Conn.CreateCommand();
        cmd.CommandText = sql;
        if (ps != null) foreach (var kv in ps) cmd.Parameters.AddWithValue(kv.Key, kv.Value ?? DBNull.Value);
        return cmd;
    }

    public List<object[]> Rows(string sql, Dictionary<string, object> ps, out int affected)
    {
        if (Program.Trace) Console.Error.WriteLine("  sqlite> " + sql);
        using var cmd = Cmd(sql, ps);
        var rows = new List<object[]>();
        try
        {
            using var r = cmd.ExecuteReader();
            int n = r.FieldCount;
            while (r.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) { var v = r.GetValue(i); row[i] = v is DBNull ? null : v; }
                rows.Add(row);
            }
            affected = r.RecordsAffected;
        }
        catch (SqliteException ex) { throw MapError(ex); }
        return rows;
    }

    public object Scalar(string sql, Dictionary<string, object> ps)
    {
        var rows = Rows(sql, ps, out _);
        return rows.Count > 0 && rows[0].Length > 0 ? rows[0][0] : null;
    }

    public static Exception MapError(SqliteException ex)
    {
        var m = ex.Message;
        if (ex.InnerException is SqlError se) return se;
        int i = m.IndexOf("SQLite Error", StringComparison.Ordinal);
        string msg = m.Contains(": '") ? m[(m.IndexOf(": '", StringComparison.Ordinal) + 3)..].TrimEnd('.', '\'') : m;
        if (msg.StartsWith("no such table: ")) return new SqlError(208, 16, $"Invalid object name '{Unalias(msg[15..])}'.");
        if (msg.StartsWith("no such column: ")) return new SqlError(207, 16, $"Invalid column name '{Unalias(msg[16..])}'.");
        // Every SQLite uniqueness failure becomes 2627 with primary key wording, while SQL Server
        // words 2627 differently for UNIQUE constraints and uses 2601 for unique indexes.
        if (msg.StartsWith("UNIQUE constraint failed")) return new SqlError(2627, 14, $"Violation of PRIMARY KEY constraint. Cannot insert duplicate key in object. ({msg})");
        if (msg.StartsWith("NOT NULL constraint failed")) return new SqlError(515, 16, $"Cannot insert the value NULL into column '{msg[(msg.LastIndexOf('.') + 1)..]}'; column does not allow nulls. INSERT fails.");
        // SQLite's busy timeout is reported as deadlock victim 1205 even when no deadlock exists,
        // which SQL Server requires before it raises that error.
        if (msg.Contains("database is locked")) return new SqlError(1205, 13, "Transaction was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction.");
        return new SqlError(50000 + 0, 16, "Stand-in could not run the statement: " + msg);
    }

    static string Unalias(string s) { int d = s.IndexOf('.'); return d >= 0 && s.StartsWith('d') ? s[(d + 1)..] : s; }

    // ------------------------------------------------------------------ connection reset
    public void ResetConnection(bool keepTransaction)
    {
        if (!keepTransaction && TranCount > 0)
        {
            try { Exec("ROLLBACK"); } catch { }
            TranCount = 0; E.InvalidateCatalogs();
        }
        foreach (var n in _temps.Keys.ToList()) DropTemp(n);
        // Only these settings and the temp tables are reset, while SQL Server's
        // sp_reset_connection also restores other SET options.
        CurrentDb = LoginDb; NoCount = false; FmtOnly = false; RowCount = 0;
        LeaveGate();
    }

    public long? ScopeIdentity(Frame f) => f.ScopeIdentity;

    public TSqlFragment ParseModule(ModuleDef m)
    {
        if (m.Parsed != null) return m.Parsed;
        var script = Parser.Parse(m.Text);
        var st = script.Batches.SelectMany(b => b.Statements).First();
        m.Parsed = st;
        return st;
    }
}

public static class Parser
{
    public static TSqlScript Parse(string sql)
    {
        var p = new TSql160Parser(true);
        using var rd = new StringReader(sql);
        var frag = p.Parse(rd, out var errors);
        if (errors.Count > 0)
        {
            var e = errors[0];
            // Each parse failure becomes error 102 with only the first ScriptDom error, while SQL
            // Server uses other numbers for some of them, such as 156 near a keyword.
            throw new SqlError(102, 15, $"Incorrect syntax near '{Near(sql, e)}'. ({e.Message}, line {e.Line})") { };
        }
        return (TSqlScript)frag;
    }

    static string Near(string sql, ParseError e)
    {
        if (e.Offset >= 0 && e.Offset < sql.Length)
        {
            var s = sql[e.Offset..];
            var m = System.Text.RegularExpressions.Regex.Match(s, @"^\s*(\S+)");
            return m.Success ? m.Groups[1].Value.TrimEnd(';') : s;
        }
        return "end of input";
    }
}
