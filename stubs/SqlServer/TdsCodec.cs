// Stand-in for Microsoft SQL Server (not available here): TDS 7.4 byte-level encoding, written from the
// public MS-TDS specification: the token buffer, TYPE_INFO and value encoding in both directions.
using System.Buffers.Binary;
using System.Text;

namespace SqlServerStandIn;

/// <summary>A growing little-endian buffer for TDS tokens.</summary>
public sealed class TdsBuf
{
    byte[] _b = new byte[4096];
    public int Len;
    void Need(int n) { if (Len + n > _b.Length) Array.Resize(ref _b, Math.Max(_b.Length * 2, Len + n)); }
    public void U8(int v) { Need(1); _b[Len++] = (byte)v; }
    public void U16(int v) { Need(2); BinaryPrimitives.WriteUInt16LittleEndian(_b.AsSpan(Len), (ushort)v); Len += 2; }
    public void U16BE(int v) { Need(2); BinaryPrimitives.WriteUInt16BigEndian(_b.AsSpan(Len), (ushort)v); Len += 2; }
    public void I32(int v) { Need(4); BinaryPrimitives.WriteInt32LittleEndian(_b.AsSpan(Len), v); Len += 4; }
    public void U32(uint v) { Need(4); BinaryPrimitives.WriteUInt32LittleEndian(_b.AsSpan(Len), v); Len += 4; }
    public void I64(long v) { Need(8); BinaryPrimitives.WriteInt64LittleEndian(_b.AsSpan(Len), v); Len += 8; }
    public void U64(ulong v) { Need(8); BinaryPrimitives.WriteUInt64LittleEndian(_b.AsSpan(Len), v); Len += 8; }
    public void F64(double v) { I64(BitConverter.DoubleToInt64Bits(v)); }
    public void F32(float v) { I32(BitConverter.SingleToInt32Bits(v)); }
    public void Bytes(ReadOnlySpan<byte> s) { Need(s.Length); s.CopyTo(_b.AsSpan(Len)); Len += s.Length; }
    public void Ucs2(string s) { Bytes(Encoding.Unicode.GetBytes(s ?? "")); }
    public void BVarChar(string s) { s ??= ""; U8(s.Length); Ucs2(s); }
    public void UsVarChar(string s) { s ??= ""; U16(s.Length); Ucs2(s); }
    public void Set16(int pos, int v) { BinaryPrimitives.WriteUInt16LittleEndian(_b.AsSpan(pos), (ushort)v); }
    public void SetByte(int pos, byte v) { _b[pos] = v; }
    public byte GetByte(int pos) => _b[pos];
    public ReadOnlySpan<byte> Span => _b.AsSpan(0, Len);
    public void Clear() { Len = 0; }
}

/// <summary>Reads a TDS message payload.</summary>
public sealed class TdsReader
{
    readonly byte[] _b; public int Pos;
    public TdsReader(byte[] b, int pos = 0) { _b = b; Pos = pos; }
    public int Remaining => _b.Length - Pos;
    public byte U8() => _b[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(_b.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(_b.AsSpan(Pos)); Pos += 4; return v; }
    public uint U32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(_b.AsSpan(Pos)); Pos += 4; return v; }
    public long I64() { var v = BinaryPrimitives.ReadInt64LittleEndian(_b.AsSpan(Pos)); Pos += 8; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(_b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = _b.AsSpan(Pos, n).ToArray(); Pos += n; return r; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(_b, Pos, chars * 2); Pos += chars * 2; return s; }
    public string BVarChar() => Ucs2(U8());
    public string UsVarChar() => Ucs2(U16());
    public void Skip(int n) => Pos += n;
}

/// <summary>A TYPE_INFO as sent by a client (RPC parameter or bulk-load column).</summary>
public sealed class WireType
{
    public byte Tds; public int MaxLen; public byte Prec, Scale; public bool Plp; public SqlType Type; public bool Unicode;
}

public static class TdsCodec
{
    /// <summary>
    /// The collation is fixed for every database and column in this stub, unlike SQL Server, which
    /// reports the collation of the actual database or column.
    /// </summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

