// Stand-in for Microsoft SQL Server (not available here): the TDS 7.4 listener, written from the public
// MS-TDS specification: packets, PRELOGIN (no encryption), LOGIN7, SQL batches, RPC, transaction manager
// requests, bulk load and attention.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Writes response tokens for one request.</summary>
public sealed class TokenWriter
{
    public readonly TdsBuf B = new();
    int _lastDonePos = -1;
    public bool ErrorSeen;

    public void ColMetadata(IReadOnlyList<OutCol> cols)
    {
        B.U8(0x81); B.U16(cols.Count);
        foreach (var c in cols)
        {
            B.U32(0); // user type
            // Every column is marked nullable, with updateability unknown, in this stub, unlike
            // SQL Server, which reports each column's real nullability and updateability.
            int flags = 0x01 | 0x08 | (c.Identity ? 0x10 : 0); // nullable, updateable unknown, identity
            B.U16(flags);
            TdsCodec.WriteTypeInfo(B, c.Type);
            B.BVarChar(c.Name ?? "");
        }
    }

    public void Row(IReadOnlyList<OutCol> cols, object[] row)
    {
        B.U8(0xD1);
        for (int i = 0; i < cols.Count; i++) TdsCodec.WriteValue(B, cols[i].Type, i < row.Length ? row[i] : null);
    }

    public const int DONE_MORE = 0x1, DONE_ERROR = 0x2, DONE_INXACT = 0x4, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
    public const int CMD_SELECT = 0xC1, CMD_INSERT = 0xC3, CMD_DELETE = 0xC4, CMD_UPDATE = 0xC5, CMD_EXEC = 0xE0;

    public void Done(byte token, int status, int curCmd, long count)
    {
        if (ErrorSeen) { status |= DONE_ERROR; ErrorSeen = false; }
        _lastDonePos = B.Len;
        B.U8(token); B.U16(status); B.U16(curCmd); B.I64(count);
    }

    /// <summary>Clears the MORE bit of the last DONE token, or adds a final DONE.</summary>
    public void FinishBatch()
    {
        if (ErrorSeen || _lastDonePos < 0 || B.GetByte(_lastDonePos) != 0xFD || _lastDonePos + 13 != B.Len)
        {
            Done(0xFD, 0, 0, 0);
        }
        int st = B.GetByte(_lastDonePos + 1) & ~DONE_MORE;
        B.SetByte(_lastDonePos + 1, (byte)st);
    }

    public void Message(bool error, int number, byte state, byte cls, string msg, string proc, int line)
    {
        var t = new TdsBuf();
        // The server name in every message is the fixed text STANDIN, rather than the instance
        // name that SQL Server reports.
        t.I32(number); t.U8(state); t.U8(cls); t.UsVarChar(msg); t.BVarChar("STANDIN"); t.BVarChar(proc ?? ""); t.I32(line);
        B.U8(error ? 0xAA : 0xAB); B.U16(t.Len); B.Bytes(t.Span);
        if (error) ErrorSeen = true;
    }

    public void EnvString(byte type, string newV, string oldV)
    {
        var t = new TdsBuf(); t.U8(type); t.BVarChar(newV); t.BVarChar(oldV);
        B.U8(0xE3); B.U16(t.Len); B.Bytes(t.Span);
    }

    public void EnvBytes(byte type, byte[] newV, byte[] oldV)
    {
        var t = new TdsBuf(); t.U8(type);
        t.U8(newV?.Length ?? 0); if (newV != null) t.Bytes(newV);
        t.U8(oldV?.Length ?? 0); if (oldV != null) t.Bytes(oldV);
        B.U8(0xE3); B.U16(t.Len); B.Bytes(t.Span);
    }

    public void ReturnStatus(int v) { B.U8(0x79); B.I32(v); }

    public void ReturnValue(int ordinal, string name, SqlType type, object value)
    {
        B.U8(0xAC); B.U16(ordinal); B.BVarChar(name); B.U8(0x01); B.U32(0); B.U16(0x01);
        TdsCodec.WriteTypeInfo(B, type); TdsCodec.WriteValue(B, type, value);
    }
}

public sealed class RpcParam { public string Name; public bool Output; public SqlType Type; public object Value; public bool IsDefault; }
public sealed class RpcCall { public string ProcName; public int ProcId; public List<RpcParam> Params = new(); }

public sealed class TdsConnection
{
    readonly Socket _sock;
    readonly NetworkStream _ns;
    readonly Engine _engine;
    int _packetSize = 4096;
    byte _packetId;
    Session _session;

    public TdsConnection(Socket s, Engine e) { _sock = s; _ns = new NetworkStream(s, true); _engine = e; }

