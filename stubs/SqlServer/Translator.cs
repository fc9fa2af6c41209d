// Stand-in for Microsoft SQL Server (not available here): turns T-SQL expressions and queries (parsed with
// ScriptDom) into SQLite SQL, and infers the SQL Server type of every result column.
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed class OutCol
{
    public string Name; public SqlType Type; public bool Identity;
    public OutCol(string n, SqlType t) { Name = n; Type = t; }
}

public sealed class Source
{
    public string Alias, SqlAlias;
    public List<OutCol> Cols;          // null = unknown
    public TableDef Table;
    public Dictionary<string, string> ParamCols; // a MERGE source row bound as parameters
    public bool Bare;                   // emit bare column names (RETURNING)
}

public sealed class CteDef { public string Name; public List<OutCol> Cols; }

public sealed class Scope
{
    public Scope Parent;
    public List<Source> Sources = new();
    public Dictionary<string, CteDef> Ctes = new(StringComparer.OrdinalIgnoreCase);
    public List<OutCol> SelectAliases;
    public Scope(Scope parent) { Parent = parent; if (parent != null) foreach (var kv in parent.Ctes) Ctes[kv.Key] = kv.Value; }
    public CteDef FindCte(string n) => Ctes.TryGetValue(n, out var c) ? c : null;
}

public sealed class QueryResult { public string Sql; public List<OutCol> Cols; }

public sealed partial class Tx
{
    public readonly Session S;
    public readonly Frame F;
    public readonly Dictionary<string, object> Params;
    public QuerySpecification InjectRowIdFor;

    public Tx(Session s, Frame f, Dictionary<string, object> ps = null) { S = s; F = f; Params = ps ?? new(); }

    public static string Q(string ident) => "\"" + ident.Replace("\"", "\"\"") + "\"";
    public static string Lit(string s) => s == null ? "NULL" : "'" + s.Replace("'", "''") + "'";

    public string Param(object v)
    {
        string n = "@p" + Params.Count.ToString(CultureInfo.InvariantCulture) + "_";
        Params[n] = v;
        return n;
    }

    public static string LitValue(object v) => v switch
    {
        null => "NULL",
        long l => l.ToString(CultureInfo.InvariantCulture),
        double d => double.IsFinite(d) ? d.ToString("R", CultureInfo.InvariantCulture) : "NULL",
        byte[] b => "X'" + Convert.ToHexString(b) + "'",
        _ => Lit(v.ToString())
    };

    static string TypeLit(SqlType t) => Lit(t?.ToString() ?? "");

    // ------------------------------------------------------------------ expressions
    public string E(ScalarExpression e, Scope sc, out SqlType t)
    {
        string s = E0(e, sc, out t);
        if (e is PrimaryExpression pe && pe.Collation != null && e is not ColumnReferenceExpression)
            s += CollateSql(pe.Collation.Value);
        return s;
    }

    public string E(ScalarExpression e, Scope sc) => E(e, sc, out _);

    static string CollateSql(string coll)
    {
        if (coll.Contains("_CS", StringComparison.OrdinalIgnoreCase) || coll.EndsWith("_BIN", StringComparison.OrdinalIgnoreCase) || coll.EndsWith("_BIN2", StringComparison.OrdinalIgnoreCase)) return " COLLATE BINARY";
        if (coll.Contains("_CI", StringComparison.OrdinalIgnoreCase)) return " COLLATE NOCASE";
        return "";
    }