    static int DecLen(int p) => p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17;
    static int TimeLen(int s) => s <= 2 ? 3 : s <= 4 ? 4 : 5;

    /// <summary>What the stand-in sends for a column of this type (types the client reads the same way are merged).</summary>
    public static SqlType WireOf(SqlType t)
    {
        // sql_variant and unknown types go out as nvarchar(max) in this stub, unlike SQL Server,
        // which sends sql_variant with its own type code and a base type per value.
        if (t == null || t.Kind == K.Unknown || t.Kind == K.Variant) return SqlType.NVarCharMax;
        return t;
    }

    public static void WriteTypeInfo(TdsBuf b, SqlType t)
    {
        t = WireOf(t);
        switch (t.Kind)
        {
            case K.TinyInt: b.U8(0x26); b.U8(1); break;
            case K.SmallInt: b.U8(0x26); b.U8(2); break;
            case K.Int: b.U8(0x26); b.U8(4); break;
            case K.BigInt: b.U8(0x26); b.U8(8); break;
            case K.Bit: b.U8(0x68); b.U8(1); break;
            case K.Float: b.U8(0x6D); b.U8(8); break;
            case K.Real: b.U8(0x6D); b.U8(4); break;
            case K.Decimal: b.U8(0x6A); b.U8(DecLen(t.Precision)); b.U8(t.Precision); b.U8(t.Scale); break;
            case K.Money: b.U8(0x6E); b.U8(8); break;
            case K.SmallMoney: b.U8(0x6E); b.U8(4); break;
            // smalldatetime is sent as an 8-byte datetime here, unlike SQL Server, which sends it
            // as a 4-byte datetimen.
            case K.DateTime: case K.SmallDateTime: b.U8(0x6F); b.U8(8); break;
            case K.Date: b.U8(0x28); break;
            case K.Time: b.U8(0x29); b.U8(t.Scale); break;
            case K.DateTime2: b.U8(0x2A); b.U8(t.Scale); break;
            case K.DateTimeOffset: b.U8(0x2B); b.U8(t.Scale); break;
            case K.UniqueIdentifier: b.U8(0x24); b.U8(16); break;
            // binary and image both go out as varbinary here, with image as varbinary(max), unlike
            // SQL Server, which sends binary as fixed-length binary and image as the legacy image
            // type with text pointers.
            case K.VarBinary: case K.Binary: case K.Image:
                b.U8(0xA5); b.U16(t.Length < 0 || t.Length > 8000 ? 0xFFFF : Math.Max(1, t.Length)); break;
            // char, varchar and text are sent as nvarchar or nvarchar(max) in this stub, unlike
            // SQL Server, which keeps the single-byte char, varchar and text types with their
            // collation.
            default: // all strings go out as nvarchar
                b.U8(0xE7); b.U16(t.Length < 0 || t.Length > 4000 || t.Kind is K.NText or K.Text or K.Xml ? 0xFFFF : Math.Max(1, t.Length) * 2); b.Bytes(Collation); break;
        }
    }

    static bool IsPlp(SqlType t) => t.IsBinary ? (t.Length < 0 || t.Length > 8000) : (t.Length < 0 || t.Length > 4000 || t.Kind is K.NText or K.Text or K.Xml);

