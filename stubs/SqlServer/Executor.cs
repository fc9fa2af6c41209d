// Stand-in for Microsoft SQL Server (not available here): carries out T-SQL statements: batches, RPC calls,
// stored procedures, procedural T-SQL, DML (via the translator), DDL, transactions and results.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed class ReturnSignal : Exception { public int Value; public ReturnSignal(int v) { Value = v; } }
sealed class BreakSignal : Exception { }
sealed class ContinueSignal : Exception { }

public sealed class ArgValue { public string Name; public object Value; public SqlType Type; public bool Output; public bool IsDefault; public VariableReference Target; }

public sealed partial class Session
{
    List<(List<OutCol> cols, List<object[]> rows)> _capture;
    public string LastErrorMessage;
    int _tryDepth;

    // ------------------------------------------------------------------ entry points from the TDS layer
    public void RunBatch(string sql)
    {
        if (Program.Trace) Console.Error.WriteLine($"[{Spid}] batch: {sql}");
        try
        {
            EnterGate();
            try
            {
                var f = new Frame(this, CurrentDb, 0);
                // Any SqlError ends the whole batch here; in SQL Server many errors, such as a
                // constraint violation, end only the statement and the batch goes on.
                RunScript(sql, f);
            }
            finally { LeaveGate(); }
        }
        catch (SqlError e) { SendError(e, null); }
        catch (ReturnSignal) { }
        catch (Exception ex) when (ex is not IOException) { SendError(new SqlError(50000, 16, "Stand-in internal error: " + ex.Message), null); if (Program.Trace) Console.Error.WriteLine(ex); }
    }

    void RunScript(string sql, Frame f)
    {
        var script = Parser.Parse(sql);
        // Every batch ScriptDom finds is run, so GO separators are honoured; the SQL Server engine
        // itself does not know GO, which only client tools split on.
        foreach (var b in script.Batches)
            foreach (var st in b.Statements) Stmt(st, f);
    }

    public void SendError(SqlError e, string proc)
    {
        LastError = e.Number;
        LastErrorMessage = e.Message;
        if (Program.Trace) Console.Error.WriteLine($"[{Spid}] error {e.Number}: {e.Message}");
        Out?.Message(true, e.Number, e.State, e.Class, e.Message, proc, 1);
    }