    string E0(ScalarExpression e, Scope sc, out SqlType t)
    {
        t = null;
        switch (e)
        {
            case ColumnReferenceExpression cr: return Column(cr, sc, out t);
            case IntegerLiteral il:
                {
                    // SQL Server types an integer literal outside the int range as numeric(p,0),
                    // for example 2147483648 as numeric(10,0), but this stub types it as bigint
                    // whenever it fits in a long; only longer literals fall through to
                    // decimal(38,0) below.
                    if (long.TryParse(il.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l))
                    { t = l is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt; return l.ToString(CultureInfo.InvariantCulture); }
                    t = SqlType.Decimal(38, 0); return il.Value;
                }
            case NumericLiteral nl:
                {
                    var v = nl.Value; int dot = v.IndexOf('.');
                    int scale = dot < 0 ? 0 : v.Length - dot - 1;
                    t = SqlType.Decimal(Math.Max(v.Replace(".", "").TrimStart('-').Length, scale + 1), scale);
                    return v.StartsWith('.') ? "0" + v : v.EndsWith('.') ? v + "0" : v;
                }
            case RealLiteral rl: t = SqlType.Float; return rl.Value;
            case MoneyLiteral ml: t = SqlType.Money; return ml.Value.TrimStart('$', '£', '€');
            case StringLiteral sl:
                t = sl.IsNational ? SqlType.NVarChar(Math.Max(1, sl.Value.Length)) : SqlType.VarChar(Math.Max(1, sl.Value.Length));
                return Lit(sl.Value);
            case NullLiteral: return "NULL";
            case DefaultLiteral: return "NULL";
            case BinaryLiteral bl:
                {
                    var hex = bl.Value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? bl.Value[2..] : bl.Value;
                    if (hex.Length % 2 == 1) hex = "0" + hex;
                    t = new SqlType(K.VarBinary, Math.Max(1, hex.Length / 2)); return "X'" + hex + "'";
                }
            case VariableReference vr:
                {
                    var v = F.GetVar(vr.Name);
                    t = v.Type;
                    if (v.Table != null) throw new SqlError(137, 15, $"Must declare the scalar variable \"{vr.Name}\".");
                    return Param(v.Value);
                }
            case GlobalVariableExpression gv: return Global(gv.Name, out t);
            case ParenthesisExpression pe: { var s = E(pe.Expression, sc, out t); return "(" + s + ")"; }
            case UnaryExpression ue:
                {
                    var s = E(ue.Expression, sc, out t);
                    return ue.UnaryExpressionType switch { UnaryExpressionType.Negative => "(-" + s + ")", UnaryExpressionType.BitwiseNot => "(~" + s + ")", _ => s };
                }
            case BinaryExpression be: return Binary(be, sc, out t);
            case CastCall cc: return Cast(cc.Parameter, cc.DataType, null, false, sc, out t);
            case TryCastCall tc: return Cast(tc.Parameter, tc.DataType, null, true, sc, out t);
            case ConvertCall cv: return Cast(cv.Parameter, cv.DataType, cv.Style, false, sc, out t);
            case TryConvertCall tcv: return Cast(tcv.Parameter, tcv.DataType, tcv.Style, true, sc, out t);
            case ParseCall pc: return Cast(pc.StringValue, pc.DataType, null, false, sc, out t);
            case TryParseCall tpc: return Cast(tpc.StringValue, tpc.DataType, null, true, sc, out t);
            case AtTimeZoneCall az:
                {
                    var d = E(az.DateValue, sc, out var dt);
                    var z = E(az.TimeZone, sc);
                    t = new SqlType(K.DateTimeOffset, -2, 0, dt?.Kind is K.DateTime2 or K.DateTimeOffset ? dt.Scale : dt?.Kind == K.DateTime ? (byte)3 : (byte)7);
                    return $"tsql_attz({d}, {z})";
                }
            case SearchedCaseExpression sce:
                {
                    var sb = new StringBuilder("CASE");
                    SqlType best = null;
                    foreach (SearchedWhenClause w in sce.WhenClauses)
                    {
                        sb.Append(" WHEN ").Append(B(w.WhenExpression, sc)).Append(" THEN ").Append(E(w.ThenExpression, sc, out var tt));
                        best = Higher(best, tt);
                    }
                    if (sce.ElseExpression != null) { sb.Append(" ELSE ").Append(E(sce.ElseExpression, sc, out var te)); best = Higher(best, te); }
                    t = best; return sb.Append(" END").ToString();
                }
            case SimpleCaseExpression sce2:
                {
                    var sb = new StringBuilder("CASE ").Append(E(sce2.InputExpression, sc));
                    SqlType best = null;
                    foreach (SimpleWhenClause w in sce2.WhenClauses)
                    {
                        sb.Append(" WHEN ").Append(E(w.WhenExpression, sc)).Append(" THEN ").Append(E(w.ThenExpression, sc, out var tt));
                        best = Higher(best, tt);
                    }
                    if (sce2.ElseExpression != null) { sb.Append(" ELSE ").Append(E(sce2.ElseExpression, sc, out var te)); best = Higher(best, te); }
                    t = best; return sb.Append(" END").ToString();
                }
            case CoalesceExpression ce:
                {
                    var parts = new List<string>(); SqlType best = null;
                    foreach (var x in ce.Expressions) { parts.Add(E(x, sc, out var tt)); best = Higher(best, tt); }
                    t = best;
                    return parts.Count == 1 ? parts[0] : "coalesce(" + string.Join(", ", parts) + ")";
                }
            case NullIfExpression ne:
                {
                    var a = E(ne.FirstExpression, sc, out t); var b = E(ne.SecondExpression, sc);
                    return $"nullif({a}, {b})";
                }
            case IIfCall ic:
                {
                    var a = E(ic.ThenExpression, sc, out var ta); var b = E(ic.ElseExpression, sc, out var tb);
                    t = Higher(ta, tb);
                    return $"(CASE WHEN {B(ic.Predicate, sc)} THEN {a} ELSE {b} END)";
                }
            case ScalarSubquery sq:
                {
                    var qr = Query(sq.QueryExpression, new Scope(sc));
                    t = qr.Cols.Count > 0 ? qr.Cols[0].Type : null;
                    return "(" + qr.Sql + ")";
                }
            case LeftFunctionCall lf:
                {
                    var a = E(lf.Parameters[0], sc, out t); var n = E(lf.Parameters[1], sc);
                    if (t != null && !t.IsString) t = SqlType.VarChar(8000);
                    return $"substr({StrArg(a, t)}, 1, {n})";
                }
            case RightFunctionCall rf:
                {
                    var a = E(rf.Parameters[0], sc, out t); var n = E(rf.Parameters[1], sc);
                    if (t != null && !t.IsString) t = SqlType.VarChar(8000);
                    return $"tsql_right({a}, {n})";
                }
            case FunctionCall fc: return Function(fc, sc, out t);
        }
        throw new SqlError(102, 15, $"The stand-in does not support the expression '{Text(e)}'.");
    }

