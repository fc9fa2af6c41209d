// Stand-in for Microsoft SQL Server (not available here): the SQL Server data types, how their values are
// kept in SQLite (integers, reals, canonical text, blobs) and the conversions between them that T-SQL does.
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public enum K
{
    Unknown, TinyInt, SmallInt, Int, BigInt, Bit, Float, Real, Decimal, Money, SmallMoney,
    NVarChar, VarChar, NChar, Char, NText, Text, DateTime, SmallDateTime, DateTime2, Date, Time,
    DateTimeOffset, UniqueIdentifier, VarBinary, Binary, Image, Xml, Variant
}

/// <summary>A SQL Server type: kind, length (chars or bytes, -1 = max), precision and scale.</summary>
public sealed class SqlType
{
    public K Kind;
    public int Length;
    public byte Precision;
    public byte Scale;

    public SqlType(K kind, int length = 0, byte precision = 0, byte scale = 0)
    {
        Kind = kind; Length = length; Precision = precision; Scale = scale;
        if (kind == K.Decimal && Precision == 0) { Precision = 18; }
        if ((kind == K.DateTime2 || kind == K.Time || kind == K.DateTimeOffset) && precision == 0 && scale == 0 && length != -2) Scale = 7;
    }

    public static readonly SqlType Int = new(K.Int), BigInt = new(K.BigInt), SmallInt = new(K.SmallInt), TinyInt = new(K.TinyInt),
        Bit = new(K.Bit), Float = new(K.Float), Real = new(K.Real), NVarCharMax = new(K.NVarChar, -1), DateTime = new(K.DateTime),
        DateTime2 = new(K.DateTime2, 0, 0, 7), DateTimeOffset = new(K.DateTimeOffset, 0, 0, 7), Date = new(K.Date), Time = new(K.Time, 0, 0, 7),
        Guid = new(K.UniqueIdentifier), VarBinaryMax = new(K.VarBinary, -1), Money = new(K.Money), Unknown = new(K.Unknown);

    public static SqlType NVarChar(int n) => new(K.NVarChar, n);
    public static SqlType VarChar(int n) => new(K.VarChar, n);
    /// <summary>
    /// Out-of-range precision or scale is clamped, so decimal(50,2) becomes decimal(38,2), and
    /// scale is never checked against precision. SQL Server rejects both with an error.
    /// </summary>
    public static SqlType Decimal(int p, int s) => new(K.Decimal, 0, (byte)Math.Clamp(p, 1, 38), (byte)Math.Clamp(s, 0, 38));

    public bool IsString => Kind is K.NVarChar or K.VarChar or K.NChar or K.Char or K.NText or K.Text or K.Xml;
    public bool IsInteger => Kind is K.TinyInt or K.SmallInt or K.Int or K.BigInt or K.Bit;
    public bool IsNumeric => IsInteger || Kind is K.Float or K.Real or K.Decimal or K.Money or K.SmallMoney;
    public bool IsDateLike => Kind is K.DateTime or K.SmallDateTime or K.DateTime2 or K.Date or K.Time or K.DateTimeOffset;
    public bool IsBinary => Kind is K.VarBinary or K.Binary or K.Image;
    public bool IsUnicode => Kind is K.NVarChar or K.NChar or K.NText or K.Xml;

    /// <summary>Data type precedence (higher wins), as SQL Server orders it.</summary>
    public int Precedence => Kind switch
    {
        K.DateTimeOffset => 30, K.DateTime2 => 29, K.DateTime => 28, K.SmallDateTime => 27, K.Date => 26, K.Time => 25,
        K.Float => 24, K.Real => 23, K.Decimal => 22, K.Money => 21, K.SmallMoney => 20, K.BigInt => 19, K.Int => 18,
        K.SmallInt => 17, K.TinyInt => 16, K.Bit => 15, K.NText => 14, K.Text => 13, K.Image => 12, K.UniqueIdentifier => 11,
        K.NVarChar => 10, K.NChar => 9, K.VarChar => 8, K.Char => 7, K.VarBinary => 6, K.Binary => 5, K.Xml => 31, _ => 0
    };