    public static void WriteValue(TdsBuf b, SqlType t, object v)
    {
        t = WireOf(t);
        if (v is DBNull) v = null;
        if (v != null && !(t.IsString || t.Kind == K.Unknown))
        {
            try { v = Conv.Convert2(v, null, t); } catch { v = null; }
        }
        switch (t.Kind)
        {
            case K.TinyInt: case K.SmallInt: case K.Int: case K.BigInt:
                {
                    int n = t.Kind switch { K.TinyInt => 1, K.SmallInt => 2, K.Int => 4, _ => 8 };
                    if (v == null) { b.U8(0); return; }
                    long l = Convert.ToInt64(v, Conv.Inv);
                    b.U8(n);
                    if (n == 1) b.U8((byte)l); else if (n == 2) b.U16((ushort)(short)l); else if (n == 4) b.I32((int)l); else b.I64(l);
                    return;
                }
            case K.Bit: if (v == null) b.U8(0); else { b.U8(1); b.U8(Convert.ToInt64(v, Conv.Inv) != 0 ? 1 : 0); } return;
            case K.Float: if (v == null) b.U8(0); else { b.U8(8); b.F64(Convert.ToDouble(v, Conv.Inv)); } return;
            case K.Real: if (v == null) b.U8(0); else { b.U8(4); b.F32((float)Convert.ToDouble(v, Conv.Inv)); } return;
            case K.Decimal:
                {
                    if (v == null) { b.U8(0); return; }
                    decimal m = Math.Round((decimal)Convert.ToDouble(v, Conv.Inv), t.Scale, MidpointRounding.AwayFromZero);
                    var scaled = System.Numerics.BigInteger.Abs(new System.Numerics.BigInteger(m * (decimal)Math.Pow(10, t.Scale)));
                    int len = DecLen(t.Precision);
                    b.U8(len); b.U8(m < 0 ? 0 : 1);
                    var bytes = scaled.ToByteArray(isUnsigned: true, isBigEndian: false);
                    var outb = new byte[len - 1]; Array.Copy(bytes, outb, Math.Min(bytes.Length, outb.Length));
                    b.Bytes(outb); return;
                }
            case K.Money: case K.SmallMoney:
                {
                    if (v == null) { b.U8(0); return; }
                    long cents = (long)Math.Round((decimal)Convert.ToDouble(v, Conv.Inv) * 10000m);
                    if (t.Kind == K.SmallMoney) { b.U8(4); b.I32((int)cents); }
                    else { b.U8(8); b.I32((int)(cents >> 32)); b.U32((uint)(cents & 0xFFFFFFFF)); }
                    return;
                }
            case K.DateTime: case K.SmallDateTime:
                {
                    if (v == null || !Conv.TryGetDateTime(v, out var dt, out _)) { b.U8(0); return; }
                    b.U8(8);
                    int days = (int)Math.Floor((dt.Date - Conv.Base1900).TotalDays);
                    uint ticks = (uint)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                    if (ticks >= 300u * 86400) { ticks = 0; days++; }
                    b.I32(days); b.U32(ticks); return;
                }
            case K.Date:
                {
                    if (v == null || !Conv.TryGetDateTime(v, out var dt, out _)) { b.U8(0); return; }
                    b.U8(3); WriteDays(b, dt); return;
                }
            case K.Time:
                {
                    if (v == null || !Conv.TryGetDateTime(v, out var dt, out _)) { b.U8(0); return; }
                    b.U8(TimeLen(t.Scale)); WriteTime(b, dt.TimeOfDay, t.Scale); return;
                }
            case K.DateTime2:
                {
                    if (v == null || !Conv.TryGetDateTime(v, out var dt, out _)) { b.U8(0); return; }
                    b.U8(TimeLen(t.Scale) + 3); WriteTime(b, dt.TimeOfDay, t.Scale); WriteDays(b, dt); return;
                }
            case K.DateTimeOffset:
                {
                    if (v == null || !Conv.TryGetDateTime(v, out var dt, out var off)) { b.U8(0); return; }
                    var o = off ?? TimeSpan.Zero;
                    var utc = dt - o;
                    b.U8(TimeLen(t.Scale) + 5); WriteTime(b, utc.TimeOfDay, t.Scale); WriteDays(b, utc); b.U16((ushort)(short)o.TotalMinutes); return;
                }
            case K.UniqueIdentifier:
                {
                    if (v == null || !Guid.TryParse(v.ToString(), out var g)) { b.U8(0); return; }
                    b.U8(16); b.Bytes(g.ToByteArray()); return;
                }
            case K.VarBinary: case K.Binary: case K.Image:
                {
                    byte[] data = v == null ? null : v as byte[] ?? (byte[])Conv.Convert2(v, null, SqlType.VarBinaryMax);
                    if (IsPlp(t)) WritePlp(b, data); else if (data == null) b.U16(0xFFFF); else { b.U16(data.Length); b.Bytes(data); }
                    return;
                }
            default:
                {
                    string s = v == null ? null : v as string ?? Conv.ValueText(v);
                    byte[] data = s == null ? null : Encoding.Unicode.GetBytes(s);
                    if (IsPlp(t)) WritePlp(b, data);
                    else if (data == null) b.U16(0xFFFF);
                    else { if (data.Length > t.Length * 2 && t.Length > 0) data = data.AsSpan(0, t.Length * 2).ToArray(); b.U16(data.Length); b.Bytes(data); }
                    return;
                }
        }
    }

