// Stand-in for Microsoft SQL Server (not available here): translation of T-SQL queries (SELECT, joins,
// APPLY, CTEs, views, derived tables, VALUES, OPENJSON and the sys.* views the project reads) into SQLite.
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed partial class Tx
{
    int _aliasCounter;
    string NewAlias(string hint) => "__" + hint + (++_aliasCounter).ToString(CultureInfo.InvariantCulture);

    /// <summary>Adds the CTEs of a WITH clause to the scope and returns the SQLite WITH prefix.</summary>
    public string With(WithCtesAndXmlNamespaces w, Scope sc)
    {
        if (w == null || w.CommonTableExpressions.Count == 0) return "";
        var parts = new List<string>();
        foreach (var cte in w.CommonTableExpressions)
        {
            var name = cte.ExpressionName.Value;
            // register first so that recursive references resolve
            var def = new CteDef { Name = name, Cols = null };
            var inner = new Scope(sc);
            if (cte.Columns.Count > 0) def.Cols = cte.Columns.Select(c => new OutCol(c.Value, null)).ToList();
            sc.Ctes[name] = def;
            var qr = Query(cte.QueryExpression, inner);
            var cols = qr.Cols.Select((c, i) => new OutCol(cte.Columns.Count > i ? cte.Columns[i].Value : c.Name, c.Type)).ToList();
            def.Cols = cols;
            parts.Add(Q(name) + (cte.Columns.Count > 0 ? "(" + string.Join(", ", cte.Columns.Select(c => Q(c.Value))) + ")" : "") + " AS (" + qr.Sql + ")");
        }
        bool recursive = w.CommonTableExpressions.Any(c => Text(c.QueryExpression).Contains(c.ExpressionName.Value, StringComparison.OrdinalIgnoreCase));
        return "WITH " + (recursive ? "RECURSIVE " : "") + string.Join(", ", parts) + " ";
    }

    public QueryResult Query(QueryExpression q, Scope sc, bool positional = false)
    {
        switch (q)
        {
            case QuerySpecification qs: return Spec(qs, sc, positional);
            case QueryParenthesisExpression qp:
                {
                    var inner = Query(qp.QueryExpression, sc, positional);
                    if (qp.OrderByClause == null && qp.OffsetClause == null) return inner;
                    var sub = new Scope(sc) { SelectAliases = inner.Cols };
                    var sql = "SELECT * FROM (" + inner.Sql + ")";
                    if (qp.OrderByClause != null) sql += " ORDER BY " + string.Join(", ", qp.OrderByClause.OrderByElements.Select(o => OrderTerm(o, sub, inner.Cols)));
                    // A parenthesized query's OFFSET/FETCH is dropped here, so every row of the
                    // ordered result comes back. SQL Server skips and limits the rows as written.
                    return new QueryResult { Sql = sql, Cols = inner.Cols };
                }
            case BinaryQueryExpression bq:
                {
                    var l = Query(bq.FirstQueryExpression, sc, positional);
                    var r = Query(bq.SecondQueryExpression, sc, positional);
                    string op = bq.BinaryQueryExpressionType switch
                    {
                        BinaryQueryExpressionType.Union => bq.All ? "UNION ALL" : "UNION",
                        BinaryQueryExpressionType.Except => "EXCEPT",
                        _ => "INTERSECT"
                    };
                    var cols = l.Cols.Select((c, i) => new OutCol(c.Name, Higher(c.Type, i < r.Cols.Count ? r.Cols[i].Type : null))).ToList();
                    string Part(QueryExpression qe, string sql) => NeedsWrap(qe) ? "SELECT * FROM (" + sql + ")" : sql;
                    var s = Part(bq.FirstQueryExpression, l.Sql) + " " + op + " " + Part(bq.SecondQueryExpression, r.Sql);
                    if (bq.OrderByClause != null)
                    {
                        var sub = new Scope(sc) { SelectAliases = cols };
                        s += " ORDER BY " + string.Join(", ", bq.OrderByClause.OrderByElements.Select(o => OrderTerm(o, sub, cols)));
                    }
                    if (bq.OffsetClause != null) s += " LIMIT " + E(bq.OffsetClause.FetchExpression ?? new IntegerLiteral { Value = "-1" }, sc) + " OFFSET " + E(bq.OffsetClause.OffsetExpression, sc);
                    return new QueryResult { Sql = s, Cols = cols };
                }
        }
        throw new SqlError(102, 15, "Unsupported query form.");
    }

    static bool NeedsWrap(QueryExpression qe) => qe is QueryParenthesisExpression || (qe is QuerySpecification qs && (qs.TopRowFilter != null || qs.OrderByClause != null || qs.OffsetClause != null));

    string OrderTerm(ExpressionWithSortOrder o, Scope sub, List<OutCol> cols)
    {
        string s;
        if (o.Expression is ColumnReferenceExpression cr && cr.MultiPartIdentifier != null)
        {
            var name = cr.MultiPartIdentifier.Identifiers[^1].Value;
            var c = cols.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            s = c != null ? Q(c.Name) : Q(name);
        }
        else if (o.Expression is IntegerLiteral il) s = il.Value;
        else s = E(o.Expression, sub);
        return s + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
    }

    QueryResult Spec(QuerySpecification qs, Scope parent, bool positional)
    {
        var sc = new Scope(parent);
        var sb = new StringBuilder("SELECT ");
        if (qs.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
        string from = "";
        if (qs.FromClause != null)
            from = " FROM " + string.Join(", ", qs.FromClause.TableReferences.Select(tr => FromRef(tr, sc)));
        var cols = new List<OutCol>();
        var exprs = new List<string>();
        int i = 0;
        foreach (var el in qs.SelectElements)
        {
            switch (el)
            {
                case SelectStarExpression star:
                    {
                        string qual = star.Qualifier?.Identifiers[^1].Value;
                        var srcs = sc.Sources.Where(s => qual == null || string.Equals(s.Alias, qual, StringComparison.OrdinalIgnoreCase)).ToList();
                        if (qual != null && srcs.Count == 0) throw new SqlError(107, 16, $"The column prefix '{qual}' does not match with a table name or alias name used in the query.");
                        foreach (var src in srcs)
                        {
                            if (src.Cols == null) { exprs.Add(Q(src.SqlAlias) + ".*"); cols.Add(new OutCol("*", null)); continue; }
                            foreach (var c in src.Cols)
                            {
                                string e = src.ParamCols != null ? src.ParamCols[c.Name] : Q(src.SqlAlias) + "." + Q(c.Name);
                                exprs.Add(e + " AS " + Q(positional ? "c" + i : c.Name)); cols.Add(new OutCol(c.Name, c.Type) { Identity = c.Identity }); i++;
                            }
                        }
                        break;
                    }
                case SelectScalarExpression se:
                    {
                        var e = E(se.Expression, sc, out var t);
                        string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr && cr.MultiPartIdentifier != null ? cr.MultiPartIdentifier.Identifiers[^1].Value : "");
                        if (se.ColumnName?.ValueExpression is StringLiteral sl) name = sl.Value;
                        exprs.Add(e + " AS " + Q(positional ? "c" + i : name.Length > 0 ? name : "__c" + i));
                        cols.Add(new OutCol(name, t)); i++;
                        break;
                    }
                case SelectSetVariable sv:
                    {
                        var e = E(sv.Expression, sc, out var t);
                        exprs.Add(e + " AS " + Q("c" + i));
                        cols.Add(new OutCol("@" + sv.Variable.Name.TrimStart('@'), t)); i++;
                        break;
                    }
            }
        }
        if (InjectRowIdFor == qs && sc.Sources.Count > 0) exprs.Add(Q(sc.Sources[0].SqlAlias) + ".rowid AS \"__rid\"");
        sb.Append(string.Join(", ", exprs));
        sb.Append(from);
        if (qs.WhereClause?.SearchCondition != null) sb.Append(" WHERE ").Append(B(qs.WhereClause.SearchCondition, sc));
        if (qs.GroupByClause != null)
            sb.Append(" GROUP BY ").Append(string.Join(", ", qs.GroupByClause.GroupingSpecifications.Select(g => g is ExpressionGroupingSpecification eg ? E(eg.Expression, sc) : throw new SqlError(102, 15, "Unsupported GROUP BY form."))));
        if (qs.HavingClause != null) sb.Append(" HAVING ").Append(B(qs.HavingClause.SearchCondition, sc));
        if (qs.OrderByClause != null)
        {
            sc.SelectAliases = cols.Where(c => c.Name.Length > 0).ToList();
            sb.Append(" ORDER BY ").Append(string.Join(", ", qs.OrderByClause.OrderByElements.Select(o =>
            {
                if (o.Expression is IntegerLiteral il) return il.Value + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
                return E(o.Expression, sc) + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
            })));
        }
        if (qs.TopRowFilter != null)
        {
            var top = E(qs.TopRowFilter.Expression, sc);
            // TOP n PERCENT becomes LIMIT -1, which SQLite reads as no limit, so all rows are
            // returned. SQL Server returns only that percentage of the rows.
            if (qs.TopRowFilter.Percent) top = "-1";
            sb.Append(" LIMIT ").Append(top);
        }
        else if (qs.OffsetClause != null)
        {
            sb.Append(" LIMIT ").Append(qs.OffsetClause.FetchExpression != null ? E(qs.OffsetClause.FetchExpression, sc) : "-1");
            sb.Append(" OFFSET ").Append(E(qs.OffsetClause.OffsetExpression, sc));
        }
        return new QueryResult { Sql = sb.ToString(), Cols = cols };
    }

    // ------------------------------------------------------------------ FROM
    public string FromRef(TableReference tr, Scope sc)
    {
        switch (tr)
        {
            case NamedTableReference nt: return Named(nt, sc);
            case QueryDerivedTable dt:
                {
                    bool renamed = dt.Columns.Count > 0;
                    var qr = Query(dt.QueryExpression, new Scope(sc.Parent) , renamed);
                    var alias = dt.Alias?.Value ?? NewAlias("d");
                    var cols = qr.Cols.Select((c, i) => new OutCol(dt.Columns.Count > i ? dt.Columns[i].Value : c.Name, c.Type)).ToList();
                    string sql = qr.Sql;
                    if (renamed) sql = "SELECT " + string.Join(", ", cols.Select((c, i) => Q("c" + i) + " AS " + Q(c.Name))) + " FROM (" + qr.Sql + ")";
                    sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = cols });
                    return "(" + sql + ") AS " + Q(alias);
                }
            case InlineDerivedTable idt:
                {
                    var alias = idt.Alias?.Value ?? NewAlias("v");
                    var rows = new List<string>();
                    List<SqlType> types = null;
                    foreach (var rv in idt.RowValues)
                    {
                        var vals = new List<string>(); var ts = new List<SqlType>();
                        foreach (var v in rv.ColumnValues) { vals.Add(E(v, sc, out var t)); ts.Add(t); }
                        types ??= ts;
                        for (int i = 0; i < ts.Count && i < types.Count; i++) types[i] ??= ts[i];
                        rows.Add("(" + string.Join(", ", vals) + ")");
                    }
                    var cols = idt.Columns.Select((c, i) => new OutCol(c.Value, types != null && i < types.Count ? types[i] : null)).ToList();
                    sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = cols });
                    return "(SELECT " + string.Join(", ", cols.Select((c, i) => Q("column" + (i + 1)) + " AS " + Q(c.Name))) + " FROM (VALUES " + string.Join(", ", rows) + ")) AS " + Q(alias);
                }
            case QualifiedJoin qj:
                {
                    var l = FromRef(qj.FirstTableReference, sc);
                    var r = FromRef(qj.SecondTableReference, sc);
                    // Only inner, left and right joins are translated. A FULL OUTER JOIN throws
                    // here, while SQL Server runs it.
                    var kind = qj.QualifiedJoinType switch { QualifiedJoinType.LeftOuter => "LEFT JOIN", QualifiedJoinType.RightOuter => "RIGHT JOIN", QualifiedJoinType.Inner => "INNER JOIN", _ => throw new SqlError(102, 15, $"The stand-in does not support the join '{Text(qj)}'.") };
                    return $"{l} {kind} {r} ON {B(qj.SearchCondition, sc)}";
                }
            case JoinParenthesisTableReference jp: return "(" + FromRef(jp.Join, sc) + ")";
            case UnqualifiedJoin uj:
                {
                    var l = FromRef(uj.FirstTableReference, sc);
                    if (uj.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin) return $"{l} CROSS JOIN {FromRef(uj.SecondTableReference, sc)}";
                    return l + " " + Apply(uj, sc);
                }
            case VariableTableReference vt:
                {
                    var v = F.GetVar(vt.Variable.Name);
                    if (v.Table == null) throw new SqlError(1087, 16, $"Must declare the table variable \"{vt.Variable.Name}\".");
                    var alias = vt.Alias?.Value ?? vt.Variable.Name;
                    sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = v.Table.Cols.Select(c => new OutCol(c.Name, c.Type)).ToList(), Table = v.Table });
                    return v.Table.SqlName + " AS " + Q(alias);
                }
            case OpenJsonTableReference oj:
                {
                    var alias = oj.Alias?.Value ?? NewAlias("j");
                    var arg = E(oj.Variable, sc);
                    List<OutCol> cols; string sel;
                    if (oj.SchemaDeclarationItems.Count == 0)
                    {
                        cols = new() { new OutCol("key", SqlType.NVarChar(4000)), new OutCol("value", SqlType.NVarCharMax), new OutCol("type", SqlType.TinyInt) };
                        sel = "SELECT CAST(\"key\" AS TEXT) AS \"key\", CASE WHEN \"type\" IN ('object','array') THEN json(\"value\") ELSE \"value\" END AS \"value\", CASE \"type\" WHEN 'null' THEN 0 WHEN 'text' THEN 1 WHEN 'integer' THEN 2 WHEN 'real' THEN 2 WHEN 'true' THEN 3 WHEN 'false' THEN 3 WHEN 'array' THEN 4 ELSE 5 END AS \"type\"";
                    }
                    else
                    {
                        cols = new(); var parts = new List<string>();
                        foreach (var item in oj.SchemaDeclarationItems)
                        {
                            var cn = item.ColumnDefinition.ColumnIdentifier.Value; var ct = SqlType.From(item.ColumnDefinition.DataType);
                            var path = (item.Mapping as StringLiteral)?.Value ?? "$." + cn;
                            string ex = path == "$" ? "\"value\"" : $"json_extract(\"value\", {Lit(path)})";
                            parts.Add(ConvTo(ex, null, ct) + " AS " + Q(cn)); cols.Add(new OutCol(cn, ct));
                        }
                        sel = "SELECT " + string.Join(", ", parts);
                    }
                    sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = cols });
                    return "(" + sel + " FROM json_each(" + arg + ")) AS " + Q(alias);
                }
            case SchemaObjectFunctionTableReference sf:
                {
                    // Every table-valued function reference fails as an unknown object, unlike SQL
                    // Server, which runs the function.
                    throw new SqlError(208, 16, $"Invalid object name '{sf.SchemaObject.BaseIdentifier.Value}'.");
                }
        }
        throw new SqlError(102, 15, $"The stand-in does not support the table source '{Text(tr)}'.");
    }

    /// <summary>CROSS/OUTER APPLY of a TOP 1 subquery over one table, as a join on the chosen row's rowid.</summary>
    string Apply(UnqualifiedJoin uj, Scope sc)
    {
        bool outer = uj.UnqualifiedJoinType == UnqualifiedJoinType.OuterApply;
        // APPLY works here only over a derived table that reads one named table and has no GROUP
        // BY. SQL Server also applies table-valued functions and other subqueries.
        if (uj.SecondTableReference is not QueryDerivedTable dt || dt.QueryExpression is not QuerySpecification qs ||
            qs.FromClause?.TableReferences.Count != 1 || qs.FromClause.TableReferences[0] is not NamedTableReference inner || qs.GroupByClause != null)
            throw new SqlError(102, 15, "The stand-in supports APPLY only over a one-table subquery.");
        var alias = dt.Alias?.Value ?? NewAlias("a");
        // the projected side: every row of the inner table with the select list
        var projScope = new Scope(null) { Ctes = { } };
        foreach (var kv in sc.Ctes) projScope.Ctes[kv.Key] = kv.Value;
        var innerFrom = FromRef(inner, projScope);
        var innerSrc = projScope.Sources[0];
        var cols = new List<OutCol>(); var exprs = new List<string>();
        foreach (var el in qs.SelectElements)
        {
            if (el is SelectStarExpression)
                foreach (var c in innerSrc.Cols ?? new()) { exprs.Add(Q(innerSrc.SqlAlias) + "." + Q(c.Name) + " AS " + Q(c.Name)); cols.Add(new OutCol(c.Name, c.Type)); }
            else if (el is SelectScalarExpression se)
            {
                var e = E(se.Expression, projScope, out var t);
                var n = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr ? cr.MultiPartIdentifier.Identifiers[^1].Value : "c" + cols.Count);
                exprs.Add(e + " AS " + Q(n)); cols.Add(new OutCol(n, t));
            }
        }
        // the chooser: correlated subquery that picks the row
        var chooseScope = new Scope(sc);
        var chooseFrom = FromRef(inner, chooseScope);
        var chooseSrc = chooseScope.Sources[0];
        var choose = "SELECT " + Q(chooseSrc.SqlAlias) + ".rowid FROM " + chooseFrom;
        if (qs.WhereClause != null) choose += " WHERE " + B(qs.WhereClause.SearchCondition, chooseScope);
        if (qs.OrderByClause != null) choose += " ORDER BY " + OrderBy(qs.OrderByClause, chooseScope);
        choose += " LIMIT " + (qs.TopRowFilter != null ? E(qs.TopRowFilter.Expression, sc) : "1");
        sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = cols });
        var proj = "SELECT " + Q(innerSrc.SqlAlias) + ".rowid AS \"__rid\", " + string.Join(", ", exprs) + " FROM " + innerFrom;
        return $"{(outer ? "LEFT JOIN" : "INNER JOIN")} ({proj}) AS {Q(alias)} ON {Q(alias)}.\"__rid\" = ({choose})";
    }

    string Named(NamedTableReference nt, Scope sc)
    {
        var so = nt.SchemaObject;
        string name = so.BaseIdentifier.Value;
        string alias = nt.Alias?.Value ?? name;
        if (so.DatabaseIdentifier == null && so.SchemaIdentifier == null)
        {
            var cte = sc.FindCte(name);
            if (cte != null)
            {
                sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = cte.Cols });
                return Q(name) + " AS " + Q(alias);
            }
        }
        if (name.StartsWith('#'))
        {
            var tt = S.GetTemp(name) ?? throw new SqlError(208, 16, $"Invalid object name '{name}'.");
            sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = tt.Cols.Select(c => new OutCol(c.Name, c.Type)).ToList(), Table = tt });
            return tt.SqlName + " AS " + Q(alias);
        }
        string schema = so.SchemaIdentifier?.Value;
        var db = !string.IsNullOrEmpty(so.DatabaseIdentifier?.Value) ? S.E.GetDb(so.DatabaseIdentifier.Value) : F.Db;
        if (db == null) throw new SqlError(208, 16, $"Invalid object name '{Text(so)}'.");
        if (schema != null && schema.Equals("sys", StringComparison.OrdinalIgnoreCase))
        {
            var (sql, cols) = SystemView(schema, name, db);
            sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = cols });
            return "(" + sql + ") AS " + Q(alias);
        }
        var cat = S.Catalog(db);
        var t = cat.Table(name);
        if (t != null)
        {
            sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = t.Cols.Select(c => new OutCol(c.Name, c.Type) { Identity = c.Identity }).ToList(), Table = t });
            return t.SqlName + " AS " + Q(alias);
        }
        var m = cat.Module(name);
        if (m != null && m.Kind == 'V')
        {
            var view = (ViewStatementBody)S.ParseModule(m);
            var sub = new Tx(S, new Frame(S, db, F.Depth + 1), Params);
            var vs = new Scope(null);
            var with = sub.With(view.SelectStatement.WithCtesAndXmlNamespaces, vs);
            var qr = sub.Query(view.SelectStatement.QueryExpression, vs, view.Columns.Count > 0);
            var cols = qr.Cols.Select((c, i) => new OutCol(view.Columns.Count > i ? view.Columns[i].Value : c.Name, c.Type)).ToList();
            string sql = with + qr.Sql;
            if (view.Columns.Count > 0)
                sql = "SELECT " + string.Join(", ", qr.Cols.Select((c, i) => Q("c" + i) + " AS " + Q(cols[i].Name))) + " FROM (" + sql + ")";
            sc.Sources.Add(new Source { Alias = alias, SqlAlias = alias, Cols = cols });
            return "(" + sql + ") AS " + Q(alias);
        }
        throw new SqlError(208, 16, $"Invalid object name '{Text(so)}'.");
    }

    // ------------------------------------------------------------------ sys.*
    (string sql, List<OutCol> cols) SystemView(string schema, string name, DbInfo db)
    {
        var cols = new List<OutCol>(); var rows = new List<object[]>();
        string n = schema.ToLowerInvariant() + "." + name.ToLowerInvariant();
        var cat = S.Catalog(db);
        // Only sys.databases and sys.time_zone_info exist in this stub, and any other sys view
        // gives error 208. SQL Server defines many more.
        switch (n)
        {
            case "sys.databases":
                cols.AddRange(new[] { new OutCol("name", SqlType.NVarChar(128)), new OutCol("database_id", SqlType.Int), new OutCol("create_date", SqlType.DateTime), new OutCol("compatibility_level", SqlType.TinyInt), new OutCol("collation_name", SqlType.NVarChar(128)), new OutCol("state", SqlType.TinyInt), new OutCol("state_desc", SqlType.NVarChar(60)), new OutCol("is_read_only", SqlType.Bit), new OutCol("user_access_desc", SqlType.NVarChar(60)), new OutCol("recovery_model_desc", SqlType.NVarChar(60)) });
                // Every database reports the same compatibility level, collation, ONLINE state,
                // read-write flag, multi-user access and SIMPLE recovery model. SQL Server reports
                // each database's own settings.
                foreach (var d in S.E.AllDbs()) rows.Add(new object[] { d.Name, (long)d.Id, Conv.DtText(d.Created), 160L, "SQL_Latin1_General_CP1_CI_AS", 0L, "ONLINE", 0L, "MULTI_USER", "SIMPLE" });
                break;
            case "sys.time_zone_info":
                cols.AddRange(new[] { new OutCol("name", SqlType.NVarChar(128)), new OutCol("current_utc_offset", SqlType.NVarChar(6)), new OutCol("is_currently_dst", SqlType.Bit) });
                foreach (var (zn, tz) in TimeZones.All()) { var off = tz.GetUtcOffset(DateTime.UtcNow); rows.Add(new object[] { zn, Conv.OffText(off), tz.IsDaylightSavingTime(DateTime.UtcNow) ? 1L : 0L }); }
                break;
            default:
                throw new SqlError(208, 16, $"Invalid object name '{schema}.{name}'.");
        }
        return (ValuesSql(cols, rows), cols);
    }

    public static string ValuesSql(List<OutCol> cols, List<object[]> rows)
    {
        if (rows.Count == 0) return "SELECT " + string.Join(", ", cols.Select(c => "NULL AS " + Q(c.Name))) + " WHERE 0";
        var sb = new StringBuilder();
        for (int r = 0; r < rows.Count; r++)
        {
            if (r > 0) sb.Append(" UNION ALL ");
            sb.Append("SELECT ");
            for (int i = 0; i < cols.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(LitValue(rows[r][i]));
                if (cols[i].Type != null && cols[i].Type.IsString) sb.Append(" COLLATE NOCASE");
                sb.Append(" AS ").Append(Q(cols[i].Name));
            }
        }
        return sb.ToString();
    }
}