    public override string ToString() => Kind switch
    {
        K.NVarChar or K.VarChar or K.NChar or K.Char or K.VarBinary or K.Binary =>
            Kind.ToString().ToLowerInvariant() + "(" + (Length < 0 ? "max" : Length.ToString()) + ")",
        K.Decimal => $"decimal({Precision},{Scale})",
        K.DateTime2 or K.Time or K.DateTimeOffset => Kind.ToString().ToLowerInvariant() + "(" + Scale + ")",
        K.UniqueIdentifier => "uniqueidentifier",
        _ => Kind.ToString().ToLowerInvariant()
    };

    /// <summary>Parses a declaration such as "nvarchar(50)", "decimal(5,2)", "sysname".</summary>
    public static SqlType Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return Unknown;
        text = text.Trim().ToLowerInvariant();
        string name = text, args = null;
        int p = text.IndexOf('(');
        if (p >= 0) { name = text[..p].Trim(); args = text[(p + 1)..].TrimEnd(')', ' '); }
        var parts = args?.Split(',').Select(a => a.Trim()).ToArray() ?? Array.Empty<string>();
        int A(int i, int def) => parts.Length > i ? (parts[i] == "max" ? -1 : int.TryParse(parts[i], out var v) ? v : def) : def;
        name = name.Trim('[', ']');
        // A name this stub does not know, such as a user-defined type, gives nvarchar(max) here.
        // SQL Server fails with an error for a type it cannot find.
        return name switch
        {
            "int" or "integer" => Int, "bigint" => BigInt, "smallint" => SmallInt, "tinyint" => TinyInt, "bit" => Bit,
            "float" => A(0, 53) <= 24 ? Real : Float, "real" => Real,
            "decimal" or "numeric" or "dec" => Decimal(A(0, 18), A(1, 0)),
            "money" => Money, "smallmoney" => new SqlType(K.SmallMoney),
            "nvarchar" or "nchar varying" => new SqlType(K.NVarChar, A(0, 1)),
            "varchar" or "char varying" => new SqlType(K.VarChar, A(0, 1)),
            "nchar" => new SqlType(K.NChar, A(0, 1)), "char" => new SqlType(K.Char, A(0, 1)),
            "sysname" => NVarChar(128), "ntext" => new SqlType(K.NText, -1), "text" => new SqlType(K.Text, -1),
            "xml" => new SqlType(K.Xml, -1),
            "datetime" => DateTime, "smalldatetime" => new SqlType(K.SmallDateTime), "date" => Date,
            "datetime2" => new SqlType(K.DateTime2, -2, 0, (byte)A(0, 7)), "time" => new SqlType(K.Time, -2, 0, (byte)A(0, 7)),
            "datetimeoffset" => new SqlType(K.DateTimeOffset, -2, 0, (byte)A(0, 7)),
            "uniqueidentifier" => Guid, "varbinary" => new SqlType(K.VarBinary, A(0, 1)), "binary" => new SqlType(K.Binary, A(0, 1)),
            "image" => new SqlType(K.Image, -1), "rowversion" or "timestamp" => new SqlType(K.Binary, 8),
            "sql_variant" => new SqlType(K.Variant),
            _ => NVarCharMax
        };
    }

    public static SqlType From(DataTypeReference dt)
    {
        if (dt == null) return Unknown;
        if (dt is XmlDataTypeReference) return new SqlType(K.Xml, -1);
        var name = dt.Name.BaseIdentifier.Value;
        if (dt is ParameterizedDataTypeReference pd && pd.Parameters.Count > 0)
            name += "(" + string.Join(",", pd.Parameters.Select(x => x.LiteralType == LiteralType.Max ? "max" : x.Value)) + ")";
        return Parse(name);
    }

    /// <summary>The SQLite column type that gives the right affinity.</summary>
    public string SqliteDecl => Kind switch
    {
        _ when IsInteger => "INTEGER",
        K.Float or K.Real or K.Decimal or K.Money or K.SmallMoney => "REAL",
        _ when IsString => "TEXT COLLATE NOCASE",
        K.UniqueIdentifier => "TEXT COLLATE NOCASE",
        _ when IsBinary => "BLOB",
        _ when IsDateLike => "TEXT",
        _ => ""
    };
}