    static void WritePlp(TdsBuf b, byte[] data)
    {
        if (data == null) { b.U64(ulong.MaxValue); return; }
        b.U64((ulong)data.Length);
        if (data.Length > 0) { b.U32((uint)data.Length); b.Bytes(data); }
        b.U32(0);
    }

    static void WriteDays(TdsBuf b, DateTime dt)
    {
        int days = (int)(dt.Date.Ticks / TimeSpan.TicksPerDay);
        b.U8(days & 0xFF); b.U8((days >> 8) & 0xFF); b.U8((days >> 16) & 0xFF);
    }

    static void WriteTime(TdsBuf b, TimeSpan t, int scale)
    {
        long units = t.Ticks / (long)Math.Pow(10, 7 - scale);
        int n = TimeLen(scale);
        for (int i = 0; i < n; i++) { b.U8((int)(units & 0xFF)); units >>= 8; }
    }

    // ---------------------------------------------------------------- reading what the client sends
    public static WireType ReadTypeInfo(TdsReader r, bool inColMetadata = false)
    {
        var w = new WireType { Tds = r.U8() };
        switch (w.Tds)
        {
            case 0x1F: w.Type = SqlType.Int; w.MaxLen = 0; break;
            case 0x30: w.MaxLen = 1; w.Type = SqlType.TinyInt; break;
            case 0x32: w.MaxLen = 1; w.Type = SqlType.Bit; break;
            case 0x34: w.MaxLen = 2; w.Type = SqlType.SmallInt; break;
            case 0x38: w.MaxLen = 4; w.Type = SqlType.Int; break;
            case 0x7F: w.MaxLen = 8; w.Type = SqlType.BigInt; break;
            case 0x3B: w.MaxLen = 4; w.Type = SqlType.Real; break;
            case 0x3E: w.MaxLen = 8; w.Type = SqlType.Float; break;
            case 0x3C: w.MaxLen = 8; w.Type = SqlType.Money; break;
            case 0x7A: w.MaxLen = 4; w.Type = new SqlType(K.SmallMoney); break;
            case 0x3D: w.MaxLen = 8; w.Type = SqlType.DateTime; break;
            case 0x3A: w.MaxLen = 4; w.Type = new SqlType(K.SmallDateTime); break;
            case 0x26: w.MaxLen = r.U8(); w.Type = w.MaxLen switch { 1 => SqlType.TinyInt, 2 => SqlType.SmallInt, 4 => SqlType.Int, _ => SqlType.BigInt }; break;
            case 0x68: w.MaxLen = r.U8(); w.Type = SqlType.Bit; break;
            case 0x6D: w.MaxLen = r.U8(); w.Type = w.MaxLen == 4 ? SqlType.Real : SqlType.Float; break;
            case 0x6E: w.MaxLen = r.U8(); w.Type = w.MaxLen == 4 ? new SqlType(K.SmallMoney) : SqlType.Money; break;
            case 0x6F: w.MaxLen = r.U8(); w.Type = w.MaxLen == 4 ? new SqlType(K.SmallDateTime) : SqlType.DateTime; break;
            case 0x24: w.MaxLen = r.U8(); w.Type = SqlType.Guid; break;
            case 0x6A: case 0x6C: case 0x37: case 0x3F: w.MaxLen = r.U8(); w.Prec = r.U8(); w.Scale = r.U8(); w.Type = SqlType.Decimal(w.Prec, w.Scale); break;
            case 0x28: w.Type = SqlType.Date; break;
            case 0x29: w.Scale = r.U8(); w.Type = new SqlType(K.Time, -2, 0, w.Scale); break;
            case 0x2A: w.Scale = r.U8(); w.Type = new SqlType(K.DateTime2, -2, 0, w.Scale); break;
            case 0x2B: w.Scale = r.U8(); w.Type = new SqlType(K.DateTimeOffset, -2, 0, w.Scale); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                {
                    w.MaxLen = r.U16(); r.Skip(5);
                    w.Unicode = w.Tds is 0xE7 or 0xEF;
                    w.Plp = w.MaxLen == 0xFFFF;
                    int chars = w.Plp ? -1 : (w.Unicode ? w.MaxLen / 2 : w.MaxLen);
                    w.Type = w.Unicode ? new SqlType(w.Tds == 0xEF ? K.NChar : K.NVarChar, chars) : new SqlType(w.Tds == 0xAF ? K.Char : K.VarChar, chars);
                    break;
                }
            case 0xA5: case 0xAD:
                w.MaxLen = r.U16(); w.Plp = w.MaxLen == 0xFFFF;
                w.Type = new SqlType(w.Tds == 0xAD ? K.Binary : K.VarBinary, w.Plp ? -1 : w.MaxLen); break;
            case 0x23: case 0x63: case 0x22:
                {
                    w.MaxLen = r.I32();
                    if (w.Tds != 0x22) r.Skip(5);
                    if (inColMetadata) { int parts = r.U8(); for (int i = 0; i < parts; i++) r.UsVarChar(); }
                    w.Unicode = w.Tds == 0x63;
                    w.Type = w.Tds == 0x22 ? new SqlType(K.Image, -1) : new SqlType(w.Tds == 0x63 ? K.NText : K.Text, -1);
                    break;
                }
            case 0xF1:
                {
                    int schema = r.U8();
                    if (schema != 0) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); }
                    w.Plp = true; w.Unicode = true; w.Type = new SqlType(K.Xml, -1); break;
                }
            // sql_variant, user-defined types, table-valued parameters and any other code not
            // listed above end in error 8016 in this stub, while SQL Server accepts them.
            default:
                throw new SqlError(8016, 16, $"The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Type 0x{w.Tds:X2} is not supported by this stand-in.");
        }
        return w;
    }

    static byte[] ReadPlp(TdsReader r)
    {
        ulong total = r.U64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true)
        {
            uint n = r.U32();
            if (n == 0) break;
            ms.Write(r.Bytes((int)n));
        }
        return ms.ToArray();
    }

    /// <summary>Reads a value and returns its SQLite storage form.</summary>
    public static object ReadValue(TdsReader r, WireType w)
    {
        switch (w.Tds)
        {
            case 0x1F: return null;
            case 0x30: return (long)r.U8();
            case 0x32: return r.U8() != 0 ? 1L : 0L;
            case 0x34: return (long)(short)r.U16();
            case 0x38: return (long)r.I32();
            case 0x7F: return r.I64();
            case 0x3B: return (double)BitConverter.Int32BitsToSingle(r.I32());
            case 0x3E: return BitConverter.Int64BitsToDouble(r.I64());
            case 0x3C: { long hi = r.I32(); long lo = r.U32(); return (double)(((hi << 32) | lo) / 10000m); }
            case 0x7A: return (double)(r.I32() / 10000m);
            case 0x3D: return ReadDateTime(r, 8);
            case 0x3A: return ReadDateTime(r, 4);
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    int n = r.U8();
                    if (n == 0) return null;
                    switch (w.Tds)
                    {
                        case 0x26: return n switch { 1 => (long)r.U8(), 2 => (long)(short)r.U16(), 4 => (long)r.I32(), _ => r.I64() };
                        case 0x68: return r.U8() != 0 ? 1L : 0L;
                        case 0x6D: return n == 4 ? (double)BitConverter.Int32BitsToSingle(r.I32()) : BitConverter.Int64BitsToDouble(r.I64());
                        case 0x6E: if (n == 4) return (double)(r.I32() / 10000m); { long hi = r.I32(); long lo = r.U32(); return (double)(((hi << 32) | lo) / 10000m); }
                        case 0x6F: return ReadDateTime(r, n);
                        default: return new Guid(r.Bytes(16)).ToString("D").ToUpperInvariant();
                    }
                }
            case 0x6A: case 0x6C: case 0x37: case 0x3F:
                {
                    int n = r.U8();
                    if (n == 0) return null;
                    int sign = r.U8();
                    var mag = new System.Numerics.BigInteger(r.Bytes(n - 1), isUnsigned: true, isBigEndian: false);
                    decimal d = (decimal)mag / (decimal)Math.Pow(10, w.Scale);
                    return (double)(sign == 0 ? -d : d);
                }
            case 0x28:
                {
                    int n = r.U8(); if (n == 0) return null;
                    return ReadDays(r).ToString("yyyy-MM-dd", Conv.Inv);
                }
            case 0x29: case 0x2A: case 0x2B:
                {
                    int n = r.U8(); if (n == 0) return null;
                    var t = ReadTime(r, w.Scale);
                    if (w.Tds == 0x29) return Conv.TimeText(t);
                    var d = ReadDays(r) + t;
                    if (w.Tds == 0x2A) return Conv.DtText(d);
                    var off = TimeSpan.FromMinutes((short)r.U16());
                    return Conv.DtoText(new DateTimeOffset(d + off, off));
                }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                {
                    byte[] data;
                    if (w.Plp) data = ReadPlp(r);
                    else { int n = r.U16(); data = n == 0xFFFF ? null : r.Bytes(n); }
                    if (data == null) return null;
                    return w.Unicode ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                }
            case 0xA5: case 0xAD:
                {
                    if (w.Plp) return ReadPlp(r);
                    int n = r.U16(); return n == 0xFFFF ? null : r.Bytes(n);
                }
            case 0x23: case 0x63: case 0x22:
                {
                    int ptr = r.U8();
                    if (ptr == 0) return null;
                    r.Skip(ptr); r.Skip(8);
                    int n = r.I32();
                    var data = r.Bytes(n);
                    return w.Tds == 0x22 ? data : w.Unicode ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                }
            case 0xF1:
                {
                    var data = ReadPlp(r);
                    if (data == null) return null;
                    return Encoding.Unicode.GetString(data);
                }
        }
        throw new SqlError(8016, 16, "Unsupported type in the request.");
    }

    /// <summary>Reads an RPC parameter value that uses the legacy (non-PLP) long length for text types.</summary>
    public static object ReadRpcValue(TdsReader r, WireType w)
    {
        if (w.Tds is 0x23 or 0x63 or 0x22)
        {
            int n = r.I32();
            if (n < 0) return null;
            var data = r.Bytes(n);
            return w.Tds == 0x22 ? data : w.Unicode ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
        }
        return ReadValue(r, w);
    }

    static string ReadDateTime(TdsReader r, int n)
    {
        if (n == 4)
        {
            int days = r.U16(); int mins = r.U16();
            return Conv.DtText(Conv.Base1900.AddDays(days).AddMinutes(mins));
        }
        int d = r.I32(); uint t = r.U32();
        return Conv.DtText(Conv.Base1900.AddDays(d).AddTicks((long)Math.Round(t * (TimeSpan.TicksPerSecond / 300.0) / 10000.0) * 10000));
    }

    static DateTime ReadDays(TdsReader r)
    {
        int days = r.U8() | (r.U8() << 8) | (r.U8() << 16);
        return new DateTime(days * TimeSpan.TicksPerDay);
    }

    static TimeSpan ReadTime(TdsReader r, int scale)
    {
        int n = TimeLen(scale); long v = 0;
        for (int i = 0; i < n; i++) v |= (long)r.U8() << (8 * i);
        return new TimeSpan(v * (long)Math.Pow(10, 7 - scale));
    }
}