public static class TimeZones
{
    static List<(string, TimeZoneInfo)> _all;
    public static IReadOnlyList<(string name, TimeZoneInfo tz)> All()
    {
        if (_all != null) return _all;
        var seen = new Dictionary<string, TimeZoneInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (var tz in TimeZoneInfo.GetSystemTimeZones())
        {
            if (TimeZoneInfo.TryConvertIanaIdToWindowsId(tz.Id, out var win) && !seen.ContainsKey(win))
            {
                try { seen[win] = TimeZoneInfo.FindSystemTimeZoneById(win); } catch { }
            }
        }
        seen.TryAdd("UTC", TimeZoneInfo.Utc);
        return _all = seen.OrderBy(k => k.Key).Select(k => (k.Key, k.Value)).ToList();
    }

    public static TimeZoneInfo Find(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) throw new SqlError(9820, 16, $"The time zone parameter '{name}' provided to AT TIME ZONE clause is invalid.");
        name = name.Trim();
        if (name.Equals("UTC", StringComparison.OrdinalIgnoreCase)) return TimeZoneInfo.Utc;
        var hit = All().FirstOrDefault(z => z.name.Equals(name, StringComparison.OrdinalIgnoreCase));
        if (hit.tz != null) return hit.tz;
        throw new SqlError(9820, 16, $"The time zone parameter '{name}' provided to AT TIME ZONE clause is invalid.");
    }
}