/// <summary>Conversions between client values, SQLite storage values and T-SQL types.</summary>
public static class Conv
{
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public static readonly DateTime Base1900 = new(1900, 1, 1);

    public static string DtText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fffffff", Inv);
    public static string DtoText(DateTimeOffset d) => d.DateTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff", Inv) + " " + OffText(d.Offset);
    public static string OffText(TimeSpan o) => (o < TimeSpan.Zero ? "-" : "+") + o.Duration().ToString(@"hh\:mm", Inv);
    public static string TimeText(TimeSpan t) => new DateTime(t.Ticks % TimeSpan.TicksPerDay).ToString("HH:mm:ss.fffffff", Inv);

    /// <summary>Turns a value the client sent (CLR) into the SQLite storage value.</summary>
    public static object ToStorage(object v)
    {
        switch (v)
        {
            case null: case DBNull: return null;
            case bool b: return b ? 1L : 0L;
            case byte or sbyte or short or ushort or int or uint or long: return Convert.ToInt64(v, Inv);
            case ulong ul: return (long)ul;
            case float f: return (double)f;
            case double d: return d;
            // decimal is kept as a double, so values with more significant digits than a double
            // holds lose their low digits. SQL Server keeps decimal exact up to 38 digits.
            case decimal m: return (double)m;
            case DateTime dt: return DtText(dt);
            case DateTimeOffset dto: return DtoText(dto);
            case TimeSpan ts: return TimeText(ts);
            case DateOnly d0: return d0.ToString("yyyy-MM-dd", Inv);
            case TimeOnly t0: return TimeText(t0.ToTimeSpan());
            case Guid g: return g.ToString("D").ToUpperInvariant();
            case string s: return s;
            case byte[] b: return b;
            case char c: return c.ToString();
            default: return Convert.ToString(v, Inv);
        }
    }

    public static bool TryParseDate(string s, out DateTime dt, out TimeSpan? offset, bool dayFirst = false)
    {
        offset = null; dt = default;
        if (s == null) return false;
        s = s.Trim();
        if (s.Length == 0) { dt = Base1900; return true; }
        var styles = DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault;
        string[] dayFirstFormats = { "dd/MM/yyyy", "dd-MM-yyyy", "dd.MM.yyyy", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss.FFFFFFF", "dd-MM-yyyy HH:mm:ss.FFFFFFF", "dd/MM/yyyy HH:mm", "dd-MM-yyyy HH:mm", "d/M/yyyy", "d-M-yyyy", "d/M/yyyy H:mm:ss", "d-M-yyyy H:mm:ss", "d/M/yyyy H:mm:ss.FFFFFFF", "d-M-yyyy H:mm:ss.FFFFFFF" };
        if (dayFirst && DateTime.TryParseExact(s, dayFirstFormats, Inv, styles, out dt)) return true;
        // offset suffix
        var m = System.Text.RegularExpressions.Regex.Match(s, @"^(.*?)(?:\s*([+-])(\d{1,2}):(\d{2})|Z)$");
        string body = s;
        if (m.Success && (m.Groups[2].Success || s.EndsWith("Z")) && s.Length > 8 && (s.Contains('-') || s.Contains('/')))
        {
            body = m.Groups[1].Value;
            if (m.Groups[2].Success)
            {
                var off = new TimeSpan(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value), 0);
                offset = m.Groups[2].Value == "-" ? -off : off;
            }
            else offset = TimeSpan.Zero;
        }
        string[] fmts = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm", "yyyyMMdd", "yyyyMMdd HH:mm:ss.FFFFFFF", "yyyy/MM/dd", "yyyy/MM/dd HH:mm:ss.FFFFFFF", "HH:mm:ss.FFFFFFF", "HH:mm", "H:mm:ss.FFFFFFF", "H:mm" };
        if (DateTime.TryParseExact(body, fmts, Inv, styles, out dt))
        {
            if (dt.Year == 1 && !body.Contains('-') && !body.Contains('/') && body.Length <= 16) dt = Base1900.Add(dt.TimeOfDay);
            return true;
        }
        if (dayFirst && DateTime.TryParseExact(body, dayFirstFormats, Inv, styles, out dt)) return true;
        if (DateTime.TryParse(body, Inv, styles, out dt)) { if (dt.Year == 1) dt = Base1900.Add(dt.TimeOfDay); return true; }
        if (DateTime.TryParse(body, CultureInfo.GetCultureInfo("en-GB"), styles, out dt)) return true;
        return false;
    }