    public static string Text(TSqlFragment f)
    {
        if (f?.ScriptTokenStream == null) return f?.GetType().Name;
        var sb = new StringBuilder();
        for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex && i >= 0; i++) sb.Append(f.ScriptTokenStream[i].Text);
        return sb.ToString();
    }

    string StrArg(string sql, SqlType t) => t != null && t.IsDateLike ? $"tsql_conv({sql}, 'nvarchar(4000)', {TypeLit(t)}, 0)" : sql;

    public static SqlType Higher(SqlType a, SqlType b)
    {
        if (a == null) return b; if (b == null) return a;
        if (a.IsString && b.IsString) return new SqlType(a.IsUnicode || b.IsUnicode ? K.NVarChar : K.VarChar, a.Length < 0 || b.Length < 0 ? -1 : Math.Max(a.Length, b.Length));
        // Two decimals combine here as the larger integer-digit count plus the larger scale, so
        // decimal(5,2) with decimal(7,1) gives decimal(8,2), and this serves +, -, * and %; SQL
        // Server adds a carry digit for + and -, and sums precisions and scales for *, so its
        // result types are wider.
        if (a.Kind == K.Decimal && b.Kind == K.Decimal) return SqlType.Decimal(Math.Max(a.Precision - a.Scale, b.Precision - b.Scale) + Math.Max(a.Scale, b.Scale), Math.Max(a.Scale, b.Scale));
        return b.Precedence > a.Precedence ? b : a;
    }

    string Global(string name, out SqlType t)
    {
        t = SqlType.Int;
        switch (name.ToUpperInvariant())
        {
            case "@@ROWCOUNT": return S.RowCount.ToString(CultureInfo.InvariantCulture);
            case "@@TRANCOUNT": return S.TranCount.ToString(CultureInfo.InvariantCulture);
            case "@@ERROR": return S.LastError.ToString(CultureInfo.InvariantCulture);
            case "@@SPID": t = SqlType.SmallInt; return S.Spid.ToString(CultureInfo.InvariantCulture);
            // Always -1 in this stub, whatever FETCH ran before, whereas SQL Server reports the
            // status of the session's last cursor fetch, which is 0 after a successful one.
            case "@@FETCH_STATUS": return "-1";
            case "@@NESTLEVEL": return F.Depth.ToString(CultureInfo.InvariantCulture);
            // @@VERSION, @@SERVERNAME, @@LANGUAGE and @@DATEFIRST give fixed text and numbers in
            // this stub; SQL Server reports the real build and instance name, and it reflects SET
            // LANGUAGE and SET DATEFIRST in the session.
            case "@@VERSION": t = SqlType.NVarChar(300); return Lit("Microsoft SQL Server 2022 (stand-in) - 16.0.4100.0 (X64)");
            case "@@SERVERNAME": t = SqlType.NVarChar(128); return Lit("STANDIN");
            case "@@LANGUAGE": t = SqlType.NVarChar(128); return Lit("us_english");
            case "@@DATEFIRST": t = SqlType.TinyInt; return "7";
            case "@@MAX_PRECISION": t = SqlType.TinyInt; return "38";
        }
        throw new SqlError(137, 15, $"Must declare the scalar variable \"{name}\".");
    }

    string Cast(ScalarExpression arg, DataTypeReference dtr, ScalarExpression style, bool tryMode, Scope sc, out SqlType t)
    {
        var a = E(arg, sc, out var st);
        t = SqlType.From(dtr);
        if (t.IsString && (dtr is not ParameterizedDataTypeReference pdr || pdr.Parameters.Count == 0)) t = new SqlType(t.Kind, 30);
        string styleSql = style == null ? "0" : E(style, sc);
        return $"{(tryMode ? "tsql_tryconv" : "tsql_conv")}({a}, {TypeLit(t)}, {TypeLit(st)}, {styleSql})";
    }

    /// <summary>Wraps an expression so that its value is stored as the target type.</summary>
    public string ConvTo(string sql, SqlType from, SqlType target)
    {
        if (target == null || target.Kind == K.Unknown) return sql;
        if (from != null && from.Kind == target.Kind && !target.IsDateLike && target.Kind != K.Decimal) return sql;
        return $"tsql_conv({sql}, {TypeLit(target)}, {TypeLit(from)}, 0)";
    }

    string Binary(BinaryExpression be, Scope sc, out SqlType t)
    {
        var a = E(be.FirstExpression, sc, out var ta);
        var b = E(be.SecondExpression, sc, out var tb);
        switch (be.BinaryExpressionType)
        {
            case BinaryExpressionType.Add:
                if ((ta?.IsDateLike ?? false) || (tb?.IsDateLike ?? false))
                {
                    t = (ta?.IsDateLike ?? false) ? ta : tb;
                    return $"tsql_dtadd({a}, {TypeLit(ta)}, {b}, {TypeLit(tb)}, {TypeLit(t)}, 1)";
                }
                if (ta != null && tb != null && ta.IsString && tb.IsString) { t = Higher(ta, tb); return $"({a} || {b})"; }
                if ((ta != null && ta.IsString && tb == null) || (tb != null && tb.IsString && ta == null)) { t = ta ?? tb; return $"({a} || {b})"; }
                if (ta == null && tb == null) { t = null; return $"tsql_plus({a}, {b})"; }
                t = Higher(ta, tb);
                if (t != null && t.IsString) t = (ta != null && ta.IsNumeric) ? ta : tb;
                return $"({a} + {b})";
            case BinaryExpressionType.Subtract:
                if ((ta?.IsDateLike ?? false))
                {
                    t = ta;
                    return $"tsql_dtadd({a}, {TypeLit(ta)}, {b}, {TypeLit(tb)}, {TypeLit(t)}, -1)";
                }
                t = Higher(ta, tb); return $"({a} - {b})";
            case BinaryExpressionType.Multiply: t = Higher(ta, tb); return $"({a} * {b})";
            case BinaryExpressionType.Divide:
                t = Higher(ta, tb);
                // Decimal division is typed decimal(38, max(scale, 6)) from the merged operand
                // type, while SQL Server derives the result scale and precision from both operands
                // separately, as max(6, s1 + p2 + 1) for the scale, before capping at 38.
                if (t?.Kind == K.Decimal) t = SqlType.Decimal(38, Math.Max((int)t.Scale, 6));
                if (t != null && t.IsInteger) return $"tsql_idiv({a}, {b})";
                return $"({a} / {b})";
            case BinaryExpressionType.Modulo: t = Higher(ta, tb); return $"({a} % {b})";
            case BinaryExpressionType.BitwiseAnd: t = Higher(ta, tb); return $"({a} & {b})";
            case BinaryExpressionType.BitwiseOr: t = Higher(ta, tb); return $"({a} | {b})";
            case BinaryExpressionType.BitwiseXor: t = Higher(ta, tb); return $"(({a} | {b}) - ({a} & {b}))";
            case BinaryExpressionType.Concat: t = SqlType.NVarCharMax; return $"({a} || {b})";
        }
        t = null; return $"({a} + {b})";
    }

    static string DatePart(ScalarExpression e) => e switch
    {
        ColumnReferenceExpression c => c.MultiPartIdentifier.Identifiers.Last().Value,
        StringLiteral s => s.Value,
        _ => Text(e)
    };

    string Function(FunctionCall fc, Scope sc, out SqlType t)
    {
        t = null;
        string name = fc.FunctionName.Value.ToUpperInvariant();
        var ps = fc.Parameters;
        if (fc.CallTarget != null)
        {
            if (fc.CallTarget is MultiPartIdentifierCallTarget mt)
            {
                var ids = mt.MultiPartIdentifier.Identifiers;
                var dbName = ids.Count >= 2 ? ids[ids.Count - 2].Value : null;
                if (ids.Count == 1) dbName = null;
                return Udf(ids.Count >= 2 ? ids[0].Value : null, ids.Count, fc, sc, out t);
            }
            throw new SqlError(195, 15, $"'{fc.FunctionName.Value}' is not a recognized built-in function name.");
        }
        List<string> Args(out List<SqlType> types)
        {
            var l = new List<string>(); types = new List<SqlType>();
            foreach (var p in ps) { l.Add(E(p, sc, out var tt)); types.Add(tt); }
            return l;
        }
        string over = "";
        if (fc.OverClause != null)
        {
            var parts = new List<string>();
            if (fc.OverClause.Partitions?.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", fc.OverClause.Partitions.Select(p => E(p, sc))));
            if (fc.OverClause.OrderByClause != null) parts.Add("ORDER BY " + OrderBy(fc.OverClause.OrderByClause, sc));
            // Only PARTITION BY and ORDER BY are carried into OVER, so any ROWS or RANGE frame in
            // the T-SQL is dropped, and framed window functions such as LAST_VALUE run over
            // SQLite's default frame instead of the one asked for.
            over = " OVER (" + string.Join(" ", parts) + ")";
        }
        bool distinct = fc.UniqueRowFilter == UniqueRowFilter.Distinct;
        switch (name)
        {
            case "COUNT":
            case "COUNT_BIG":
                t = name == "COUNT" ? SqlType.Int : SqlType.BigInt;
                if (ps.Count == 1 && ps[0] is ColumnReferenceExpression star && star.ColumnType == ColumnType.Wildcard) return "count(*)" + over;
                return $"count({(distinct ? "DISTINCT " : "")}{E(ps[0], sc)})" + over;
            case "SUM":
            case "AVG":
            case "MIN":
            case "MAX":
                {
                    var a = E(ps[0], sc, out var ta);
                    t = ta;
                    if (name is "SUM" or "AVG")
                    {
                        if (ta != null && ta.IsInteger) t = ta.Kind == K.BigInt ? SqlType.BigInt : SqlType.Int;
                        else if (ta?.Kind == K.Decimal) t = SqlType.Decimal(38, ta.Scale);
                        else if (ta?.Kind == K.Real) t = SqlType.Float;
                    }
                    var f = $"{name.ToLowerInvariant()}({(distinct ? "DISTINCT " : "")}{a})" + over;
                    if (name == "AVG" && t != null && t.IsInteger) f = $"CAST({f} AS INTEGER)";
                    return f;
                }
            case "STRING_AGG":
                { var l = Args(out _); t = SqlType.NVarCharMax; return $"group_concat({l[0]}, {l[1]})"; }
            case "ROW_NUMBER": case "RANK": case "DENSE_RANK": case "NTILE":
                t = SqlType.BigInt; { var l = Args(out _); return name.ToLowerInvariant() + "(" + string.Join(", ", l) + ")" + over; }
            case "LAG": case "LEAD": case "FIRST_VALUE": case "LAST_VALUE":
                { var l = Args(out var ts); t = ts[0]; return name.ToLowerInvariant() + "(" + string.Join(", ", l) + ")" + over; }
            case "ISNULL":
                { var l = Args(out var ts); t = ts[0] ?? ts[1]; return $"ifnull({l[0]}, {ConvTo(l[1], ts[1], ts[0] != null && ts[1] != null && ts[0].Kind != ts[1].Kind && !(ts[0].IsString && ts[1].IsString) ? ts[0] : null)})"; }
            case "GETDATE": case "CURRENT_TIMESTAMP": t = SqlType.DateTime; return "tsql_now('datetime')";
            case "GETUTCDATE": t = SqlType.DateTime; return "tsql_now('utcdatetime')";
            case "SYSDATETIME": t = SqlType.DateTime2; return "tsql_now('datetime2')";
            case "SYSUTCDATETIME": t = SqlType.DateTime2; return "tsql_now('utcdatetime2')";
            case "SYSDATETIMEOFFSET": t = SqlType.DateTimeOffset; return "tsql_now('datetimeoffset')";
            case "DATEADD":
                {
                    var part = DatePart(ps[0]);
                    var n = E(ps[1], sc); var d = E(ps[2], sc, out var td);
                    t = td != null && td.IsDateLike ? td : SqlType.DateTime;
                    return $"tsql_dateadd({Lit(part)}, {n}, {d}, {TypeLit(t)})";
                }
            case "DATEDIFF": case "DATEDIFF_BIG":
                {
                    var part = DatePart(ps[0]);
                    t = name == "DATEDIFF" ? SqlType.Int : SqlType.BigInt;
                    return $"tsql_datediff({Lit(part)}, {E(ps[1], sc)}, {E(ps[2], sc)})";
                }
            case "DATEPART": t = SqlType.Int; return $"tsql_datepart({Lit(DatePart(ps[0]))}, {E(ps[1], sc)})";
            case "DATENAME": t = SqlType.NVarChar(30); return $"tsql_datename({Lit(DatePart(ps[0]))}, {E(ps[1], sc)})";
            case "YEAR": case "MONTH": case "DAY": t = SqlType.Int; return $"tsql_datepart({Lit(name)}, {E(ps[0], sc)})";
            case "EOMONTH": t = SqlType.Date; return $"tsql_eomonth({E(ps[0], sc)}, {(ps.Count > 1 ? E(ps[1], sc) : "0")})";
            case "DATEFROMPARTS": { var l = Args(out _); t = SqlType.Date; return $"tsql_datefromparts({string.Join(", ", l)})"; }
            case "SWITCHOFFSET": { var l = Args(out var ts); t = ts[0]?.Kind == K.DateTimeOffset ? ts[0] : SqlType.DateTimeOffset; return $"tsql_switchoffset({l[0]}, {l[1]})"; }
            case "TODATETIMEOFFSET": { var l = Args(out var ts); t = SqlType.DateTimeOffset; return $"tsql_todto({l[0]}, {l[1]})"; }
            case "LEN": { var l = Args(out var ts); t = SqlType.Int; return $"tsql_len({StrArg(l[0], ts[0])})"; }
            case "DATALENGTH": { var l = Args(out var ts); t = SqlType.Int; return $"tsql_datalength({l[0]}, {TypeLit(ts[0])})"; }
            case "UPPER": case "LOWER": { var l = Args(out var ts); t = ts[0]; return $"{name.ToLowerInvariant()}({StrArg(l[0], ts[0])})"; }
            case "LTRIM": case "RTRIM": case "TRIM":
                { var l = Args(out var ts); t = ts[0] != null && ts[0].IsString ? ts[0] : SqlType.VarChar(8000); return ps.Count == 1 ? $"{name.ToLowerInvariant()}({StrArg(l[0], ts[0])}, ' ')" : $"{name.ToLowerInvariant()}({l[0]}, {l[1]})"; }
            case "SUBSTRING": { var l = Args(out var ts); t = ts[0] != null && ts[0].IsString ? ts[0] : SqlType.VarChar(8000); return $"tsql_substring({StrArg(l[0], ts[0])}, {l[1]}, {l[2]})"; }
            case "REPLACE": { var l = Args(out var ts); t = ts[0] != null && ts[0].IsString ? new SqlType(ts[0].Kind, -1) : SqlType.NVarCharMax; return $"tsql_replace({StrArg(l[0], ts[0])}, {l[1]}, {l[2]})"; }
            case "CHARINDEX": { var l = Args(out _); t = SqlType.Int; return $"tsql_charindex({l[0]}, {l[1]}, {(l.Count > 2 ? l[2] : "1")})"; }
            case "PATINDEX": { var l = Args(out _); t = SqlType.Int; return $"tsql_patindex({l[0]}, {l[1]})"; }
            case "CONCAT":
                {
                    var l = new List<string>();
                    foreach (var p in ps) { var s = E(p, sc, out var tt); l.Add(tt != null && (tt.IsDateLike || tt.Kind is K.Decimal or K.Bit or K.Money) ? $"tsql_conv({s}, 'nvarchar(4000)', {TypeLit(tt)}, 0)" : s); }
                    t = SqlType.NVarChar(4000); return $"tsql_concat({string.Join(", ", l)})";
                }
            case "CONCAT_WS":
                { var l = Args(out _); t = SqlType.NVarChar(4000); return $"tsql_concat_ws({string.Join(", ", l)})"; }
            case "FORMAT":
                { var l = Args(out var ts); t = SqlType.NVarChar(4000); return $"tsql_format({l[0]}, {l[1]}, {(l.Count > 2 ? l[2] : "NULL")}, {TypeLit(ts[0])})"; }
            case "REPLICATE": { var l = Args(out var ts); t = ts[0] ?? SqlType.VarChar(8000); return $"tsql_replicate({l[0]}, {l[1]})"; }
            case "SPACE": { var l = Args(out _); t = SqlType.VarChar(8000); return $"tsql_replicate(' ', {l[0]})"; }
            case "REVERSE": { var l = Args(out var ts); t = ts[0]; return $"tsql_reverse({l[0]})"; }
            case "STUFF": { var l = Args(out var ts); t = ts[0]; return $"tsql_stuff({string.Join(", ", l)})"; }
            case "STR": { var l = Args(out _); t = SqlType.VarChar(10); return $"tsql_str({string.Join(", ", l)})"; }
            // CHAR and NCHAR both become SQLite char() typed nvarchar(1), whereas SQL Server's
            // CHAR returns a single-byte char(1) and only NCHAR returns nchar(1).
            case "CHAR": case "NCHAR": { var l = Args(out _); t = SqlType.NVarChar(1); return $"char({l[0]})"; }
            case "ASCII": case "UNICODE": { var l = Args(out _); t = SqlType.Int; return $"unicode({l[0]})"; }
            case "ABS": { var l = Args(out var ts); t = ts[0]; return $"abs({l[0]})"; }
            case "SIGN": { var l = Args(out var ts); t = ts[0]; return $"tsql_sign({l[0]})"; }
            case "ROUND": { var l = Args(out var ts); t = ts[0]; return $"tsql_round({l[0]}, {l[1]}, {(l.Count > 2 ? l[2] : "0")}, {(ts[0] != null && ts[0].IsInteger ? 1 : 0)})"; }
            case "FLOOR": case "CEILING":
                { var l = Args(out var ts); t = ts[0]?.Kind == K.Decimal ? SqlType.Decimal(ts[0].Precision, 0) : ts[0]; return $"tsql_{name.ToLowerInvariant()}({l[0]})"; }
            case "POWER": { var l = Args(out var ts); t = ts[0]?.Kind == K.Decimal ? ts[0] : ts[0] != null && ts[0].IsInteger ? ts[0] : SqlType.Float; return $"tsql_power({l[0]}, {l[1]}, {(t.IsInteger ? 1 : 0)})"; }
            case "NEWID": t = SqlType.Guid; return "tsql_newid()";
            case "SCOPE_IDENTITY": t = SqlType.Decimal(38, 0); return S.ScopeIdentity(F)?.ToString(CultureInfo.InvariantCulture) ?? "NULL";
            case "OBJECT_ID": { var l = Args(out _); t = SqlType.Int; return $"tsql_object_id({l[0]}, {(l.Count > 1 ? l[1] : "NULL")}, {Lit(F.Db.Name)})"; }
            case "OBJECT_NAME": { var l = Args(out _); t = SqlType.NVarChar(128); return $"tsql_object_name({l[0]}, {Lit(F.Db.Name)})"; }
            case "DB_ID": { var l = Args(out _); t = SqlType.SmallInt; return l.Count == 0 ? F.Db.Id.ToString(CultureInfo.InvariantCulture) : $"tsql_db_id({l[0]})"; }
            case "DB_NAME": { var l = Args(out _); t = SqlType.NVarChar(128); return l.Count == 0 ? Lit(F.Db.Name) : $"tsql_db_name({l[0]})"; }
            // Both SCHEMA_NAME and SCHEMA_ID ignore any argument and give 'dbo' and 1, unlike SQL
            // Server, which looks up the schema that was asked for.
            case "SCHEMA_NAME": t = SqlType.NVarChar(128); return "'dbo'";
            case "SCHEMA_ID": t = SqlType.Int; return "1";
            case "SUSER_SNAME": case "SUSER_NAME": case "SYSTEM_USER": case "ORIGINAL_LOGIN": t = SqlType.NVarChar(128); return Lit(S.User);
            // These names are fixed at 'dbo' here, and HOST_NAME below is fixed as well, while SQL
            // Server returns the database user of the session and the client's workstation name.
            case "USER_NAME": case "CURRENT_USER": case "SESSION_USER": case "USER": t = SqlType.NVarChar(128); return "'dbo'";
            case "HOST_NAME": t = SqlType.NVarChar(128); return "'standin'";
            case "APP_NAME": t = SqlType.NVarChar(128); return Lit(S.App);
            case "SERVERPROPERTY": { var l = Args(out _); t = SqlType.NVarChar(128); return $"tsql_serverproperty({l[0]})"; }
            // The arguments are translated but not used, so every property reads 'ONLINE', whereas
            // SQL Server returns the property that was named, such as Collation or Recovery.
            case "DATABASEPROPERTYEX": { Args(out _); t = SqlType.NVarChar(128); return "'ONLINE'"; }
            case "ISNUMERIC": { var l = Args(out _); t = SqlType.Int; return $"tsql_isnumeric({l[0]})"; }
            case "ISDATE": { var l = Args(out _); t = SqlType.Int; return $"tsql_isdate({l[0]})"; }
            case "JSON_VALUE": { var l = Args(out _); t = SqlType.NVarChar(4000); return $"json_extract({l[0]}, {l[1]})"; }
            case "CHOOSE": { var l = Args(out var ts); t = ts.Skip(1).Aggregate((SqlType)null, Higher); return "(CASE " + l[0] + string.Concat(l.Skip(1).Select((x, i) => $" WHEN {i + 1} THEN {x}")) + " END)"; }
            case "ERROR_MESSAGE": t = SqlType.NVarChar(4000); return Lit(F.CaughtError?.Message);
            case "ERROR_NUMBER": t = SqlType.Int; return F.CaughtError?.Number.ToString(CultureInfo.InvariantCulture) ?? "NULL";
            case "ERROR_SEVERITY": t = SqlType.Int; return F.CaughtError?.Class.ToString(CultureInfo.InvariantCulture) ?? "NULL";
            case "ERROR_STATE": t = SqlType.Int; return F.CaughtError?.State.ToString(CultureInfo.InvariantCulture) ?? "NULL";
            case "ERROR_LINE": t = SqlType.Int; return F.CaughtError != null ? "1" : "NULL";
            case "ERROR_PROCEDURE": t = SqlType.NVarChar(128); return Lit(F.CaughtError != null ? F.ProcName : null);
            // COLLATIONPROPERTY always gives NULL, and HAS_PERMS_BY_NAME always gives 1 regardless
            // of its arguments, while SQL Server looks up the collation property and checks the
            // actual permission.
            case "COLLATIONPROPERTY": t = SqlType.NVarChar(128); return "NULL";
            case "HAS_PERMS_BY_NAME": Args(out _); t = SqlType.Int; return "1";
            case "QUOTENAME": { var l = Args(out _); t = SqlType.NVarChar(258); return $"tsql_quotename({l[0]}, {(l.Count > 1 ? l[1] : "'['")})"; }
        }
        // a scalar function of the current database
        return Udf(null, 1, fc, sc, out t);
    }

    string Udf(string dbName, int partCount, FunctionCall fc, Scope sc, out SqlType t)
    {
        string mt = null;
        if (fc.CallTarget is MultiPartIdentifierCallTarget m)
        {
            var ids = m.MultiPartIdentifier.Identifiers;
            mt = ids.Count >= 2 ? ids[ids.Count - 2].Value : null; // db part when three-part
            dbName = ids.Count >= 2 ? ids[0].Value : null;
            if (ids.Count == 1) dbName = null;
        }
        var db = dbName != null ? S.E.GetDb(dbName) ?? F.Db : F.Db;
        var mod = S.Catalog(db).Module(fc.FunctionName.Value);
        if (mod == null || mod.Kind != 'F')
            throw new SqlError(mod == null && fc.CallTarget == null ? 195 : 4121, 15, fc.CallTarget == null
                ? $"'{fc.FunctionName.Value}' is not a recognized built-in function name."
                : $"Cannot find either column \"dbo\" or the user-defined function or aggregate \"dbo.{fc.FunctionName.Value}\", or the name is ambiguous.");
        var body = (FunctionStatementBody)S.ParseModule(mod);
        t = body.ReturnType is ScalarFunctionReturnType sr ? SqlType.From(sr.DataType) : null;
        var args = fc.Parameters.Select(p => E(p, sc)).ToList();
        return $"tsql_udf({Lit(db.Name)}, {Lit(mod.Name)}{string.Concat(args.Select(a => ", " + a))})";
    }

    // ------------------------------------------------------------------ column references
    public (Source src, OutCol col) Resolve(Scope sc, string qualifier, string name, out bool ambiguousUnknown)
    {
        ambiguousUnknown = false;
        for (var s = sc; s != null; s = s.Parent)
        {
            foreach (var src in s.Sources)
            {
                if (qualifier != null && !string.Equals(src.Alias, qualifier, StringComparison.OrdinalIgnoreCase)) continue;
                if (src.Cols == null) { ambiguousUnknown = true; if (qualifier != null) return (src, new OutCol(name, null)); continue; }
                var c = src.Cols.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (c != null) return (src, c);
            }
        }
        return (null, null);
    }

    string Column(ColumnReferenceExpression cr, Scope sc, out SqlType t)
    {
        t = null;
        if (cr.ColumnType == ColumnType.Wildcard) return "*";
        var ids = cr.MultiPartIdentifier?.Identifiers;
        if (ids == null || ids.Count == 0)
        {
            if (cr.ColumnType == ColumnType.PseudoColumnAction) return "'INSERT'";
            throw new SqlError(207, 16, "Invalid column name.");
        }
        string name = ids[^1].Value;
        string qual = ids.Count >= 2 ? ids[^2].Value : null;
        var (src, col) = Resolve(sc, qual, name, out var unknown);
        string coll = cr.Collation != null ? CollateSql(cr.Collation.Value) : "";
        if (src == null)
        {
            if (qual == null && sc.SelectAliases != null)
            {
                var a = sc.SelectAliases.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (a != null) { t = a.Type; return Q(a.Name) + coll; }
            }
            if (unknown) return (qual != null ? Q(qual) + "." : "") + Q(name) + coll;
            if (qual != null && !sc.Sources.Any(x => string.Equals(x.Alias, qual, StringComparison.OrdinalIgnoreCase)) && !AnyAlias(sc, qual))
                throw new SqlError(4104, 16, $"The multi-part identifier \"{string.Join(".", ids.Select(i => i.Value))}\" could not be bound.");
            throw new SqlError(207, 16, $"Invalid column name '{name}'.");
        }
        t = col.Type;
        if (src.ParamCols != null && src.ParamCols.TryGetValue(col.Name, out var pn)) return pn + coll;
        if (src.Bare) return Q(col.Name) + coll;
        return Q(src.SqlAlias) + "." + Q(col.Name) + coll;
    }

    static bool AnyAlias(Scope sc, string a)
    {
        for (var s = sc; s != null; s = s.Parent) if (s.Sources.Any(x => string.Equals(x.Alias, a, StringComparison.OrdinalIgnoreCase))) return true;
        return false;
    }

    // ------------------------------------------------------------------ predicates
    public string B(BooleanExpression b, Scope sc)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
                {
                    var a = E(c.FirstExpression, sc, out var ta); var d = E(c.SecondExpression, sc, out var td);
                    (a, d) = CompareArgs(a, ta, d, td);
                    string op = c.ComparisonType switch
                    {
                        BooleanComparisonType.Equals => "=", BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<",
                        BooleanComparisonType.GreaterThanOrEqualTo => ">=", BooleanComparisonType.LessThanOrEqualTo => "<=",
                        BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => "<>",
                        BooleanComparisonType.NotLessThan => ">=", BooleanComparisonType.NotGreaterThan => "<=",
                        BooleanComparisonType.IsDistinctFrom => "IS NOT", BooleanComparisonType.IsNotDistinctFrom => "IS",
                        _ => "="
                    };
                    return $"({a} {op} {d})";
                }
            case BooleanBinaryExpression bb:
                return $"({B(bb.FirstExpression, sc)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {B(bb.SecondExpression, sc)})";
            case BooleanNotExpression n: return $"(NOT {B(n.Expression, sc)})";
            case BooleanParenthesisExpression p: return "(" + B(p.Expression, sc) + ")";
            case BooleanIsNullExpression isn: return $"({E(isn.Expression, sc)} IS {(isn.IsNot ? "NOT " : "")}NULL)";
            case InPredicate ip:
                {
                    var x = E(ip.Expression, sc, out var tx);
                    string list;
                    if (ip.Subquery != null) list = Query(ip.Subquery.QueryExpression, new Scope(sc)).Sql;
                    else list = string.Join(", ", ip.Values.Select(v => { var s = E(v, sc, out var tv); return tx != null && tx.IsDateLike ? ConvTo(s, tv, tx) : s; }));
                    return $"({x} {(ip.NotDefined ? "NOT " : "")}IN ({list}))";
                }
            case LikePredicate lp:
                {
                    var a = E(lp.FirstExpression, sc, out var ta); var p = E(lp.SecondExpression, sc);
                    var esc = lp.EscapeExpression != null ? " ESCAPE " + E(lp.EscapeExpression, sc) : "";
                    return $"({StrArg(a, ta)} {(lp.NotDefined ? "NOT " : "")}LIKE {p}{esc})";
                }
            case ExistsPredicate ex: return $"(EXISTS ({Query(ex.Subquery.QueryExpression, new Scope(sc)).Sql}))";
            case BooleanTernaryExpression bt:
                {
                    var a = E(bt.FirstExpression, sc, out var ta); var lo = E(bt.SecondExpression, sc, out var tl); var hi = E(bt.ThirdExpression, sc, out var th);
                    (a, lo) = CompareArgs(a, ta, lo, tl);
                    (var a2, hi) = CompareArgs(E(bt.FirstExpression, sc), ta, hi, th);
                    return $"({a} {(bt.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? "NOT " : "")}BETWEEN {lo} AND {hi})";
                }
        }
        throw new SqlError(102, 15, $"The stand-in does not support the condition '{Text(b)}'.");
    }

    (string, string) CompareArgs(string a, SqlType ta, string b, SqlType tb)
    {
        bool da = ta != null && ta.IsDateLike, db = tb != null && tb.IsDateLike;
        if (da && db)
        {
            if (ta.Kind == K.DateTimeOffset || tb.Kind == K.DateTimeOffset) return ($"tsql_utckey({a})", $"tsql_utckey({b})");
            if (ta.Kind == K.Time != (tb.Kind == K.Time)) return ($"tsql_conv({a}, 'datetime2', {TypeLit(ta)}, 0)", $"tsql_conv({b}, 'datetime2', {TypeLit(tb)}, 0)");
            if (ta.Kind == K.Date != (tb.Kind == K.Date)) return ($"tsql_conv({a}, 'datetime2', {TypeLit(ta)}, 0)", $"tsql_conv({b}, 'datetime2', {TypeLit(tb)}, 0)");
            return (a, b);
        }
        if (da && tb != null) return ta.Kind == K.DateTimeOffset ? ($"tsql_utckey({a})", $"tsql_utckey({b})") : (a, ConvTo(b, tb, ta));
        if (db && ta != null) return tb.Kind == K.DateTimeOffset ? ($"tsql_utckey({a})", $"tsql_utckey({b})") : (ConvTo(a, ta, tb), b);
        if (ta?.Kind == K.Bit && tb != null && tb.IsString) return (a, ConvTo(b, tb, ta));
        if (tb?.Kind == K.Bit && ta != null && ta.IsString) return (ConvTo(a, ta, tb), b);
        if (ta?.Kind == K.UniqueIdentifier && tb != null && tb.IsString) return (a, $"upper({b})");
        // a number against a string value (not a column): SQL Server converts the string to the number
        if (ta != null && ta.IsNumeric && tb != null && tb.IsString && !b.StartsWith('"')) return (a, ConvTo(b, tb, ta.IsInteger ? SqlType.BigInt : SqlType.Float));
        if (tb != null && tb.IsNumeric && ta != null && ta.IsString && !a.StartsWith('"')) return (ConvTo(a, ta, tb.IsInteger ? SqlType.BigInt : SqlType.Float), b);
        return (a, b);
    }

    public string OrderBy(OrderByClause ob, Scope sc) =>
        string.Join(", ", ob.OrderByElements.Select(o => E(o.Expression, sc) + (o.SortOrder == SortOrder.Descending ? " DESC" : "")));
}
