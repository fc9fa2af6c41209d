// Stand-in for Microsoft SQL Server (not available here): SELECT, INSERT (VALUES / SELECT / EXEC), UPDATE and
// DELETE (with FROM/JOIN, TOP, OUTPUT), EF Core's MERGE, and EXEC of procedures and dynamic SQL.
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed partial class Session
{
    // ------------------------------------------------------------------ SELECT
    void Select(SelectStatement ss, Frame f)
    {
        var tx = new Tx(this, f);
        var sc = new Scope(null);
        var with = tx.With(ss.WithCtesAndXmlNamespaces, sc);
        bool assign = ss.QueryExpression is QuerySpecification q0 && q0.SelectElements.Any(e => e is SelectSetVariable);
        if (assign)
        {
            var qs = (QuerySpecification)ss.QueryExpression;
            var assigned = new HashSet<string>(qs.SelectElements.OfType<SelectSetVariable>().Select(x => x.Variable.Name), StringComparer.OrdinalIgnoreCase);
            var vc = new VarCollector();
            foreach (var sv0 in qs.SelectElements.OfType<SelectSetVariable>()) sv0.Expression.Accept(vc);
            // Only variables named inside the assigned expressions decide the row-by-row path, so
            // a compound form like SELECT @v += col FROM t whose expression does not mention @v
            // takes the path below. That path combines only the last row's value, once. SQL Server
            // applies the operator for every row.
            if (qs.FromClause != null && vc.Names.Overlaps(assigned)) { AssignRowByRow(qs, with, tx, sc, f); return; }
            var qr = tx.Query(qs, sc, true);
            var rows = Rows(with + qr.Sql, tx.Params, out _);
            RowCount = rows.Count;
            if (rows.Count > 0)
            {
                var last = rows[^1];
                int i = 0;
                foreach (var el in qs.SelectElements)
                {
                    if (el is SelectSetVariable sv)
                    {
                        var v = f.GetVar(sv.Variable.Name);
                        object x = last[i];
                        if (sv.AssignmentKind != AssignmentKind.Equals && v.Value is string s0 && x != null) x = s0 + Conv.ValueText(x, qr.Cols[i].Type);
                        else if (sv.AssignmentKind == AssignmentKind.AddEquals && v.Value != null && x != null) x = Convert.ToDouble(v.Value) + Convert.ToDouble(x);
                        v.Value = Conv.Convert2(x, qr.Cols[i].Type, v.Type);
                    }
                    i++;
                }
            }
            return;
        }
        if (ss.Into != null)
        {
            var qr = tx.Query(ss.QueryExpression, sc, true);
            // An unnamed select-list column gets a generated name "Column" plus its position. SQL
            // Server instead rejects SELECT INTO when any column has no name.
            var cols = qr.Cols.Select((c, i) => new ColDef { Name = c.Name.Length > 0 ? c.Name : "Column" + i, Type = c.Type ?? SqlType.Unknown }).ToList();
            var t = CreateTableFromCols(ss.Into, cols, f);
            int n = Exec(with + $"INSERT INTO {t.SqlName} ({string.Join(", ", cols.Select(c => Tx.Q(c.Name)))}) SELECT * FROM ({qr.Sql})", tx.Params);
            RowCount = n;
            Done(f, TokenWriter.CMD_SELECT, n, true);
            return;
        }
        var res = tx.Query(ss.QueryExpression, sc);
        List<object[]> data = FmtOnly ? new() : Rows(with + res.Sql, tx.Params, out _);
        RowCount = data.Count;
        SendResult(res.Cols.Select(c => new OutCol(c.Name, c.Type)).ToList(), data, f);
    }

    sealed class VarCollector : TSqlFragmentVisitor
    {
        public readonly HashSet<string> Names = new(StringComparer.OrdinalIgnoreCase);
        public override void Visit(VariableReference node) => Names.Add(node.Name);
    }

    /// <summary>SELECT @v = @v + col FROM ...: evaluated one row at a time, as SQL Server does.</summary>
    void AssignRowByRow(QuerySpecification qs, string with, Tx tx, Scope sc, Frame f)
    {
        var sc2 = new Scope(sc);
        var from = " FROM " + string.Join(", ", qs.FromClause.TableReferences.Select(tr => tx.FromRef(tr, sc2)));
        var exprs = new List<string>();
        foreach (var src in sc2.Sources) foreach (var c in src.Cols ?? new()) exprs.Add(Tx.Q(src.SqlAlias) + "." + Tx.Q(c.Name) + " AS " + Tx.Q("c" + exprs.Count));
        if (exprs.Count == 0) exprs.Add("1");
        var sql = with + "SELECT " + string.Join(", ", exprs) + from;
        if (qs.WhereClause?.SearchCondition != null) sql += " WHERE " + tx.B(qs.WhereClause.SearchCondition, sc2);
        if (qs.OrderByClause != null) sql += " ORDER BY " + tx.OrderBy(qs.OrderByClause, sc2);
        var rows = Rows(sql, tx.Params, out _);
        RowCount = rows.Count;
        foreach (var row in rows)
        {
            foreach (var sv in qs.SelectElements.OfType<SelectSetVariable>())
            {
                var rtx = new Tx(this, f);
                var rsc = new Scope(null);
                int k = 0;
                foreach (var src in sc2.Sources)
                {
                    var pc = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var c in src.Cols ?? new()) pc[c.Name] = rtx.Param(row[k++]);
                    rsc.Sources.Add(new Source { Alias = src.Alias, SqlAlias = src.SqlAlias, Cols = src.Cols, ParamCols = pc });
                }
                var e = rtx.E(sv.Expression, rsc, out var et);
                var val = Scalar("SELECT " + e, rtx.Params);
                var v = f.GetVar(sv.Variable.Name);
                if (sv.AssignmentKind != AssignmentKind.Equals && v.Value is string s0 && val != null) val = s0 + Conv.ValueText(val, et);
                v.Value = Conv.Convert2(val, et, v.Type);
            }
        }
    }

    TableDef CreateTableFromCols(SchemaObjectName name, List<ColDef> cols, Frame f)
    {
        string n = name.BaseIdentifier.Value;
        var ddl = string.Join(", ", cols.Select(c => Tx.Q(c.Name) + " " + c.Type.SqliteDecl));
        if (n.StartsWith('#'))
        {
            var t = AddTemp(n, cols);
            Exec($"DROP TABLE IF EXISTS {t.SqlName}; CREATE TABLE {t.SqlName} ({ddl})");
            if (f.Depth > 0) f.TempTablesCreated.Add(n);
            return t;
        }
        var db = !string.IsNullOrEmpty(name.DatabaseIdentifier?.Value) ? E.GetDb(name.DatabaseIdentifier.Value) : f.Db;
        var cat = Catalog(db);
        if (cat.Table(n) != null || cat.Module(n) != null) throw new SqlError(2714, 16, $"There is already an object named '{n}' in the database.");
        var td = new TableDef { Name = n, Db = db, Cols = cols, SqlName = $"\"{db.Alias}\".{Tx.Q(n)}" };
        Exec($"CREATE TABLE {td.SqlName} ({ddl})");
        cat.TablesByName[n] = td;
        SaveTable(td);
        return td;
    }

    // ------------------------------------------------------------------ target tables
    TableDef ResolveTable(TableReference tr, Frame f, out string alias)
    {
        alias = null;
        switch (tr)
        {
            case NamedTableReference nt:
                {
                    var so = nt.SchemaObject; string n = so.BaseIdentifier.Value;
                    alias = nt.Alias?.Value ?? n;
                    if (n.StartsWith('#')) return GetTemp(n) ?? throw new SqlError(208, 16, $"Invalid object name '{n}'.");
                    var db = !string.IsNullOrEmpty(so.DatabaseIdentifier?.Value) ? E.GetDb(so.DatabaseIdentifier.Value) ?? throw new SqlError(208, 16, $"Invalid object name '{Tx.Text(so)}'.") : f.Db;
                    // Only the base name is looked up, with the schema part of the name ignored.
                    // So dbo.T and s.T resolve to the same table here, while in SQL Server the
                    // schema selects the object.
                    var t = Catalog(db).Table(n);
                    if (t == null)
                    {
                        // Updating through a view always fails here with error 4405. SQL Server
                        // instead allows INSERT, UPDATE and DELETE through a view whose changes
                        // affect a single base table.
                        if (Catalog(db).Module(n)?.Kind == 'V') throw new SqlError(4405, 16, $"View or function '{n}' is not updatable because the stand-in does not update through views.");
                        throw new SqlError(208, 16, $"Invalid object name '{Tx.Text(so)}'.");
                    }
                    return t;
                }
            case VariableTableReference vt:
                {
                    alias = vt.Alias?.Value ?? vt.Variable.Name;
                    return f.GetVar(vt.Variable.Name).Table ?? throw new SqlError(1087, 16, $"Must declare the table variable \"{vt.Variable.Name}\".");
                }
        }
        throw new SqlError(50000, 16, "The stand-in does not support this target.");
    }

    Source TargetSource(TableDef t, string alias) => new() { Alias = alias, SqlAlias = alias, Table = t, Cols = t.Cols.Select(c => new OutCol(c.Name, c.Type)).ToList() };

    /// <summary>Builds a RETURNING clause from an OUTPUT clause.</summary>
    (string sql, List<OutCol> cols) Returning(OutputClause oc, TableDef t, Tx tx, Source extra = null)
    {
        if (oc == null) return (null, null);
        var sc = new Scope(null);
        var cols = t.Cols.Select(c => new OutCol(c.Name, c.Type)).ToList();
        sc.Sources.Add(new Source { Alias = "INSERTED", SqlAlias = "INSERTED", Cols = cols, Bare = true });
        // INSERTED and DELETED both expose the same bare column names in a RETURNING clause, so in
        // an UPDATE both give the row's new values. In SQL Server, DELETED gives the values from
        // before the change.
        sc.Sources.Add(new Source { Alias = "DELETED", SqlAlias = "DELETED", Cols = cols, Bare = true });
        if (extra != null) sc.Sources.Add(extra);
        var parts = new List<string>(); var outCols = new List<OutCol>();
        int i = 0;
        foreach (var el in oc.SelectColumns)
        {
            if (el is SelectStarExpression)
                foreach (var c in cols) { parts.Add(Tx.Q(c.Name) + " AS " + Tx.Q("r" + i++)); outCols.Add(new OutCol(c.Name, c.Type)); }
            else if (el is SelectScalarExpression se)
            {
                var e = tx.E(se.Expression, sc, out var et);
                var name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr ? cr.MultiPartIdentifier.Identifiers[^1].Value : "");
                parts.Add(e + " AS " + Tx.Q("r" + i++)); outCols.Add(new OutCol(name, et));
            }
        }
        return (" RETURNING " + string.Join(", ", parts), outCols);
    }

    void AfterDml(Frame f, TableDef t, List<object[]> returned, List<OutCol> retCols, int count, int cmd, OutputIntoClause into, Tx tx)
    {
        RowCount = count;
        if (returned != null)
        {
            if (into != null) InsertRows(into, returned, retCols, f);
            else SendResult(retCols, returned, f);
        }
        if (cmd == TokenWriter.CMD_INSERT && t.IdentityCol != null && count > 0)
        {
            var id = Scalar("SELECT last_insert_rowid()", null);
            if (id is long l) { f.ScopeIdentity = l; }
        }
        Done(f, cmd, count, true);
    }

    void InsertRows(OutputIntoClause into, List<object[]> rows, List<OutCol> cols, Frame f)
    {
        var t = ResolveTable(into.IntoTable, f, out _);
        var names = into.IntoTableColumns.Count > 0 ? into.IntoTableColumns.Select(c => c.MultiPartIdentifier.Identifiers[^1].Value).ToList() : t.Cols.Where(c => !c.Identity).Select(c => c.Name).ToList();
        foreach (var r in rows)
        {
            var ps = new Dictionary<string, object>();
            var vals = new List<string>();
            for (int i = 0; i < names.Count; i++)
            {
                var col = t.Col(names[i]);
                ps["@o" + i] = Conv.Convert2(i < r.Length ? r[i] : null, cols[i].Type, col?.Type);
                vals.Add("@o" + i);
            }
            Exec($"INSERT INTO {t.SqlName} ({string.Join(", ", names.Select(Tx.Q))}) VALUES ({string.Join(", ", vals)})", ps);
        }
    }

    // ------------------------------------------------------------------ INSERT
    void Insert(InsertStatement ins, Frame f)
    {
        var spec = ins.InsertSpecification;
        var t = ResolveTable(spec.Target, f, out _);
        var tx = new Tx(this, f);
        var sc = new Scope(null);
        var with = tx.With(ins.WithCtesAndXmlNamespaces, sc);
        List<ColDef> cols = spec.Columns.Count > 0
            ? spec.Columns.Select(c => t.Col(c.MultiPartIdentifier.Identifiers[^1].Value) ?? throw new SqlError(207, 16, $"Invalid column name '{c.MultiPartIdentifier.Identifiers[^1].Value}'.")).ToList()
            : t.Cols.Where(c => !c.Identity).ToList();
        var defaults = t.Cols.Where(c => !cols.Contains(c) && c.Default != null && !c.Identity).ToList();
        var (ret, retCols) = Returning(spec.OutputClause ?? (spec.OutputIntoClause != null ? ToOutput(spec.OutputIntoClause) : null), t, tx);
        string DefaultSql(ColDef c) { var e = ParseExpr(c.Default); return tx.ConvTo(tx.E(e, new Scope(null), out var dt), dt, c.Type); }
        var allCols = cols.Concat(defaults).ToList();
        string colList = allCols.Count == 0 ? "" : "(" + string.Join(", ", allCols.Select(c => Tx.Q(c.Name))) + ")";
        List<object[]> returned = null; int count;
        switch (spec.InsertSource)
        {
            case ValuesInsertSource vs:
                {
                    string sql;
                    if (vs.IsDefaultValues)
                        sql = allCols.Count == 0 ? $"INSERT INTO {t.SqlName} DEFAULT VALUES" : $"INSERT INTO {t.SqlName} {colList} VALUES ({string.Join(", ", defaults.Select(DefaultSql))})";
                    else
                    {
                        var rowsSql = new List<string>();
                        foreach (var rv in vs.RowValues)
                        {
                            // Any mismatch between the column and value counts reports error 110
                            // with the "fewer columns" text. SQL Server reports error 109, "more
                            // columns than values", when the values are the fewer.
                            if (rv.ColumnValues.Count != cols.Count) throw new SqlError(110, 15, "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
                            var vals = new List<string>();
                            for (int i = 0; i < cols.Count; i++)
                            {
                                var ve = rv.ColumnValues[i];
                                if (ve is DefaultLiteral) { vals.Add(cols[i].Default != null ? DefaultSql(cols[i]) : "NULL"); continue; }
                                vals.Add(tx.ConvTo(tx.E(ve, sc, out var vt), vt, cols[i].Type));
                            }
                            vals.AddRange(defaults.Select(DefaultSql));
                            rowsSql.Add("(" + string.Join(", ", vals) + ")");
                        }
                        sql = $"INSERT INTO {t.SqlName} {colList} VALUES {string.Join(", ", rowsSql)}";
                    }
                    (returned, count) = RunDml(with + sql + ret, tx.Params, ret != null);
                    break;
                }
            case SelectInsertSource sel:
                {
                    var qr = tx.Query(sel.Select, sc, true);
                    // Any count mismatch reports error 120. SQL Server reports error 121 instead
                    // when the select list has more items than the insert list.
                    if (qr.Cols.Count != cols.Count) throw new SqlError(120, 15, "The select list for the INSERT statement contains fewer items than the insert list. The number of SELECT values must match the number of INSERT columns.");
                    var exprs = cols.Select((c, i) => tx.ConvTo("\"__s\"." + Tx.Q("c" + i), qr.Cols[i].Type, c.Type)).Concat(defaults.Select(DefaultSql));
                    var sql = $"INSERT INTO {t.SqlName} {colList} SELECT {string.Join(", ", exprs)} FROM ({qr.Sql}) AS \"__s\" WHERE 1";
                    (returned, count) = RunDml(with + sql + ret, tx.Params, ret != null);
                    break;
                }
            case ExecuteInsertSource es:
                {
                    var saved = _capture;
                    _capture = new();
                    List<(List<OutCol> cols, List<object[]> rows)> got;
                    try { ExecSpec(es.Execute, f); got = _capture; }
                    finally { _capture = saved; }
                    count = 0; returned = ret != null ? new() : null;
                    foreach (var (rc, rrows) in got)
                    {
                        if (rc.Count != cols.Count) throw new SqlError(213, 16, "Column name or number of supplied values does not match table definition.");
                        foreach (var r in rrows)
                        {
                            var ps = new Dictionary<string, object>(tx.Params);
                            var vals = new List<string>();
                            for (int i = 0; i < cols.Count; i++) { ps["@x" + i] = Conv.Convert2(r[i], rc[i].Type, cols[i].Type); vals.Add("@x" + i); }
                            vals.AddRange(defaults.Select(DefaultSql));
                            var (rr, n) = RunDml($"INSERT INTO {t.SqlName} {colList} VALUES ({string.Join(", ", vals)})" + ret, ps, ret != null);
                            count += n; returned?.AddRange(rr);
                        }
                    }
                    break;
                }
            default: throw new SqlError(50000, 16, "Unsupported INSERT source.");
        }
        AfterDml(f, t, returned, retCols, count, TokenWriter.CMD_INSERT, spec.OutputIntoClause, tx);
    }

    (List<object[]> rows, int count) RunDml(string sql, Dictionary<string, object> ps, bool returning)
    {
        if (returning) { var rows = Rows(sql, ps, out _); return (rows, rows.Count); }
        if (Program.Trace) Console.Error.WriteLine("  sqlite> " + sql);
        try { return (null, Exec(sql, ps)); }
        catch (Microsoft.Data.Sqlite.SqliteException ex) { throw PendingFunctionError ?? MapError(ex); }
        finally { PendingFunctionError = null; }
    }

    public SqlError PendingFunctionError;

    static ScalarExpression ParseExpr(string text)
    {
        var p = new TSql160Parser(true);
        using var rd = new StringReader(text);
        var e = p.ParseExpression(rd, out var errs);
        if (errs.Count > 0) throw new SqlError(102, 15, "Bad default expression: " + text);
        return e;
    }

    // ------------------------------------------------------------------ UPDATE / DELETE
    /// <summary>Finds the target among the FROM sources (by alias or table name), or adds it.</summary>
    (Source target, string from) TargetInFrom(TableReference targetRef, FromClause fc, Tx tx, Scope sc, Frame f)
    {
        string tname = targetRef is NamedTableReference nt ? nt.SchemaObject.BaseIdentifier.Value : (targetRef as VariableTableReference)?.Variable.Name;
        var from = string.Join(", ", fc.TableReferences.Select(tr => tx.FromRef(tr, sc)));
        var src = sc.Sources.FirstOrDefault(s => string.Equals(s.Alias, tname, StringComparison.OrdinalIgnoreCase) && s.Table != null)
               ?? sc.Sources.FirstOrDefault(s => s.Table != null && string.Equals(s.Table.Name, tname, StringComparison.OrdinalIgnoreCase));
        if (src == null)
        {
            var t = ResolveTable(targetRef, f, out var alias);
            src = TargetSource(t, alias);
            sc.Sources.Insert(0, src);
            from = t.SqlName + " AS " + Tx.Q(alias) + ", " + from;
        }
        return (src, from);
    }

    void Update(UpdateStatement up, Frame f)
    {
        var spec = up.UpdateSpecification;
        var tx = new Tx(this, f);
        var sc = new Scope(null);
        var with = tx.With(up.WithCtesAndXmlNamespaces, sc);
        TableDef t; string sql; Source target; string fromSql = null;
        if (spec.FromClause != null)
        {
            (target, fromSql) = TargetInFrom(spec.Target, spec.FromClause, tx, sc, f);
            t = target.Table;
        }
        else
        {
            t = ResolveTable(spec.Target, f, out var alias);
            target = TargetSource(t, alias);
            sc.Sources.Add(target);
        }
        var sets = new List<(ColDef col, string expr)>();
        foreach (var clause in spec.SetClauses)
        {
            // Only plain column assignments are accepted. SQL Server also allows forms such as SET
            // @v = col = expr and a variable-only SET in UPDATE.
            if (clause is not AssignmentSetClause a || a.Column == null) throw new SqlError(50000, 16, "The stand-in does not support this SET form in UPDATE.");
            var cn = a.Column.MultiPartIdentifier.Identifiers[^1].Value;
            var col = t.Col(cn) ?? throw new SqlError(207, 16, $"Invalid column name '{cn}'.");
            var e = tx.E(a.NewValue, sc, out var et);
            if (a.AssignmentKind != AssignmentKind.Equals)
            {
                string cur = fromSql != null ? Tx.Q(target.SqlAlias) + "." + Tx.Q(col.Name) : Tx.Q(col.Name);
                string op = a.AssignmentKind switch { AssignmentKind.AddEquals => col.Type.IsString ? "||" : "+", AssignmentKind.SubtractEquals => "-", AssignmentKind.MultiplyEquals => "*", AssignmentKind.DivideEquals => "/", AssignmentKind.ModEquals => "%", _ => "||" };
                e = $"({cur} {op} {e})";
            }
            sets.Add((col, tx.ConvTo(e, et, col.Type)));
        }
        string where = spec.WhereClause?.SearchCondition != null ? tx.B(spec.WhereClause.SearchCondition, sc) : null;
        string top = spec.TopRowFilter != null ? tx.E(spec.TopRowFilter.Expression, sc) : null;
        var (ret, retCols) = Returning(spec.OutputClause ?? (spec.OutputIntoClause != null ? ToOutput(spec.OutputIntoClause) : null), t, tx);
        if (fromSql == null)
        {
            sql = $"UPDATE {t.SqlName} AS {Tx.Q(target.SqlAlias)} SET {string.Join(", ", sets.Select(s => Tx.Q(s.col.Name) + " = " + s.expr))}";
            if (top != null) sql += $" WHERE rowid IN (SELECT {Tx.Q(target.SqlAlias)}.rowid FROM {t.SqlName} AS {Tx.Q(target.SqlAlias)}{(where != null ? " WHERE " + where : "")} LIMIT {top})";
            else if (where != null) sql += " WHERE " + where;
        }
        else
        {
            var inner = $"SELECT {Tx.Q(target.SqlAlias)}.rowid AS \"__rid\"{string.Concat(sets.Select((s, i) => ", " + s.expr + " AS " + Tx.Q("v" + i)))} FROM {fromSql}{(where != null ? " WHERE " + where : "")}{(top != null ? " LIMIT " + top : "")}";
            sql = $"UPDATE {t.SqlName} AS \"__t\" SET {string.Join(", ", sets.Select((s, i) => Tx.Q(s.col.Name) + " = \"__u\"." + Tx.Q("v" + i)))} FROM ({inner}) AS \"__u\" WHERE \"__u\".\"__rid\" = \"__t\".rowid";
        }
        var (rows, count) = RunDml(with + sql + ret, tx.Params, ret != null);
        AfterDml(f, t, rows, retCols, count, TokenWriter.CMD_UPDATE, spec.OutputIntoClause, tx);
    }

    static OutputClause ToOutput(OutputIntoClause oi) { var oc = new OutputClause(); foreach (var c in oi.SelectColumns) oc.SelectColumns.Add(c); return oc; }

    void Delete(DeleteStatement del, Frame f)
    {
        var spec = del.DeleteSpecification;
        var tx = new Tx(this, f);
        var sc = new Scope(null);
        var with = tx.With(del.WithCtesAndXmlNamespaces, sc);
        string tname = spec.Target is NamedTableReference nt0 ? nt0.SchemaObject.BaseIdentifier.Value : null;
        // DELETE through a CTE over one table
        if (tname != null && sc.FindCte(tname) != null && del.WithCtesAndXmlNamespaces != null)
        {
            var cte = del.WithCtesAndXmlNamespaces.CommonTableExpressions.First(c => c.ExpressionName.Value.Equals(tname, StringComparison.OrdinalIgnoreCase));
            if (cte.QueryExpression is not QuerySpecification cq || cq.FromClause?.TableReferences.Count != 1 || cq.FromClause.TableReferences[0] is not NamedTableReference baseRef)
                throw new SqlError(4405, 16, $"View or function '{tname}' is not updatable because the modification affects multiple base tables.");
            var bt = ResolveTable(baseRef, f, out _);
            var tx2 = new Tx(this, f) { InjectRowIdFor = cq };
            var sc2 = new Scope(null);
            var with2 = tx2.With(del.WithCtesAndXmlNamespaces, sc2);
            var cteSrc = new Source { Alias = tname, SqlAlias = tname, Cols = sc2.FindCte(tname).Cols };
            var wsc = new Scope(sc2); wsc.Sources.Add(cteSrc);
            string w = spec.WhereClause?.SearchCondition != null ? " WHERE " + tx2.B(spec.WhereClause.SearchCondition, wsc) : "";
            var sql2 = $"DELETE FROM {bt.SqlName} WHERE rowid IN ({with2}SELECT \"__rid\" FROM {Tx.Q(tname)}{w})";
            var (_, n2) = RunDml(sql2, tx2.Params, false);
            AfterDml(f, bt, null, null, n2, TokenWriter.CMD_DELETE, null, tx2);
            return;
        }
        TableDef t; string sql; Source target; string fromSql = null;
        if (spec.FromClause != null) { (target, fromSql) = TargetInFrom(spec.Target, spec.FromClause, tx, sc, f); t = target.Table; }
        else { t = ResolveTable(spec.Target, f, out var alias); target = TargetSource(t, alias); sc.Sources.Add(target); }
        string where = spec.WhereClause?.SearchCondition != null ? tx.B(spec.WhereClause.SearchCondition, sc) : null;
        string top = spec.TopRowFilter != null ? tx.E(spec.TopRowFilter.Expression, sc) : null;
        var (ret, retCols) = Returning(spec.OutputClause ?? (spec.OutputIntoClause != null ? ToOutput(spec.OutputIntoClause) : null), t, tx);
        if (fromSql == null && top == null)
            sql = $"DELETE FROM {t.SqlName} AS {Tx.Q(target.SqlAlias)}{(where != null ? " WHERE " + where : "")}";
        else
        {
            fromSql ??= t.SqlName + " AS " + Tx.Q(target.SqlAlias);
            sql = $"DELETE FROM {t.SqlName} WHERE rowid IN (SELECT {Tx.Q(target.SqlAlias)}.rowid FROM {fromSql}{(where != null ? " WHERE " + where : "")}{(top != null ? " LIMIT " + top : "")})";
        }
        var (rows, count) = RunDml(with + sql + ret, tx.Params, ret != null);
        AfterDml(f, t, rows, retCols, count, TokenWriter.CMD_DELETE, spec.OutputIntoClause, tx);
    }

    // ------------------------------------------------------------------ MERGE (row by row)
    void Merge(MergeStatement ms, Frame f)
    {
        var spec = ms.MergeSpecification;
        var t = ResolveTable(spec.Target, f, out var talias);
        if (spec.TableAlias != null) talias = spec.TableAlias.Value;
        var tx = new Tx(this, f);
        var sc0 = new Scope(null);
        var with = tx.With(ms.WithCtesAndXmlNamespaces, sc0);
        // materialise the source
        var srcScope = new Scope(sc0);
        var srcSql = tx.FromRef(spec.TableReference, srcScope);
        var src = srcScope.Sources[^1];
        var srcRows = Rows(with + "SELECT " + string.Join(", ", src.Cols.Select(c => Tx.Q(src.SqlAlias) + "." + Tx.Q(c.Name))) + " FROM " + srcSql, tx.Params, out _);
        int count = 0; var returned = new List<object[]>(); List<OutCol> retCols = null;
        foreach (var row in srcRows)
        {
            var rtx = new Tx(this, f);
            var pcols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < src.Cols.Count; i++) pcols[src.Cols[i].Name] = rtx.Param(row[i]);
            var rowSrc = new Source { Alias = src.Alias, SqlAlias = src.SqlAlias, Cols = src.Cols, ParamCols = pcols };
            var sc = new Scope(null);
            var tsrc = TargetSource(t, talias);
            sc.Sources.Add(tsrc); sc.Sources.Add(rowSrc);
            var match = Rows($"SELECT {Tx.Q(talias)}.rowid FROM {t.SqlName} AS {Tx.Q(talias)} WHERE {rtx.B(spec.SearchCondition, sc)}", rtx.Params, out _);
            // Only the first target row that matches is acted on, through match[0][0], and each
            // source row is handled on its own. SQL Server updates or deletes every matching
            // target row, and raises an error when one target row is matched by more than one
            // source row.
            bool matched = match.Count > 0;
            foreach (var ac in spec.ActionClauses)
            {
                // WHEN NOT MATCHED BY SOURCE clauses never apply here, and target rows without a
                // source match are never visited. In SQL Server such clauses act on every target
                // row that no source row matches.
                bool applies = ac.Condition == MergeCondition.Matched ? matched : ac.Condition is MergeCondition.NotMatched or MergeCondition.NotMatchedByTarget ? !matched : false;
                if (!applies) continue;
                if (ac.SearchCondition != null)
                {
                    var cond = Rows($"SELECT CASE WHEN {rtx.B(ac.SearchCondition, sc)} THEN 1 ELSE 0 END" + (matched ? $" FROM {t.SqlName} AS {Tx.Q(talias)} WHERE {Tx.Q(talias)}.rowid = {match[0][0]}" : ""), rtx.Params, out _);
                    if (cond.Count == 0 || Convert.ToInt64(cond[0][0]) != 1) continue;
                }
                var retScopeExtra = new Source { Alias = src.Alias, SqlAlias = src.SqlAlias, Cols = src.Cols, ParamCols = pcols };
                var (ret, rc) = Returning(spec.OutputClause, t, rtx, retScopeExtra);
                retCols ??= rc;
                string sql;
                switch (ac.Action)
                {
                    case InsertMergeAction ia:
                        {
                            var cols = ia.Columns.Count > 0 ? ia.Columns.Select(c => t.Col(c.MultiPartIdentifier.Identifiers[^1].Value)).ToList() : t.Cols.Where(c => !c.Identity).ToList();
                            var vsc = new Scope(null); vsc.Sources.Add(rowSrc);
                            var vals = ia.Source.RowValues[0].ColumnValues.Select((v, i) => rtx.ConvTo(rtx.E(v, vsc, out var vt), vt, cols[i].Type)).ToList();
                            var defaults = t.Cols.Where(c => !cols.Contains(c) && c.Default != null && !c.Identity).ToList();
                            foreach (var d in defaults) { var de = ParseExpr(d.Default); vals.Add(rtx.ConvTo(rtx.E(de, new Scope(null), out var dt), dt, d.Type)); }
                            sql = $"INSERT INTO {t.SqlName} ({string.Join(", ", cols.Concat(defaults).Select(c => Tx.Q(c.Name)))}) VALUES ({string.Join(", ", vals)})";
                            break;
                        }
                    case UpdateMergeAction ua:
                        {
                            var sets = ua.SetClauses.Cast<AssignmentSetClause>().Select(a =>
                            {
                                var col = t.Col(a.Column.MultiPartIdentifier.Identifiers[^1].Value);
                                var usc = new Scope(null); usc.Sources.Add(new Source { Alias = talias, SqlAlias = talias, Cols = tsrc.Cols, Bare = true }); usc.Sources.Add(rowSrc);
                                return Tx.Q(col.Name) + " = " + rtx.ConvTo(rtx.E(a.NewValue, usc, out var et), et, col.Type);
                            });
                            sql = $"UPDATE {t.SqlName} SET {string.Join(", ", sets)} WHERE rowid = {match[0][0]}";
                            break;
                        }
                    case DeleteMergeAction:
                        sql = $"DELETE FROM {t.SqlName} WHERE rowid = {match[0][0]}";
                        break;
                    default: throw new SqlError(50000, 16, "Unsupported MERGE action.");
                }
                var (rr, n) = RunDml(sql + ret, rtx.Params, ret != null);
                count += n;
                if (rr != null) returned.AddRange(rr);
                if (ac.Action is InsertMergeAction && t.IdentityCol != null && n > 0 && Scalar("SELECT last_insert_rowid()", null) is long id) f.ScopeIdentity = id;
                break;
            }
        }
        RowCount = count;
        if (spec.OutputClause != null)
        {
            if (retCols == null) { retCols = Returning(spec.OutputClause, t, new Tx(this, f), new Source { Alias = src.Alias, SqlAlias = src.SqlAlias, Cols = src.Cols, ParamCols = src.Cols.ToDictionary(c => c.Name, c => "NULL", StringComparer.OrdinalIgnoreCase) }).cols; }
            SendResult(retCols, returned, f);
        }
        Done(f, TokenWriter.CMD_INSERT, count, true);
    }

    // ------------------------------------------------------------------ EXEC
    void Execute(ExecuteStatement es, Frame f) => ExecSpec(es.ExecuteSpecification, f);

    void ExecSpec(ExecuteSpecification spec, Frame f)
    {
        switch (spec.ExecutableEntity)
        {
            case ExecutableStringList sl:
                {
                    var sb = new StringBuilder();
                    foreach (var s in sl.Strings) sb.Append(Conv.ValueText(Eval(s, f, out _)));
                    var df = new Frame(this, f.Db, f.Depth + 1);
                    try { RunScript(sb.ToString(), df); }
                    catch (ReturnSignal) { }
                    finally { foreach (var t in df.TempTablesCreated) DropTemp(t); }
                    return;
                }
            case ExecutableProcedureReference pr:
                {
                    string[] parts;
                    if (pr.ProcedureReference.ProcedureVariable != null) parts = SplitName(Conv.ValueText(f.GetVar(pr.ProcedureReference.ProcedureVariable.Name).Value));
                    else
                    {
                        var n = pr.ProcedureReference.ProcedureReference.Name;
                        parts = new[] { n.DatabaseIdentifier?.Value ?? (n.Count >= 3 ? "" : null), n.SchemaIdentifier?.Value, n.BaseIdentifier.Value }.Where(x => x != null).ToArray();
                        if (!string.IsNullOrEmpty(n.DatabaseIdentifier?.Value)) parts = new[] { n.DatabaseIdentifier.Value, n.SchemaIdentifier?.Value ?? "dbo", n.BaseIdentifier.Value };
                    }
                    var args = new List<ArgValue>();
                    foreach (var p in pr.Parameters)
                    {
                        var a = new ArgValue { Name = p.Variable?.Name, Output = p.IsOutput };
                        if (p.ParameterValue is DefaultLiteral) a.IsDefault = true;
                        else { a.Value = Eval(p.ParameterValue, f, out var t); a.Type = t; }
                        if (p.IsOutput && p.ParameterValue is VariableReference vr) a.Target = vr;
                        args.Add(a);
                    }
                    var (ret, outs) = CallProcedure(parts, args, f);
                    foreach (var a in args)
                        if (a.Output && a.Target != null && a.Name != null && outs.TryGetValue(a.Name.StartsWith('@') ? a.Name : "@" + a.Name, out var ov))
                        {
                            var target = f.GetVar(a.Target.Name);
                            target.Value = Conv.Convert2(ov.Value, ov.Type, target.Type);
                        }
                    if (spec.Variable != null) f.GetVar(spec.Variable.Name).Value = (long)ret;
                    return;
                }
        }
        throw new SqlError(50000, 16, "Unsupported EXEC form.");
    }
}