    public static DateTime ParseDateOrThrow(string s, bool dayFirst = false)
    {
        if (TryParseDate(s, out var dt, out _, dayFirst)) return dt;
        throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
    }

    /// <summary>Reads any storage value as a date-time, with its offset if it has one.</summary>
    public static bool TryGetDateTime(object v, out DateTime dt, out TimeSpan? offset)
    {
        offset = null; dt = default;
        switch (v)
        {
            case null: return false;
            case long l: dt = Base1900.AddDays(l); return true;
            case double d: dt = Base1900.AddDays(d); return true;
            case string s: return TryParseDate(s, out dt, out offset);
            default: return false;
        }
    }

    public static DateTimeOffset ToDto(object v)
    {
        if (!TryGetDateTime(v, out var dt, out var off)) throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
        return new DateTimeOffset(System.DateTime.SpecifyKind(dt, DateTimeKind.Unspecified), off ?? TimeSpan.Zero);
    }

    public static string ValueText(object v, SqlType srcType = null)
    {
        switch (v)
        {
            case null: return null;
            case string s: return s;
            case long l:
                if (srcType?.Kind == K.Bit) return l != 0 ? "1" : "0";
                if (srcType?.Kind is K.Decimal or K.Money) return ((decimal)l).ToString("F" + (srcType.Kind == K.Money ? 2 : srcType.Scale), Inv);
                return l.ToString(Inv);
            case double d:
                if (srcType?.Kind is K.Decimal or K.Money)
                    return Math.Round((decimal)d, srcType.Kind == K.Money ? 2 : srcType.Scale, MidpointRounding.AwayFromZero).ToString("F" + (srcType.Kind == K.Money ? 2 : srcType.Scale), Inv);
                if (srcType == null && Math.Abs(d - Math.Round(d, 6)) < 1e-12) return ((decimal)Math.Round(d, 6)).ToString(Inv);
                return d.ToString("R", Inv);
            case byte[] b: return "0x" + Convert.ToHexString(b);
            default: return Convert.ToString(v, Inv);
        }
    }

    static readonly string[] Mon = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