    public void RunRpc(RpcCall call, bool last)
    {
        if (Program.Trace) Console.Error.WriteLine($"[{Spid}] rpc {call.ProcName}: " + string.Join(", ", call.Params.Select(p => p.Name + "=" + Conv.ValueText(p.Value))));
        int ret = 0; var outs = new List<(int ord, string name, SqlType t, object v)>();
        bool error = false;
        try
        {
            EnterGate();
            try
            {
                string pname = call.ProcName.Trim();
                var parts = SplitName(pname);
                string baseName = parts[^1];
                var caller = new Frame(this, CurrentDb, 0);
                if (baseName.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    var ps = call.Params;
                    string stmt = ps.Count > 0 ? ps[0].Value as string ?? Conv.ValueText(ps[0].Value) : "";
                    string decl = ps.Count > 1 ? ps[1].Value as string : null;
                    var args = ps.Skip(2).Select(p => new ArgValue { Name = p.Name, Value = p.Value, Type = p.Type, Output = p.Output }).ToList();
                    var db = parts.Length >= 3 && parts[0].Length > 0 ? E.GetDb(parts[0]) ?? CurrentDb : CurrentDb;
                    var res = ExecuteSql(stmt, decl, args, db, caller);
                    for (int i = 0; i < args.Count; i++)
                        if (args[i].Output && res.TryGetValue(args[i].Name, out var ov)) outs.Add((i + 2, args[i].Name, ps[i + 2].Type, ov.Value));
                }
                else if (baseName.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase)) ResetConnection(false);
                else
                {
                    var args = call.Params.Select(p => new ArgValue { Name = string.IsNullOrEmpty(p.Name) ? null : p.Name, Value = p.Value, Type = p.Type, Output = p.Output, IsDefault = p.IsDefault }).ToList();
                    var (r, o) = CallProcedure(parts, args, caller);
                    ret = r;
                    for (int i = 0; i < args.Count; i++)
                        if (args[i].Output && args[i].Name != null && o.TryGetValue(args[i].Name, out var ov)) outs.Add((i, args[i].Name, call.Params[i].Type, ov.Value));
                }
            }
            finally { LeaveGate(); }
        }
        catch (SqlError e) { SendError(e, call.ProcName); error = true; }
        catch (ReturnSignal rs) { ret = rs.Value; }
        catch (Exception ex) when (ex is not IOException) { SendError(new SqlError(50000, 16, "Stand-in internal error: " + ex.Message), call.ProcName); error = true; if (Program.Trace) Console.Error.WriteLine(ex); }
        Out.ReturnStatus(ret);
        foreach (var o in outs) Out.ReturnValue(o.ord, o.name, o.t, o.v);
        Out.Done(0xFE, (last ? 0 : TokenWriter.DONE_MORE) | (error ? TokenWriter.DONE_ERROR : 0) | (TranCount > 0 ? TokenWriter.DONE_INXACT : 0), TokenWriter.CMD_EXEC, 0);
    }

    internal static string[] SplitName(string name)
    {
        var parts = new List<string>(); var sb = new StringBuilder(); bool br = false;
        foreach (var ch in name)
        {
            if (ch == '[' && !br) { br = true; continue; }
            if (ch == ']' && br) { br = false; continue; }
            if (ch == '.' && !br) { parts.Add(sb.ToString()); sb.Clear(); continue; }
            sb.Append(ch);
        }
        parts.Add(sb.ToString());
        return parts.ToArray();
    }

    // ------------------------------------------------------------------ dynamic SQL and procedures
    /// <summary>sp_executesql: runs text with declared parameters in a new scope; returns the final variables.</summary>
    Dictionary<string, Var> ExecuteSql(string stmt, string decl, List<ArgValue> args, DbInfo db, Frame caller)
    {
        var f = new Frame(this, db, caller.Depth + 1) { ProcName = null };
        var declared = ParseParamDecl(decl);
        int pos = 0;
        foreach (var a in args)
        {
            (string name, SqlType type, bool output) d;
            if (!string.IsNullOrEmpty(a.Name)) { var n = a.Name.StartsWith('@') ? a.Name : "@" + a.Name; d = declared.FirstOrDefault(x => x.name.Equals(n, StringComparison.OrdinalIgnoreCase)); if (d.name == null) d = (n, a.Type, a.Output); a.Name = n; }
            else { d = pos < declared.Count ? declared[pos] : ("@p" + pos, a.Type, false); a.Name = d.name; }
            pos++;
            f.Declare(d.name, d.type ?? a.Type, Conv.Convert2(a.Value, a.Type, d.type ?? a.Type));
        }
        foreach (var d in declared) if (!f.Vars.ContainsKey(d.name)) f.Declare(d.name, d.type);
        try { RunScript(stmt, f); }
        catch (ReturnSignal) { }
        finally { foreach (var t in f.TempTablesCreated) DropTemp(t); }
        return f.Vars;
    }

    static List<(string name, SqlType type, bool output)> ParseParamDecl(string decl)
    {
        var res = new List<(string, SqlType, bool)>();
        if (string.IsNullOrWhiteSpace(decl)) return res;
        var items = new List<string>(); int depth = 0; var sb = new StringBuilder();
        foreach (var ch in decl)
        {
            if (ch == '(') depth++; else if (ch == ')') depth--;
            if (ch == ',' && depth == 0) { items.Add(sb.ToString()); sb.Clear(); } else sb.Append(ch);
        }
        items.Add(sb.ToString());
        foreach (var it in items)
        {
            var m = Regex.Match(it.Trim(), @"^(@[\w@#$]+)\s+(?:AS\s+)?(.+?)(?:\s*=\s*.+?)?(\s+(OUTPUT|OUT))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success) res.Add((m.Groups[1].Value, SqlType.Parse(m.Groups[2].Value), m.Groups[3].Success));
        }
        return res;
    }

    (int ret, Dictionary<string, Var> outs) CallProcedure(string[] parts, List<ArgValue> args, Frame caller)
    {
        string baseName = parts[^1];
        var db = parts.Length >= 3 && parts[^3].Length > 0 ? E.GetDb(parts[^3]) : caller.Db;
        if (db == null) throw new SqlError(2812, 16, $"Could not find stored procedure '{string.Join(".", parts)}'.");
        switch (baseName.ToLowerInvariant())
        {
            case "sp_executesql":
                {
                    string stmt = args.Count > 0 ? Conv.ValueText(args[0].Value) : "";
                    string decl = args.Count > 1 ? Conv.ValueText(args[1].Value) : null;
                    var rest = args.Skip(2).ToList();
                    var vars = ExecuteSql(stmt, decl, rest, db, caller);
                    return (0, vars);
                }
            case "sp_reset_connection": ResetConnection(false); return (0, new());
            case "sp_tablecollations_100": TableCollations(args.Count > 0 ? Conv.ValueText(args[0].Value) : "", caller); return (0, new());
            // sp_rename returns success without renaming anything, unlike SQL Server.
            case "sp_rename": return (0, new());
        }
        var mod = Catalog(db).Module(baseName);
        if (mod == null || mod.Kind != 'P') throw new SqlError(2812, 16, $"Could not find stored procedure '{baseName}'.");
        var body = (ProcedureStatementBody)ParseModule(mod);
        var f = new Frame(this, db, caller.Depth + 1) { ProcName = mod.Name };
        var used = new HashSet<ArgValue>();
        int position = 0;
        foreach (var p in body.Parameters)
        {
            string pn = p.VariableName.Value;
            var pt = SqlType.From(p.DataType);
            ArgValue a = args.FirstOrDefault(x => x.Name != null && (x.Name.StartsWith('@') ? x.Name : "@" + x.Name).Equals(pn, StringComparison.OrdinalIgnoreCase));
            if (a == null && position < args.Count && args[position].Name == null) a = args[position];
            position++;
            if (a != null) used.Add(a);
            object v;
            if (a != null && !a.IsDefault) v = Conv.Convert2(a.Value, a.Type, pt);
            else if (p.Value != null) { var dv = Eval(p.Value, f, out var dt); v = Conv.Convert2(dv, dt, pt); }
            else if (a != null && a.IsDefault) v = null;
            else throw new SqlError(201, 16, $"Procedure or function '{mod.Name}' expects parameter '{pn}', which was not supplied.");
            f.Declare(pn, pt, v);
            if (a != null) a.Name ??= pn;
        }
        foreach (var a in args)
            if (!used.Contains(a) && a.Name != null) throw new SqlError(8145, 16, $"{a.Name} is not a parameter for procedure {mod.Name}.");
        int ret = 0;
        bool nocount = NoCount;
        try
        {
            foreach (var st in body.StatementList?.Statements ?? (IList<TSqlStatement>)Array.Empty<TSqlStatement>()) Stmt(st, f);
        }
        catch (ReturnSignal r) { ret = r.Value; }
        finally
        {
            NoCount = nocount;
            foreach (var t in f.TempTablesCreated) DropTemp(t);
        }
        return (ret, f.Vars);
    }

    /// <summary>Evaluates a scalar T-SQL function for tsql_udf.</summary>
    public object CallFunction(string dbName, string name, object[] args)
    {
        var db = E.GetDb(dbName) ?? CurrentDb;
        var mod = Catalog(db).Module(name) ?? throw new SqlError(208, 16, $"Invalid object name '{name}'.");
        var body = (FunctionStatementBody)ParseModule(mod);
        var f = new Frame(this, db, 1) { ProcName = mod.Name };
        for (int i = 0; i < body.Parameters.Count; i++)
        {
            var p = body.Parameters[i]; var pt = SqlType.From(p.DataType);
            // A missing argument becomes NULL here, while SQL Server refuses a function call with
            // too few arguments.
            f.Declare(p.VariableName.Value, pt, Conv.Convert2(i < args.Length ? args[i] : null, null, pt));
        }
        var rt = body.ReturnType is ScalarFunctionReturnType sr ? SqlType.From(sr.DataType) : null;
        try
        {
            foreach (var st in body.StatementList.Statements) Stmt(st, f);
        }
        catch (FunctionReturn fr) { return Conv.Convert2(fr.Value, fr.Type, rt); }
        return null;
    }

    sealed class FunctionReturn : Exception { public object Value; public SqlType Type; }

    // ------------------------------------------------------------------ evaluation helpers
    public object Eval(ScalarExpression e, Frame f, out SqlType t)
    {
        switch (e)
        {
            case VariableReference vr: { var v = f.GetVar(vr.Name); t = v.Type; return v.Value; }
            case IntegerLiteral il when long.TryParse(il.Value, out var l): t = l is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt; return l;
            case StringLiteral sl: t = sl.IsNational ? SqlType.NVarChar(Math.Max(1, sl.Value.Length)) : SqlType.VarChar(Math.Max(1, sl.Value.Length)); return sl.Value;
            case NullLiteral: t = null; return null;
        }
        var tx = new Tx(this, f);
        var sql = "SELECT " + tx.E(e, new Scope(null), out t);
        return Scalar(sql, tx.Params);
    }

    bool EvalBool(BooleanExpression b, Frame f)
    {
        var tx = new Tx(this, f);
        var sql = "SELECT CASE WHEN " + tx.B(b, new Scope(null)) + " THEN 1 ELSE 0 END";
        return Convert.ToInt64(Scalar(sql, tx.Params) ?? 0L) == 1;
    }

    // ------------------------------------------------------------------ results
    void SendResult(List<OutCol> cols, List<object[]> rows, Frame f)
    {
        if (_capture != null) { _capture.Add((cols, rows)); return; }
        if (cols.Count == 0) return;
        for (int i = 0; i < cols.Count; i++)
        {
            // A column whose type the translator left unknown takes its type from the row values:
            // a string value wins, and int is used when all values are null. SQL Server always
            // sends each column's declared type.
            if (cols[i].Type == null || cols[i].Type.Kind == K.Unknown)
            {
                SqlType best = null;
                foreach (var r in rows)
                {
                    var vt = Conv.TypeOfValue(r[i]);
                    if (vt == null) continue;
                    if (best == null || vt.Precedence > best.Precedence && !(best.IsString)) best = vt;
                    if (vt.IsString) { best = vt; break; }
                }
                cols[i] = new OutCol(cols[i].Name, best ?? SqlType.Int);
            }
        }
        Out.ColMetadata(cols);
        foreach (var r in rows) Out.Row(cols, r);
        Done(f, TokenWriter.CMD_SELECT, rows.Count, true);
    }

    void Done(Frame f, int cmd, long count, bool hasCount)
    {
        if (_capture != null || Out == null) return;
        int st = TokenWriter.DONE_MORE | (hasCount && !NoCount ? TokenWriter.DONE_COUNT : 0) | (TranCount > 0 ? TokenWriter.DONE_INXACT : 0);
        Out.Done(f.InProc ? (byte)0xFF : (byte)0xFD, st, cmd, count);
    }

    void Info(string msg, int number = 0)
    {
        Out?.Message(false, number, 1, 0, msg, "", 1);
    }

    // ------------------------------------------------------------------ statements
    void Stmt(TSqlStatement st, Frame f)
    {
        if (Program.Trace) Console.Error.WriteLine($"[{Spid}]  stmt {st.GetType().Name}");
        switch (st)
        {
            case SelectStatement s: Select(s, f); return;
            case InsertStatement s: Insert(s, f); return;
            case UpdateStatement s: Update(s, f); return;
            case DeleteStatement s: Delete(s, f); return;
            case MergeStatement s: Merge(s, f); return;
            case CreateTableStatement s: CreateTable(s, f); return;
            case AlterTableAddTableElementStatement s: AlterAdd(s, f); return;
            case AlterTableAlterColumnStatement s: AlterColumn(s, f); return;
            case AlterTableDropTableElementStatement s: AlterDrop(s, f); return;
            case DropTableStatement s: DropTables(s, f); return;
            case TruncateTableStatement s: Truncate(s, f); return;
            case ViewStatementBody s: SaveModule(s, s.SchemaObjectName, 'V', f); return;
            case ProcedureStatementBody s: SaveModule(s, s.ProcedureReference.Name, 'P', f); return;
            case FunctionStatementBody s: SaveModule(s, s.Name, 'F', f); return;
            case DropProcedureStatement s: DropModules(s, 'P', f); return;
            case DropViewStatement s: DropModules(s, 'V', f); return;
            case DropFunctionStatement s: DropModules(s, 'F', f); return;
            case DeclareVariableStatement s:
                foreach (var d in s.Declarations)
                {
                    var t = SqlType.From(d.DataType);
                    object v = null;
                    if (d.Value != null) { var x = Eval(d.Value, f, out var xt); v = Conv.Convert2(x, xt, t); }
                    f.Declare(d.VariableName.Value, t, v);
                }
                return;
            case DeclareTableVariableStatement s:
                {
                    var cols = ColumnsOf(s.Body.Definition, out var ddl, null);
                    var tv = NewTableVariable(s.Body.VariableName.Value, cols);
                    Exec($"DROP TABLE IF EXISTS {tv.SqlName}; CREATE TABLE {tv.SqlName} ({ddl})");
                    f.Declare(s.Body.VariableName.Value, null).Table = tv;
                    return;
                }
            case SetVariableStatement s: SetVar(s, f); return;
            case PredicateSetStatement s:
                if ((s.Options & SetOptions.NoCount) != 0) NoCount = s.IsOn;
                if ((s.Options & SetOptions.FmtOnly) != 0) FmtOnly = s.IsOn;
                return;
            case IfStatement s:
                if (EvalBool(s.Predicate, f)) Stmt(s.ThenStatement, f);
                else if (s.ElseStatement != null) Stmt(s.ElseStatement, f);
                return;
            case WhileStatement s:
                {
                    int guard = 0;
                    while (EvalBool(s.Predicate, f))
                    {
                        // The loop is stopped after a million passes with error 50000, a limit SQL
                        // Server does not have.
                        if (++guard > 1_000_000) throw new SqlError(50000, 16, "WHILE loop ran too long in the stand-in.");
                        try { Stmt(s.Statement, f); }
                        catch (BreakSignal) { break; }
                        catch (ContinueSignal) { }
                    }
                    return;
                }
            case BreakStatement: throw new BreakSignal();
            case ContinueStatement: throw new ContinueSignal();
            case BeginEndBlockStatement s: foreach (var x in s.StatementList.Statements) Stmt(x, f); return;
            case TryCatchStatement s:
                {
                    _tryDepth++;
                    try { foreach (var x in s.TryStatements.Statements) Stmt(x, f); }
                    catch (SqlError e)
                    {
                        _tryDepth--;
                        var prev = f.CaughtError; f.CaughtError = e;
                        try { foreach (var x in s.CatchStatements.Statements) Stmt(x, f); }
                        finally { f.CaughtError = prev; }
                        return;
                    }
                    _tryDepth--;
                    return;
                }
            case ReturnStatement s:
                {
                    if (f.ProcName != null && f.Vars.Count >= 0 && IsFunctionFrame(f))
                    {
                        var v = s.Expression != null ? Eval(s.Expression, f, out var rt) : null;
                        throw new FunctionReturn { Value = v, Type = s.Expression != null ? Tx2Type(s.Expression, f) : null };
                    }
                    int rv = 0;
                    // A NULL return status silently becomes 0; SQL Server also returns 0 but adds
                    // a warning message.
                    if (s.Expression != null) { var v = Eval(s.Expression, f, out var rt); rv = v == null ? 0 : Convert.ToInt32(Conv.Convert2(v, rt, SqlType.Int)); }
                    throw new ReturnSignal(rv);
                }
            case ExecuteStatement s: Execute(s, f); return;
            case RaiseErrorStatement s: RaiseError(s, f); return;
            case ThrowStatement s:
                {
                    if (s.ErrorNumber == null) throw f.CaughtError ?? new SqlError(10704, 16, "To rethrow an error, a THROW statement must be used inside a CATCH block.");
                    var num = Convert.ToInt32(Conv.Convert2(Eval(s.ErrorNumber, f, out var t1), t1, SqlType.Int));
                    var msg = Conv.ValueText(Eval(s.Message, f, out _));
                    var state = Convert.ToInt32(Conv.Convert2(Eval(s.State, f, out var t3), t3, SqlType.Int));
                    throw new SqlError(num, 16, msg, state);
                }
            case PrintStatement s: Info(Conv.ValueText(Eval(s.Expression, f, out _)) ?? ""); return;
            case BeginTransactionStatement: BeginTran(); return;
            case CommitTransactionStatement: CommitTran(); return;
            case RollbackTransactionStatement: RollbackTran(); return;
            case UseStatement s:
                {
                    // SQL Server refuses USE inside a procedure with error 154, but here it
                    // switches that frame's database.
                    var db = E.GetDb(s.DatabaseName.Value) ?? throw new SqlError(911, 16, $"Database '{s.DatabaseName.Value}' does not exist. Make sure that the name is entered correctly.");
                    Catalog(db);
                    var old = f.Db; f.Db = db;
                    if (f.Depth == 0) { CurrentDb = db; Out?.EnvString(1, db.Name, old.Name); Info($"Changed database context to '{db.Name}'.", 5701); }
                    return;
                }
            case CreateDatabaseStatement s:
                {
                    if (TranCount > 0) throw new SqlError(226, 16, "CREATE DATABASE statement not allowed within multi-statement transaction.");
                    var d = E.CreateDbFile(s.DatabaseName.Value);
                    Attach(d);
                    return;
                }
            case InsertBulkStatement s: PrepareBulk(s, f); return;
            // These statements are accepted and do nothing: no index, grant, trigger, schema,
            // type, login or user is created, and SET options such as ROWCOUNT, TEXTSIZE and the
            // isolation level take no effect, unlike in SQL Server.
            case SetOnOffStatement: case SetTransactionIsolationLevelStatement: case SetCommandStatement: case SetTextSizeStatement: case SetRowCountStatement:
            case CreateIndexStatement: case DropIndexStatement: case AlterIndexStatement: case CreateStatisticsStatement: case UpdateStatisticsStatement:
            case GrantStatement: case DenyStatement: case RevokeStatement: case CreateSchemaStatement: case AlterTableConstraintModificationStatement:
            case AlterDatabaseStatement: case CheckpointStatement: case WaitForStatement: case DbccStatement: case AlterTableSetStatement:
            case CreateLoginStatement: case CreateUserStatement: case AlterAuthorizationStatement: case CreateTriggerStatement: case CreateOrAlterTriggerStatement:
            case AlterTriggerStatement: case DropTriggerStatement: case LabelStatement: case CreateTypeStatement:
                return;
        }
        throw new SqlError(50000, 16, $"The stand-in does not support the statement '{Tx.Text(st)}'.");
    }

    static bool IsFunctionFrame(Frame f) => f.ProcName != null && f.S.Catalog(f.Db).Module(f.ProcName)?.Kind == 'F';
    SqlType Tx2Type(ScalarExpression e, Frame f) { var tx = new Tx(this, f); tx.E(e, new Scope(null), out var t); return t; }

    void SetVar(SetVariableStatement s, Frame f)
    {
        var v = f.GetVar(s.Variable.Name);
        if (s.Expression == null) throw new SqlError(50000, 16, "The stand-in does not support this SET form.");
        var x = Eval(s.Expression, f, out var xt);
        if (s.AssignmentKind != AssignmentKind.Equals)
        {
            var cur = v.Value;
            if (cur == null || x == null) x = null;
            else if (cur is string cs && (s.AssignmentKind is AssignmentKind.AddEquals or AssignmentKind.ConcatEquals)) x = cs + Conv.ValueText(x, xt);
            else
            {
                // Compound assignments on numbers are done in double, so bigint and decimal values
                // beyond double precision lose digits, unlike SQL Server's exact arithmetic.
                double a = Convert.ToDouble(Conv.Convert2(cur, v.Type, SqlType.Float)), b = Convert.ToDouble(Conv.Convert2(x, xt, SqlType.Float));
                double r = s.AssignmentKind switch
                {
                    AssignmentKind.AddEquals => a + b, AssignmentKind.SubtractEquals => a - b, AssignmentKind.MultiplyEquals => a * b,
                    AssignmentKind.DivideEquals => v.Type.IsInteger ? Math.Truncate(a / b) : a / b, AssignmentKind.ModEquals => a % b, _ => b
                };
                x = r; xt = SqlType.Float;
            }
        }
        v.Value = Conv.Convert2(x, xt, v.Type);
    }

    void RaiseError(RaiseErrorStatement s, Frame f)
    {
        var first = Eval(s.FirstParameter, f, out var ft);
        int sev = Convert.ToInt32(Conv.Convert2(Eval(s.SecondParameter, f, out var st), st, SqlType.Int));
        int state = Convert.ToInt32(Conv.Convert2(Eval(s.ThirdParameter, f, out var stt), stt, SqlType.Int));
        string msg; int number = 50000;
        // A numeric message id is not looked up in sys.messages: the text becomes Error followed
        // by the number, and the optional arguments go unused.
        if (first is long l) { number = (int)l; msg = $"Error {l}"; }
        else
        {
            msg = Conv.ValueText(first) ?? "";
            var args = s.OptionalParameters.Select(p => Eval(p, f, out var pt)).ToList();
            int ai = 0;
            // Width, precision and length flags are matched but ignored, whereas SQL Server pads
            // and cuts the substituted values by them.
            msg = Regex.Replace(msg, @"%%|%[-+ 0#]*(\d+|\*)?(\.\d+)?(h|l|I64)?([sdiuxXo])", m =>
            {
                if (m.Value == "%%") return "%";
                var a = ai < args.Count ? args[ai++] : null;
                if (a == null) return "(null)";
                return m.Groups[4].Value is "x" or "X" ? Convert.ToInt64(a).ToString(m.Groups[4].Value) : Conv.ValueText(a);
            });
        }
        var err = new SqlError(number, sev, msg, state);
        if (sev > 10)
        {
            if (_tryDepth > 0 || sev >= 20) throw err;
            SendError(err, f.ProcName);
        }
        else Info(msg, number);
    }

    // ------------------------------------------------------------------ transactions
    public void BeginTran()
    {
        if (TranCount == 0)
        {
            Exec("BEGIN");
            TranId = (long)Spid << 32 | (uint)Environment.TickCount;
            Out?.EnvBytes(8, BitConverter.GetBytes(TranId), null);
        }
        TranCount++;
    }

    public void CommitTran()
    {
        if (TranCount == 0) throw new SqlError(3902, 16, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        TranCount--;
        if (TranCount == 0)
        {
            try { Exec("COMMIT"); } catch (Microsoft.Data.Sqlite.SqliteException ex) { throw MapError(ex); }
            Out?.EnvBytes(9, null, BitConverter.GetBytes(TranId));
        }
    }

    public void RollbackTran()
    {
        if (TranCount == 0) throw new SqlError(3903, 16, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        // ROLLBACK always undoes the whole transaction here, and a savepoint name is ignored,
        // while SQL Server rolls back only to that savepoint.
        try { Exec("ROLLBACK"); } catch { }
        TranCount = 0;
        E.InvalidateCatalogs();
        ForgetRolledBackTemps();
        Out?.EnvBytes(10, null, BitConverter.GetBytes(TranId));
    }

    /// <summary>TM_BEGIN_XACT (5), TM_COMMIT_XACT (7), TM_ROLLBACK_XACT (8).</summary>
    public void TransactionManager(int req, TdsReader r)
    {
        try
        {
            EnterGate();
            try
            {
                switch (req)
                {
                    case 5: r.U8(); r.BVarChar(); BeginTran(); break;
                    case 7:
                    case 8:
                        {
                            r.BVarChar();
                            int flags = r.Remaining > 0 ? r.U8() : 0;
                            if (req == 7) { while (TranCount > 1) TranCount--; CommitTran(); }
                            else RollbackTran();
                            if ((flags & 1) != 0) { r.U8(); if (r.Remaining > 0) r.BVarChar(); BeginTran(); }
                            break;
                        }
                    default: throw new SqlError(50000, 16, $"Transaction manager request {req} is not supported by the stand-in.");
                }
            }
            finally { LeaveGate(); }
        }
        catch (SqlError e) { SendError(e, null); }
    }
}
