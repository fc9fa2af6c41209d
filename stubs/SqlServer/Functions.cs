// Stand-in for Microsoft SQL Server (not available here): the T-SQL built-in functions, registered as SQLite
// functions (tsql_*) on each session's connection: conversions, dates and time zones, strings, numbers.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public static class Functions
{
    static readonly ConcurrentDictionary<string, SqlType> TypeCache = new(StringComparer.OrdinalIgnoreCase);
    static SqlType T(object s) => s is string str && str.Length > 0 ? TypeCache.GetOrAdd(str, SqlType.Parse) : null;
    static object N(object v) => v is DBNull ? null : v;
    static long L(object v) => v switch { long l => l, double d => (long)d, string s => long.TryParse(s.Trim(), out var x) ? x : (long)double.Parse(s, CultureInfo.InvariantCulture), _ => 0 };
    static double D(object v) => v switch { long l => l, double d => d, string s => double.Parse(s.Trim(), CultureInfo.InvariantCulture), _ => 0 };
    static string S(object v) => v == null ? null : v as string ?? Conv.ValueText(v);

    static void Reg(Session s, string name, Func<object[], object> f, bool deterministic = true)
    {
        s.Conn.CreateFunction<object>(name, (object[] args) =>
        {
            for (int i = 0; i < args.Length; i++) args[i] = N(args[i]);
            try { return f(args) ?? DBNull.Value; }
            catch (SqlError e) { s.PendingFunctionError = e; throw; }
            catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException or ArgumentException)
            {
                var se = new SqlError(245, 16, "Conversion failed: " + e.Message);
                s.PendingFunctionError = se; throw se;
            }
        }, deterministic);
    }

    public static void Register(Session s)
    {
        Reg(s, "tsql_conv", a => Conv.Convert2(a[0], T(a[2]), T(a[1]), a.Length > 3 && a[3] != null ? (int)L(a[3]) : 0));
        Reg(s, "tsql_tryconv", a => { try { return Conv.Convert2(a[0], T(a[2]), T(a[1]), a.Length > 3 && a[3] != null ? (int)L(a[3]) : 0); } catch (SqlError) { return null; } });
        Reg(s, "tsql_now", a => S(a[0]) switch
        {
            "datetime" => Conv.Convert2(Conv.DtText(DateTime.Now), null, SqlType.DateTime),
            "utcdatetime" => Conv.Convert2(Conv.DtText(DateTime.UtcNow), null, SqlType.DateTime),
            "datetime2" => Conv.DtText(DateTime.Now),
            "utcdatetime2" => Conv.DtText(DateTime.UtcNow),
            _ => Conv.DtoText(DateTimeOffset.Now)
        }, false);
        Reg(s, "tsql_dateadd", a => DateAdd(S(a[0]), a[1], a[2], T(a[3])));
        Reg(s, "tsql_datediff", a => DateDiff(S(a[0]), a[1], a[2]));
        Reg(s, "tsql_datepart", a => DatePart(S(a[0]), a[1]));
        Reg(s, "tsql_datename", a =>
        {
            if (!Conv.TryGetDateTime(a[1], out var dt, out _)) return null;
            var p = S(a[0]).ToLowerInvariant();
            // DATENAME gives English month and weekday names here whatever the session language,
            // unlike SQL Server, which names them in the language set by SET LANGUAGE; other parts
            // fall back to the number from DatePart as text.
            return p is "month" or "mm" or "m" ? dt.ToString("MMMM", CultureInfo.InvariantCulture) : p is "weekday" or "dw" or "w" ? dt.DayOfWeek.ToString() : Conv.ValueText(DatePart(p, a[1]));
        });
        Reg(s, "tsql_eomonth", a => Conv.TryGetDateTime(a[0], out var dt, out _) ? new DateTime(dt.Year, dt.Month, 1).AddMonths(1 + (int)L(a[1] ?? 0L)).AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null);
        Reg(s, "tsql_datefromparts", a => a.Any(x => x == null) ? null : new DateTime((int)L(a[0]), (int)L(a[1]), (int)L(a[2])).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        Reg(s, "tsql_attz", a => AtTimeZone(a[0], S(a[1])));
        Reg(s, "tsql_switchoffset", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            var dto = Conv.ToDto(a[0]);
            return Conv.DtoText(dto.ToOffset(ParseOffset(a[1])));
        });
        Reg(s, "tsql_todto", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            if (!Conv.TryGetDateTime(a[0], out var dt, out _)) return null;
            return Conv.DtoText(new DateTimeOffset(dt, ParseOffset(a[1])));
        });
        Reg(s, "tsql_utckey", a =>
        {
            if (a[0] == null) return null;
            if (!Conv.TryGetDateTime(a[0], out var dt, out var off)) return a[0];
            return Conv.DtText(dt - (off ?? TimeSpan.Zero));
        });
        Reg(s, "tsql_dtadd", a => DtAdd(a[0], T(a[1]), a[2], T(a[3]), T(a[4]), L(a[5])));
        Reg(s, "tsql_plus", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            if (a[0] is string x && a[1] is string y) return x + y;
            if (a[0] is long l1 && a[1] is long l2) return l1 + l2;
            return D(a[0]) + D(a[1]);
        });
        Reg(s, "tsql_idiv", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            if (a[0] is double || a[1] is double) { var d = D(a[1]); return d == 0 ? null : Math.Truncate(D(a[0]) / d); }
            var b = L(a[1]); if (b == 0) return null;
            return L(a[0]) / b;
        });
        Reg(s, "tsql_len", a => a[0] == null ? null : (long)S(a[0]).TrimEnd(' ').Length);
        // Every integer or float argument gives 8 in this stub, unlike SQL Server, which reports
        // the storage size of the actual type, for example 4 for int and 2 for smallint.
        Reg(s, "tsql_datalength", a => a[0] switch { null => null, byte[] b => (long)b.Length, string str => (long)(T(a[1])?.IsUnicode == false ? str.Length : str.Length * 2), long => 8L, double => 8L, _ => null });
        Reg(s, "tsql_right", a => { var str = S(a[0]); if (str == null || a[1] == null) return null; int n = (int)Math.Max(0, L(a[1])); return n >= str.Length ? str : str[^n..]; });
        Reg(s, "tsql_substring", a =>
        {
            var str = S(a[0]); if (str == null || a[1] == null || a[2] == null) return null;
            long start = L(a[1]), len = L(a[2]);
            long end = start + len; start = Math.Max(1, start);
            if (end <= start || start > str.Length) return "";
            return str.Substring((int)start - 1, (int)Math.Min(end - start, str.Length - start + 1));
        });
        Reg(s, "tsql_replace", a =>
        {
            var str = S(a[0]); var from = S(a[1]); var to = S(a[2]);
            if (str == null || from == null || to == null) return null;
            return from.Length == 0 ? str : str.Replace(from, to, StringComparison.OrdinalIgnoreCase);
        });
        Reg(s, "tsql_charindex", a =>
        {
            var find = S(a[0]); var str = S(a[1]); if (find == null || str == null) return null;
            int start = (int)Math.Max(1, L(a[2] ?? 1L));
            if (start > str.Length) return 0L;
            return (long)(str.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
        });
        Reg(s, "tsql_patindex", a =>
        {
            var pat = S(a[0]); var str = S(a[1]); if (pat == null || str == null) return null;
            var rx = "^" + System.Text.RegularExpressions.Regex.Escape(pat).Replace("%", ".*").Replace("_", ".").Replace("\\[", "[") + "$";
            for (int i = 0; i < str.Length; i++) if (System.Text.RegularExpressions.Regex.IsMatch(str[i..], rx.TrimStart('^').StartsWith(".*") ? "^" + rx[3..] : rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return (long)(i + 1);
            return 0L;
        });
        Reg(s, "tsql_quotename", a =>
        {
            // No length check is made here, unlike SQL Server, where QUOTENAME returns null for
            // input longer than 128 characters.
            var str = S(a[0]); if (str == null) return null;
            var q = S(a[1]) ?? "[";
            return q switch { "[" or "]" => "[" + str.Replace("]", "]]") + "]", "\"" => "\"" + str.Replace("\"", "\"\"") + "\"", "'" => "'" + str.Replace("'", "''") + "'", _ => null };
        });
        Reg(s, "tsql_concat", a => string.Concat(a.Select(x => S(x) ?? "")));
        Reg(s, "tsql_concat_ws", a => string.Join(S(a[0]) ?? "", a.Skip(1).Where(x => x != null).Select(S)));
        Reg(s, "tsql_format", a => Format(a[0], S(a[1]), S(a[2]), T(a[3])));
        Reg(s, "tsql_replicate", a => a[0] == null || a[1] == null ? null : string.Concat(Enumerable.Repeat(S(a[0]), (int)Math.Max(0, L(a[1])))));
        Reg(s, "tsql_reverse", a => a[0] == null ? null : new string(S(a[0]).Reverse().ToArray()));
        Reg(s, "tsql_stuff", a =>
        {
            var str = S(a[0]); if (str == null || a[1] == null || a[2] == null) return null;
            int st = (int)L(a[1]), len = (int)L(a[2]);
            // A start below 1 or past the end gives null as in SQL Server, but a negative length
            // is not checked for here, while SQL Server returns null for it too.
            if (st < 1 || st > str.Length) return null;
            return str[..(st - 1)] + (S(a[3]) ?? "") + str[Math.Min(str.Length, st - 1 + len)..];
        });
        // STR here only rounds and left-pads, defaulting to length 10 and 0 decimals, so a number
        // wider than the length comes back whole, unlike SQL Server, which fills the result with
        // asterisks when the number does not fit.
        Reg(s, "tsql_str", a => a[0] == null ? null : Math.Round(D(a[0]), a.Length > 2 ? (int)L(a[2]) : 0).ToString("F" + (a.Length > 2 ? L(a[2]) : 0), CultureInfo.InvariantCulture).PadLeft(a.Length > 1 ? (int)L(a[1]) : 10));
        Reg(s, "tsql_sign", a => a[0] == null ? null : a[0] is long l ? (object)(long)Math.Sign(l) : (double)Math.Sign(D(a[0])));
        Reg(s, "tsql_round", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            int n = (int)L(a[1]); bool trunc = a[2] != null && L(a[2]) != 0;
            if (a[0] is long l)
            {
                if (n >= 0) return l;
                long p = (long)Math.Pow(10, -n);
                return trunc ? l / p * p : (long)Math.Round((decimal)l / p, MidpointRounding.AwayFromZero) * p;
            }
            var d = (decimal)D(a[0]);
            if (n >= 0) return (double)(trunc ? Math.Truncate(d * (decimal)Math.Pow(10, n)) / (decimal)Math.Pow(10, n) : Math.Round(d, Math.Min(n, 28), MidpointRounding.AwayFromZero));
            var pp = (decimal)Math.Pow(10, -n);
            return (double)((trunc ? Math.Truncate(d / pp) : Math.Round(d / pp, MidpointRounding.AwayFromZero)) * pp);
        });
        Reg(s, "tsql_floor", a => a[0] == null ? null : a[0] is long l ? l : Math.Floor(D(a[0])));
        Reg(s, "tsql_ceiling", a => a[0] == null ? null : a[0] is long l ? l : Math.Ceiling(D(a[0])));
        Reg(s, "tsql_power", a => a[0] == null || a[1] == null ? null : L(a[2]) == 1 ? (object)(long)Math.Pow(D(a[0]), D(a[1])) : Math.Pow(D(a[0]), D(a[1])));
        Reg(s, "tsql_newid", a => Guid.NewGuid().ToString("D").ToUpperInvariant(), false);
        Reg(s, "tsql_isnumeric", a => a[0] switch { null => 0L, long or double => 1L, string str => double.TryParse(str.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out _) ? 1L : 0L, _ => 0L });
        Reg(s, "tsql_isdate", a => a[0] is string str && Conv.TryParseDate(str, out _, out _) ? 1L : 0L);
        // Every property is a fixed string, so the result never reflects a running server, unlike
        // SQL Server, which reports the instance it runs on; names not listed give null.
        Reg(s, "tsql_serverproperty", a => (S(a[0]) ?? "").ToLowerInvariant() switch
        {
            "productversion" => "16.0.4100.0", "productlevel" => "RTM", "edition" => "Developer Edition (64-bit)", "engineedition" => "3",
            "servername" or "machinename" => "STANDIN", "collation" => "SQL_Latin1_General_CP1_CI_AS", "ishadrenabled" => "0", _ => null
        });
        // catalog functions need the session
        Reg(s, "tsql_object_id", a => ObjectId(s, S(a[0]), S(a[1]), S(a[2])), false);
        Reg(s, "tsql_object_name", a => a[0] == null ? null : s.E.AllDbs().SelectMany(d => s.Catalog(d).Objects().Select(o => (d, o.name))).Where(x => Engine.ObjectId(x.d.Name, x.name) == L(a[0])).Select(x => x.name).FirstOrDefault(), false);
        Reg(s, "tsql_db_id", a => s.E.GetDb(S(a[0]))?.Id is int id ? (long)id : null, false);
        Reg(s, "tsql_db_name", a => a[0] == null ? null : s.E.GetDbById(L(a[0]))?.Name, false);
        s.Conn.CreateFunction<object>("tsql_udf", (object[] a) =>
        {
            try { return s.CallFunction(S(a[0]), S(a[1]), a.Skip(2).Select(N).ToArray()) ?? DBNull.Value; }
            catch (SqlError e) { s.PendingFunctionError = e; throw; }
        }, false);
    }

    static TimeSpan ParseOffset(object v)
    {
        if (v is long l) return TimeSpan.FromMinutes(l);
        var str = S(v).Trim();
        var m = System.Text.RegularExpressions.Regex.Match(str, @"^([+-])?(\d{1,2}):(\d{2})$");
        if (!m.Success) throw new SqlError(9810, 16, $"The offset '{str}' is not valid.");
        var ts = new TimeSpan(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), 0);
        return m.Groups[1].Value == "-" ? -ts : ts;
    }

    static object AtTimeZone(object v, string zone)
    {
        if (v == null || zone == null) return null;
        var tz = TimeZones.Find(zone);
        if (!Conv.TryGetDateTime(v, out var dt, out var off)) throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
        if (off != null)
        {
            var inst = new DateTimeOffset(DateTime.SpecifyKind(dt, DateTimeKind.Unspecified), off.Value);
            return Conv.DtoText(TimeZoneInfo.ConvertTime(inst, tz));
        }
        dt = DateTime.SpecifyKind(dt, DateTimeKind.Unspecified);
        TimeSpan o;
        if (tz.IsInvalidTime(dt)) o = tz.GetUtcOffset(dt.AddHours(1));
        else if (tz.IsAmbiguousTime(dt)) o = tz.GetAmbiguousTimeOffsets(dt).Max();
        else o = tz.GetUtcOffset(dt);
        return Conv.DtoText(new DateTimeOffset(dt, o));
    }

    static string Norm(string part) => (part ?? "").ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year", "quarter" or "qq" or "q" => "quarter", "month" or "mm" or "m" => "month",
        "dayofyear" or "dy" or "y" => "dayofyear", "day" or "dd" or "d" => "day", "week" or "wk" or "ww" => "week",
        "weekday" or "dw" or "w" => "weekday", "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute",
        "second" or "ss" or "s" => "second", "millisecond" or "ms" => "millisecond", "microsecond" or "mcs" => "microsecond",
        "nanosecond" or "ns" => "nanosecond", "tzoffset" or "tz" => "tzoffset", "iso_week" or "isowk" or "isoww" => "iso_week",
        var p => throw new SqlError(155, 15, $"'{p}' is not a recognized datepart option.")
    };

    static object DateAdd(string part, object n, object d, SqlType rt)
    {
        if (n == null || d == null) return null;
        if (!Conv.TryGetDateTime(d, out var dt, out var off)) throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
        long k = n is double dd ? (long)Math.Truncate(dd) : L(n);
        dt = Norm(part) switch
        {
            "year" => dt.AddYears((int)k), "quarter" => dt.AddMonths((int)k * 3), "month" => dt.AddMonths((int)k),
            "dayofyear" or "day" or "weekday" => dt.AddDays(k), "week" => dt.AddDays(k * 7), "hour" => dt.AddHours(k),
            "minute" => dt.AddMinutes(k), "second" => dt.AddSeconds(k), "millisecond" => dt.AddMilliseconds(k),
            "microsecond" => dt.AddTicks(k * 10), "nanosecond" => dt.AddTicks(k / 100), _ => dt
        };
        rt ??= SqlType.DateTime;
        return rt.Kind switch
        {
            K.Time => Conv.TimeText(dt.TimeOfDay),
            K.Date => dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            K.DateTimeOffset => Conv.DtoText(new DateTimeOffset(dt, off ?? TimeSpan.Zero)),
            K.DateTime => Conv.Convert2(Conv.DtText(dt), null, SqlType.DateTime),
            _ => Conv.DtText(dt)
        };
    }

    static object DateDiff(string part, object a, object b)
    {
        if (a == null || b == null) return null;
        if (!Conv.TryGetDateTime(a, out var x, out var ox) || !Conv.TryGetDateTime(b, out var y, out var oy))
            throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
        if (ox != null || oy != null) { x -= ox ?? TimeSpan.Zero; y -= oy ?? TimeSpan.Zero; }
        static long Fl(long ticks, long unit) => ticks >= 0 ? ticks / unit : (ticks - unit + 1) / unit;
        long r = Norm(part) switch
        {
            "year" => y.Year - x.Year,
            "quarter" => (y.Year * 4 + (y.Month - 1) / 3) - (x.Year * 4 + (x.Month - 1) / 3),
            "month" => (y.Year * 12 + y.Month) - (x.Year * 12 + x.Month),
            "dayofyear" or "day" or "weekday" => (long)(y.Date - x.Date).TotalDays,
            "week" => Fl(y.Date.Ticks + TimeSpan.TicksPerDay, TimeSpan.TicksPerDay * 7) - Fl(x.Date.Ticks + TimeSpan.TicksPerDay, TimeSpan.TicksPerDay * 7),
            "hour" => Fl(y.Ticks, TimeSpan.TicksPerHour) - Fl(x.Ticks, TimeSpan.TicksPerHour),
            "minute" => Fl(y.Ticks, TimeSpan.TicksPerMinute) - Fl(x.Ticks, TimeSpan.TicksPerMinute),
            "second" => Fl(y.Ticks, TimeSpan.TicksPerSecond) - Fl(x.Ticks, TimeSpan.TicksPerSecond),
            "millisecond" => Fl(y.Ticks, TimeSpan.TicksPerMillisecond) - Fl(x.Ticks, TimeSpan.TicksPerMillisecond),
            "microsecond" => Fl(y.Ticks, 10) - Fl(x.Ticks, 10),
            "nanosecond" => (y.Ticks - x.Ticks) * 100,
            _ => 0
        };
        return r;
    }

    static object DatePart(string part, object d)
    {
        if (d == null) return null;
        if (!Conv.TryGetDateTime(d, out var dt, out var off)) throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
        // weekday always counts Sunday as 1 and week always starts weeks on Sunday, as under SQL
        // Server's default SET DATEFIRST 7; SQL Server shifts both when DATEFIRST is changed,
        // which this stub ignores.
        return Norm(part) switch
        {
            "year" => (long)dt.Year, "quarter" => (long)((dt.Month - 1) / 3 + 1), "month" => (long)dt.Month, "dayofyear" => (long)dt.DayOfYear,
            "day" => (long)dt.Day, "week" => (long)((dt.DayOfYear + (int)new DateTime(dt.Year, 1, 1).DayOfWeek - 1) / 7 + 1),
            "weekday" => (long)dt.DayOfWeek + 1, "hour" => (long)dt.Hour, "minute" => (long)dt.Minute, "second" => (long)dt.Second,
            "millisecond" => (long)dt.Millisecond, "microsecond" => dt.Ticks % TimeSpan.TicksPerSecond / 10, "nanosecond" => dt.Ticks % TimeSpan.TicksPerSecond * 100,
            "tzoffset" => (long)(off ?? TimeSpan.Zero).TotalMinutes, "iso_week" => (long)ISOWeek.GetWeekOfYear(dt), _ => 0L
        };
    }

    static object DtAdd(object a, SqlType ta, object b, SqlType tb, SqlType rt, long sign)
    {
        if (a == null || b == null) return null;
        double Days(object v, SqlType t)
        {
            if (v is long l) return l;
            if (v is double d) return d;
            if (Conv.TryGetDateTime(v, out var dt, out _)) return (dt - Conv.Base1900).TotalDays;
            return D(v);
        }
        TimeSpan? off = null;
        if (ta?.IsDateLike == true && Conv.TryGetDateTime(a, out _, out var oa)) off = oa;
        var days = Days(a, ta) + sign * Days(b, tb);
        var res = Conv.Base1900.AddTicks((long)Math.Round(days * TimeSpan.TicksPerDay));
        if (rt?.Kind == K.DateTimeOffset) return Conv.DtoText(new DateTimeOffset(res, off ?? TimeSpan.Zero));
        if (rt?.Kind == K.Time) return Conv.TimeText(res.TimeOfDay);
        return Conv.Convert2(Conv.DtText(res), null, rt ?? SqlType.DateTime);
    }

    static object Format(object v, string fmt, string culture, SqlType src)
    {
        if (v == null || fmt == null) return null;
        CultureInfo ci;
        try { ci = string.IsNullOrEmpty(culture) ? CultureInfo.GetCultureInfo("en-US") : CultureInfo.GetCultureInfo(culture); } catch { return null; }
        try
        {
            if ((src == null || src.IsDateLike) && v is string str && Conv.TryGetDateTime(str, out var dt, out var off))
            {
                if (src?.Kind == K.Time) return new DateTime(dt.TimeOfDay.Ticks).ToString(fmt, ci);
                return off != null ? new DateTimeOffset(dt, off.Value).ToString(fmt, ci) : dt.ToString(fmt, ci);
            }
            return v switch
            {
                long l => l.ToString(fmt, ci),
                double d => src?.Kind is K.Decimal or K.Money ? ((decimal)d).ToString(fmt, ci) : d.ToString(fmt, ci),
                _ => null
            };
        }
        catch (FormatException) { return null; }
    }

    static object ObjectId(Session s, string name, string type, string curDb)
    {
        if (name == null) return null;
        var parts = Session.SplitName(name);
        var n = parts[^1].Trim();
        if (n.StartsWith('#')) return s.GetTemp(n) != null ? (object)(long)Engine.ObjectId("tempdb", n) : null;
        var db = parts.Length >= 3 && parts[0].Length > 0 ? s.E.GetDb(parts[0]) : s.E.GetDb(curDb);
        if (db == null) return null;
        var cat = s.Catalog(db);
        char kind;
        if (cat.Table(n) != null) kind = 'U';
        else if (cat.Module(n) is ModuleDef m) kind = m.Kind;
        else return null;
        if (!string.IsNullOrWhiteSpace(type))
        {
            var tt = type.Trim().ToUpperInvariant();
            bool ok = tt switch { "U" => kind == 'U', "P" or "PC" => kind == 'P', "V" => kind == 'V', "FN" or "IF" or "TF" or "FS" => kind == 'F', _ => false };
            if (!ok) return null;
        }
        return (long)Engine.ObjectId(db.Name, cat.Table(n)?.Name ?? cat.Module(n).Name);
    }
}