    bool ReadExact(byte[] buf, int n)
    {
        int off = 0;
        while (off < n) { int r = _ns.Read(buf, off, n - off); if (r <= 0) return false; off += r; }
        return true;
    }

    /// <summary>Reads one whole message. Returns false when the client went away.</summary>
    bool ReadMessage(out byte type, out byte firstStatus, out byte[] payload)
    {
        type = 0; firstStatus = 0; payload = null;
        var ms = new MemoryStream();
        var hdr = new byte[8];
        bool first = true;
        while (true)
        {
            if (!ReadExact(hdr, 8)) return false;
            int len = BinaryPrimitives.ReadUInt16BigEndian(hdr.AsSpan(2));
            var body = new byte[Math.Max(0, len - 8)];
            if (!ReadExact(body, body.Length)) return false;
            if (first) { type = hdr[0]; firstStatus = hdr[1]; first = false; }
            ms.Write(body);
            if ((hdr[1] & 0x01) != 0) break;
        }
        payload = ms.ToArray();
        return true;
    }

    void Send(byte type, ReadOnlySpan<byte> data)
    {
        int max = _packetSize - 8;
        int off = 0;
        var pkt = new byte[_packetSize];
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(4), (ushort)(_session?.Spid ?? 0));
            pkt[6] = ++_packetId; pkt[7] = 0;
            data.Slice(off, n).CopyTo(pkt.AsSpan(8));
            _ns.Write(pkt, 0, n + 8);
            off += n;
        } while (off < data.Length);
        _ns.Flush();
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out var type, out var status, out var payload))
            {
                var tw = new TokenWriter();
                switch (type)
                {
                    case 0x12: SendPrelogin(); continue;
                    case 0x10: if (!Login(payload, tw)) { Send(4, tw.B.Span); return; } break;
                    // An attention gets only a DONE with the attention bit here. Nothing is
                    // cancelled, because the previous request has already finished by the time
                    // this loop reads the next message, whereas SQL Server stops the running
                    // batch.
                    case 0x06: tw.Done(0xFD, TokenWriter.DONE_ATTN, 0, 0); break;
                    default:
                        if (_session == null) return;
                        if ((status & 0x18) != 0)
                        {
                            _session.ResetConnection((status & 0x10) != 0);
                            tw.EnvBytes(18, null, null);
                        }
                        _session.Out = tw;
                        try { Dispatch(type, payload, tw); }
                        finally { _session.Out = null; }
                        break;
                }
                Send(4, tw.B.Span);
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (Exception ex) { Console.Error.WriteLine("connection error: " + ex); }
        finally
        {
            try { _session?.Dispose(); } catch { }
            try { _ns.Dispose(); } catch { }
        }
    }

    void Dispatch(byte type, byte[] payload, TokenWriter tw)
    {
        var r = new TdsReader(payload);
        switch (type)
        {
            case 0x01: // SQL batch
                {
                    SkipAllHeaders(r);
                    string sql = Encoding.Unicode.GetString(payload, r.Pos, payload.Length - r.Pos);
                    _session.RunBatch(sql);
                    tw.FinishBatch();
                    break;
                }
            case 0x03: // RPC
                {
                    SkipAllHeaders(r);
                    var calls = new List<RpcCall>();
                    while (r.Remaining > 0)
                    {
                        calls.Add(ReadRpc(r));
                        if (r.Remaining > 0) { byte sep = r.U8(); if (sep != 0xFF && sep != 0xFE && sep != 0x80) r.Pos--; }
                    }
                    for (int i = 0; i < calls.Count; i++) _session.RunRpc(calls[i], i == calls.Count - 1);
                    break;
                }
            case 0x0E: // transaction manager
                {
                    SkipAllHeaders(r);
                    int req = r.U16();
                    _session.TransactionManager(req, r);
                    tw.Done(0xFD, 0, 0, 0);
                    break;
                }
            case 0x07: // bulk load
                _session.BulkLoad(r);
                tw.FinishBatch();
                break;
            default:
                tw.Message(true, 8016, 1, 16, $"Unsupported TDS message type {type}.", "", 1);
                tw.Done(0xFD, TokenWriter.DONE_ERROR, 0, 0);
                break;
        }
    }

    static void SkipAllHeaders(TdsReader r)
    {
        if (r.Remaining < 4) return;
        int total = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(r.Bytes(4)));
        r.Pos += total - 4;
    }

    static RpcCall ReadRpc(TdsReader r)
    {
        var call = new RpcCall();
        int nameLen = r.U16();
        if (nameLen == 0xFFFF) { call.ProcId = r.U16(); call.ProcName = call.ProcId switch { 10 => "sp_executesql", 11 => "sp_prepare", 12 => "sp_execute", 13 => "sp_prepexec", 15 => "sp_unprepare", _ => "sp_" + call.ProcId }; }
        else call.ProcName = r.Ucs2(nameLen);
        r.U16(); // option flags
        while (r.Remaining > 0)
        {
            byte peek = r.U8(); r.Pos--;
            if (peek == 0xFF || peek == 0xFE || peek == 0x80) break;
            var p = new RpcParam { Name = r.BVarChar() };
            byte st = r.U8();
            p.Output = (st & 0x01) != 0;
            p.IsDefault = (st & 0x02) != 0;
            var w = TdsCodec.ReadTypeInfo(r);
            p.Type = w.Type;
            p.Value = TdsCodec.ReadRpcValue(r, w);
            call.Params.Add(p);
        }
        return call;
    }

    void SendPrelogin()
    {
        // options: VERSION, ENCRYPTION, INSTOPT, THREADID, MARS, terminator
        var opts = new List<(byte id, byte[] data)>
        {
            (0, new byte[] { 16, 0, 0x10, 0x00, 0, 0 }),
            (1, new byte[] { 2 }), // ENCRYPT_NOT_SUP
            (2, new byte[] { 0 }),
            (3, Array.Empty<byte>()),
            (4, new byte[] { 0 }),
        };
        // The reply always refuses encryption, so no TLS is negotiated, unlike SQL Server, which
        // can encrypt the login or the whole session.
        var b = new TdsBuf();
        int offset = opts.Count * 5 + 1;
        foreach (var (id, data) in opts) { b.U8(id); b.U16BE(offset); b.U16BE(data.Length); offset += data.Length; }
        b.U8(0xFF);
        foreach (var (_, data) in opts) b.Bytes(data);
        Send(4, b.Span);
    }

    bool Login(byte[] p, TokenWriter tw)
    {
        var r = new TdsReader(p);
        int packetSize = BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(8));
        byte optFlags3 = p[27];
        string Str(int at) { int off = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at)); int len = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at + 2)); return len == 0 ? "" : Encoding.Unicode.GetString(p, off, len * 2); }
        string user = Str(40), app = Str(48), db = Str(68);
        if (string.IsNullOrEmpty(db)) db = "master";
        // Only the database name decides whether the login succeeds. The password is never read,
        // unlike SQL Server, which authenticates the user.
        var dbi = _engine.GetDb(db);
        if (dbi == null)
        {
            tw.Message(true, 4060, 1, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.", "", 1);
            tw.Message(true, 18456, 1, 14, $"Login failed for user '{user}'.", "", 1);
            tw.Done(0xFD, TokenWriter.DONE_ERROR, 0, 0);
            return false;
        }
        if (packetSize >= 512 && packetSize <= 32767) _packetSize = packetSize; else if (packetSize > 32767) _packetSize = 32767;
        _session = new Session(_engine, dbi, user, app);
        tw.EnvString(1, dbi.Name, "master");
        tw.Message(false, 5701, 2, 0, $"Changed database context to '{dbi.Name}'.", "", 1);
        tw.EnvBytes(7, TdsCodec.Collation, null);
        tw.EnvString(2, "us_english", "");
        tw.Message(false, 5703, 1, 0, "Changed language setting to us_english.", "", 1);
        // LOGINACK
        var la = new TdsBuf();
        la.U8(1); la.U8(0x74); la.U8(0x00); la.U8(0x00); la.U8(0x04);
        la.BVarChar("Microsoft SQL Server"); la.U8(16); la.U8(0); la.U8(0x10); la.U8(0x00);
        tw.B.U8(0xAD); tw.B.U16(la.Len); tw.B.Bytes(la.Span);
        tw.EnvString(4, _packetSize.ToString(), "4096");
        if ((optFlags3 & 0x10) != 0) { tw.B.U8(0xAE); tw.B.U8(0xFF); }
        tw.Done(0xFD, 0, 0, 0);
        return true;
    }
}

public sealed class TdsListener
{
    readonly Engine _engine; readonly int _port;
    public TdsListener(Engine e, int port) { _engine = e; _port = port; }

    public void Run()
    {
        // Only the loopback address is bound here, while SQL Server listens on the addresses it is
        // configured for.
        var l = new TcpListener(IPAddress.Loopback, _port);
        l.Start(64);
        Console.WriteLine($"listening on 127.0.0.1:{_port}");
        Console.Out.Flush();
        while (true)
        {
            var s = l.AcceptSocket();
            s.NoDelay = true;
            var t = new Thread(() => new TdsConnection(s, _engine).Run()) { IsBackground = true, Name = "tds" };
            t.Start();
        }
    }
}