    /// <summary>Formats a date value (canonical text) as CONVERT(varchar, value, style) does.</summary>
    public static string FormatDateStyle(object v, SqlType src, int style)
    {
        if (!TryGetDateTime(v, out var dt, out var off)) return ValueText(v);
        bool timeOnly = src?.Kind == K.Time;
        bool dateOnly = src?.Kind == K.Date;
        int scale = src?.Kind switch { K.DateTime => 3, K.SmallDateTime => 0, K.DateTime2 or K.Time or K.DateTimeOffset => src.Scale, _ => 3 };
        string Frac() => scale > 0 ? "." + dt.ToString(new string('f', scale), Inv) : "";
        string ampm() => dt.ToString("h:mmtt", Inv).PadLeft(7);
        // Styles the switch does not list fall back to yyyy-MM-dd HH:mm:ss with fractions,
        // including ones SQL Server defines such as 2, 6, 7, 9 and 13. For those styles the output
        // here differs from SQL Server's.
        string res = (style % 100) switch
        {
            0 when style == 0 || style == 100 => timeOnly ? dt.ToString("HH:mm:ss", Inv) + Frac() : Mon[dt.Month - 1] + " " + dt.Day.ToString().PadLeft(2) + " " + dt.Year + " " + ampm(),
            1 => dt.ToString(style >= 100 ? "MM/dd/yyyy" : "MM/dd/yy", Inv),
            3 => dt.ToString(style >= 100 ? "dd/MM/yyyy" : "dd/MM/yy", Inv),
            4 => dt.ToString(style >= 100 ? "dd.MM.yyyy" : "dd.MM.yy", Inv),
            5 => dt.ToString(style >= 100 ? "dd-MM-yyyy" : "dd-MM-yy", Inv),
            8 or 24 => dt.ToString("HH:mm:ss", Inv),
            10 => dt.ToString(style >= 100 ? "MM-dd-yyyy" : "MM-dd-yy", Inv),
            11 => dt.ToString(style >= 100 ? "yyyy/MM/dd" : "yy/MM/dd", Inv),
            12 => dt.ToString(style >= 100 ? "yyyyMMdd" : "yyMMdd", Inv),
            14 => dt.ToString("HH:mm:ss:fff", Inv),
            20 => dt.ToString("yyyy-MM-dd HH:mm:ss", Inv),
            21 or 25 => dt.ToString("yyyy-MM-dd HH:mm:ss", Inv) + Frac(),
            23 => dt.ToString("yyyy-MM-dd", Inv),
            26 or 27 => dt.ToString("yyyy-MM-ddTHH:mm:ss", Inv) + (dt.Ticks % TimeSpan.TicksPerSecond != 0 ? "." + dt.ToString("fff", Inv) : "") + (style == 127 && off != null ? (off == TimeSpan.Zero ? "Z" : OffText(off.Value)) : ""),
            _ => dt.ToString("yyyy-MM-dd HH:mm:ss", Inv) + Frac()
        };
        if (style == 0 && !timeOnly && !dateOnly && src?.Kind is K.DateTime2 or K.DateTimeOffset)
        {
            res = dt.ToString("yyyy-MM-dd HH:mm:ss", Inv) + Frac() + (off != null ? " " + OffText(off.Value) : "");
        }
        if (dateOnly && style == 0) res = dt.ToString("yyyy-MM-dd", Inv);
        return res;
    }

    static long ParseLong(string s, SqlType target)
    {
        s = s.Trim();
        if (long.TryParse(s, NumberStyles.Integer, Inv, out var l)) return l;
        if (target.Kind == K.Bit)
        {
            if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
            if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0;
        }
        if (s.Length == 0) return 0;
        // A string with a decimal point, such as '1.5', is truncated to 1 for an integer target
        // here. SQL Server fails that string-to-int conversion with error 245.
        if (decimal.TryParse(s, NumberStyles.Float, Inv, out var d) && target.Kind != K.Bit) return (long)decimal.Truncate(d);
        if (target.Kind == K.Bit && decimal.TryParse(s, NumberStyles.Float, Inv, out var d2)) return d2 != 0 ? 1 : 0;
        throw new SqlError(245, 16, $"Conversion failed when converting the {(target.IsUnicode ? "nvarchar" : "varchar")} value '{s}' to data type {target}.");
    }

    /// <summary>Converts a storage value (typed src, may be null = unknown) to the storage value of target.</summary>
    public static object Convert2(object v, SqlType src, SqlType target, int style = 0)
    {
        if (v == null || v is DBNull) return null;
        if (target == null || target.Kind == K.Unknown || target.Kind == K.Variant) return v;
        switch (target.Kind)
        {
            case K.Bit:
                return v switch { long l => l != 0 ? 1L : 0L, double d => d != 0 ? 1L : 0L, string s => ParseLong(s, target) != 0 ? 1L : 0L, _ => 1L };
            case K.TinyInt: case K.SmallInt: case K.Int: case K.BigInt:
                {
                    // A source typed decimal is rounded to the nearest whole number here, so 2.5
                    // gives 3. SQL Server truncates decimal to an integer type, so 2.5 gives 2
                    // there. Money is rounded in both.
                    long r = v switch
                    {
                        long l => l,
                        double d => src?.Kind is K.Decimal or K.Money ? (long)Math.Round(d, MidpointRounding.AwayFromZero) : (long)Math.Truncate(d),
                        string s when src != null && src.IsDateLike => (long)Math.Floor((ParseDateOrThrow(s) - Base1900).TotalDays),
                        string s => ParseLong(s, target),
                        byte[] b => b.Length >= 4 ? BitConverter.ToInt32(b.Take(4).Reverse().ToArray()) : 0,
                        _ => 0
                    };
                    // Only int is range-checked. Out-of-range tinyint and smallint results, such
                    // as 300 for tinyint, are returned as is, where SQL Server raises an
                    // arithmetic overflow error.
                    if (target.Kind == K.Int && (r > int.MaxValue || r < int.MinValue)) throw new SqlError(8115, 16, "Arithmetic overflow error converting expression to data type int.");
                    return r;
                }
            case K.Float: case K.Real:
                return v switch { long l => (double)l, double d => d, string s => double.TryParse(s.Trim(), NumberStyles.Float, Inv, out var d2) ? d2 : throw new SqlError(8114, 16, $"Error converting data type {(src?.ToString() ?? "nvarchar")} to float."), _ => 0.0 };
            case K.Decimal: case K.Money: case K.SmallMoney:
                {
                    double d = v switch { long l => l, double x => x, string s => double.TryParse(s.Trim(), NumberStyles.Float, Inv, out var d2) ? d2 : throw new SqlError(8114, 16, $"Error converting data type {(src?.ToString() ?? "nvarchar")} to numeric."), _ => 0.0 };
                    int scale = target.Kind == K.Decimal ? target.Scale : 4;
                    // Only the scale is applied, so a value with more integer digits than the
                    // target precision allows is not rejected; 1000 into decimal(3,0) passes here.
                    // SQL Server raises an arithmetic overflow error for it.
                    var r = Math.Round((decimal)d, scale, MidpointRounding.AwayFromZero);
                    if (scale == 0) return (double)r;
                    return (double)r;
                }
            case K.NVarChar: case K.VarChar: case K.NChar: case K.Char: case K.NText: case K.Text: case K.Xml:
                {
                    string s;
                    if (v is string vs && src != null && src.IsDateLike) s = FormatDateStyle(vs, src, style);
                    else if (v is byte[] b) s = target.IsUnicode ? System.Text.Encoding.Unicode.GetString(b) : System.Text.Encoding.Latin1.GetString(b);
                    else if (v is double dd && src?.Kind is K.Float or K.Real && style == 0)
                        s = Math.Abs(dd) >= 1e6 || (Math.Abs(dd) < 1e-4 && dd != 0) ? dd.ToString("0.#####e+0", Inv) : Math.Round(dd, 6 - Math.Max(1, (int)Math.Floor(Math.Log10(Math.Abs(dd) + 1e-300)) + 1) < 0 ? 0 : 6 - Math.Max(1, (int)Math.Floor(Math.Log10(Math.Abs(dd) + 1e-300)) + 1)).ToString(Inv);
                    else s = ValueText(v, src);
                    if (target.Length > 0 && s.Length > target.Length) s = s[..target.Length];
                    return s;
                }
            case K.DateTime: case K.SmallDateTime: case K.DateTime2: case K.Date:
                {
                    DateTime dt; TimeSpan? off = null;
                    if (v is string s)
                    {
                        if (!TryParseDate(s, out dt, out off, style == 103 || style == 3 || style == 105 || style == 5 || style == 104 || style == 4))
                            throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
                        if (src?.Kind == K.Time || (off == null && dt.Year == 1)) dt = Base1900.Add(dt.TimeOfDay);
                    }
                    else if (v is long l) dt = Base1900.AddDays(l);
                    else if (v is double d) dt = Base1900.AddDays(d);
                    else throw new SqlError(529, 16, $"Explicit conversion to {target} is not allowed.");
                    if (target.Kind == K.Date) return dt.ToString("yyyy-MM-dd", Inv);
                    // datetime is rounded to whole milliseconds here. SQL Server stores it to
                    // 1/300 second and rounds the milliseconds to end in 0, 3 or 7.
                    if (target.Kind == K.DateTime) dt = new DateTime((long)Math.Round(dt.Ticks / 10000.0) * 10000);
                    else if (target.Kind == K.SmallDateTime) dt = new DateTime((long)Math.Round(dt.Ticks / (double)TimeSpan.TicksPerMinute) * TimeSpan.TicksPerMinute);
                    else if (target.Kind == K.DateTime2) dt = RoundScale(dt, target.Scale);
                    return DtText(dt);
                }
            case K.DateTimeOffset:
                {
                    if (v is string s)
                    {
                        if (!TryParseDate(s, out var dt, out var off, style == 103)) throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
                        if (src?.Kind == K.Time) dt = Base1900.Add(dt.TimeOfDay);
                        return DtoText(new DateTimeOffset(RoundScale(dt, target.Scale), off ?? TimeSpan.Zero));
                    }
                    if (v is long or double) return DtoText(new DateTimeOffset(Base1900.AddDays(Convert.ToDouble(v, Inv)), TimeSpan.Zero));
                    throw new SqlError(529, 16, $"Explicit conversion to {target} is not allowed.");
                }
            case K.Time:
                {
                    if (v is string s)
                    {
                        if (!TryParseDate(s, out var dt, out _)) throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
                        return TimeText(RoundScale(dt, target.Scale).TimeOfDay);
                    }
                    if (v is long or double) return TimeText(Base1900.AddDays(Convert.ToDouble(v, Inv)).TimeOfDay);
                    throw new SqlError(529, 16, $"Explicit conversion to {target} is not allowed.");
                }
            case K.UniqueIdentifier:
                if (v is byte[] gb && gb.Length == 16) return new Guid(gb).ToString("D").ToUpperInvariant();
                if (v is string gs && Guid.TryParse(gs.Trim(), out var g)) return g.ToString("D").ToUpperInvariant();
                throw new SqlError(8169, 16, "Conversion failed when converting from a character string to uniqueidentifier.");
            case K.VarBinary: case K.Binary: case K.Image:
                // An integer becomes four big-endian bytes whatever its source type, so a bigint
                // loses its high bits. SQL Server gives one byte for tinyint, two for smallint and
                // eight for bigint.
                return v switch
                {
                    byte[] b => b,
                    string s => src != null && !src.IsUnicode && src.IsString ? System.Text.Encoding.Latin1.GetBytes(s) : System.Text.Encoding.Unicode.GetBytes(s),
                    long l => BitConverter.GetBytes((int)l).Reverse().ToArray(),
                    _ => Array.Empty<byte>()
                };
        }
        return v;
    }

    public static DateTime RoundScale(DateTime dt, int scale)
    {
        if (scale >= 7) return dt;
        long unit = (long)Math.Pow(10, 7 - scale);
        return new DateTime((long)Math.Round(dt.Ticks / (double)unit, MidpointRounding.AwayFromZero) * unit);
    }

    /// <summary>The type a storage value suggests when nothing else is known.</summary>
    public static SqlType TypeOfValue(object v) => v switch
    {
        null => null,
        long l => l is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt,
        double => SqlType.Float,
        byte[] => SqlType.VarBinaryMax,
        _ => SqlType.NVarCharMax
    };
}

public sealed class SqlError : Exception
{
    public int Number; public byte Class; public byte State = 1;
    public SqlError(int number, int cls, string message, int state = 1) : base(message) { Number = number; Class = (byte)cls; State = (byte)state; }
}
