// Stand-in for the PrireDor relay on the 3CX server (not available here): the in-memory phone system
// (directory, presence, queue log-ins and live calls) and the PrireDor.Models objects built from it.
using System.Security.Cryptography;
using System.Text;
using PrireDor.Models.DTO;
using PrireDor.Models.TcxClones;

namespace PrireDor.RelayStandIn;

/// <summary>
/// The phone system the stand-in serves. Every public member takes <see cref="Sync"/>; the control
/// operations in <see cref="CallControl"/> hold it while they change the state and build event payloads.
/// </summary>
public sealed class PhoneSystem
{
    public object Sync { get; } = new();
    public PhoneSystemData Data { get; }
    internal List<CallState> Calls { get; } = new();
    int nextCallId = 1000;
    int nextConnectionId = 5000;

    public PhoneSystem(PhoneSystemData data) => Data = data;

    // ---------------------------------------------------------------- look-ups (callers hold Sync or are read-only)

    internal ExtensionData? FindExtension(string? number) =>
        Data.Extensions.FirstOrDefault(e => e.Number == number?.Trim());

    internal QueueData? FindQueue(string? number) =>
        Data.Queues.FirstOrDefault(q => q.Number == number?.Trim());

    internal GroupData? FindGroup(int id) => Data.Groups.FirstOrDefault(g => g.Id == id);

    internal int NewCallId() => ++nextCallId;
    internal int NewConnectionId() => ++nextConnectionId;

    /// <summary>True while the extension has a leg that is talking (Connected, Hold or Held).</summary>
    internal bool IsInCall(string number) =>
        Calls.SelectMany(c => c.Legs).Any(l => l.Dn == number &&
            l.Status is ConnectionStatus.Connected or ConnectionStatus.Hold or ConnectionStatus.Held);

    internal bool HasAnyLeg(string number) => Calls.SelectMany(c => c.Legs).Any(l => l.Dn == number);

    // ---------------------------------------------------------------- REST answers

    public Parameter? GetParameter(string name)
    {
        lock (Sync)
        {
            var p = Data.Parameters.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return p == null ? null : new Parameter { Name = p.Name, Value = p.Value, Description = p.Description, Type = ParameterType.String };
        }
    }

    public List<Extension> GetExtensions(int depth)
    {
        // The list leaves the PIN and password out; GetExtensionByNumber gives them (obfuscated).
        lock (Sync) return Data.Extensions.Select(e => ToExtension(e, depth, withSecrets: false)).ToList();
    }

    /// <summary>One extension as GetExtensionByNumber answers it: VMPIN and AuthPassword obfuscated.</summary>
    public Extension? GetExtension(string number)
    {
        lock (Sync)
        {
            var e = FindExtension(number);
            return e == null ? null : ToExtension(e, 2, withSecrets: true);
        }
    }

    public List<Group> GetGroups(int depth)
    {
        lock (Sync) return Data.Groups.Select(g => ToGroup(g, depth)).ToList();
    }

    public List<Group> GetMyGroups(string ext, bool managerOnly, int depth)
    {
        lock (Sync)
        {
            return Data.Groups
                .Where(g => managerOnly ? g.Managers.Contains(ext) : g.Members.Contains(ext) || g.Managers.Contains(ext))
                .Select(g => ToGroup(g, depth)).ToList();
        }
    }

    public List<Queue> GetQueues(int depth)
    {
        lock (Sync) return Data.Queues.Select(q => ToQueue(q, depth)).ToList();
    }

    public Queue? GetQueue(string number, int depth)
    {
        lock (Sync)
        {
            var q = FindQueue(number);
            return q == null ? null : ToQueue(q, depth);
        }
    }

    public bool? IsSysAdmin(string ext)
    {
        lock (Sync)
        {
            var e = FindExtension(ext);
            return e == null ? null : e.Role is "system_admins" or "system_owners";
        }
    }

    /// <summary>"web" checks the web password, "pin"/"vmpin"/"voicemail" the voicemail PIN.</summary>
    public bool ValidatePassword(string user, string password, string type)
    {
        lock (Sync)
        {
            var e = FindExtension(user);
            if (e == null) return false;
            string? expected = type.ToLowerInvariant() switch
            {
                "web" => e.WebPassword,
                "pin" or "vmpin" or "voicemail" => e.VmPin,
                _ => null
            };
            return !string.IsNullOrEmpty(expected) &&
                   CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(expected), Encoding.UTF8.GetBytes(password));
        }
    }

    /// <summary>A status line in the form the wallboard parses ("IsInCall: True|False").</summary>
    public string? GetCurrentUserStatus(string ext)
    {
        lock (Sync)
        {
            var e = FindExtension(ext);
            if (e == null) return null;
            int legs = Calls.SelectMany(c => c.Legs).Count(l => l.Dn == e.Number);
            return $"Extension: {e.Number}, Name: {e.FirstName} {e.LastName}, Profile: {e.Presence}, " +
                   $"DND: {e.Presence == "Out of office"}, IsRegistered: {e.IsRegistered}, " +
                   $"IsInCall: {IsInCall(e.Number)}, ActiveConnections: {legs}";
        }
    }

    /// <summary>Live connections, of one number or of all (number null); status null = no filter.</summary>
    public List<ActiveConnection> GetConnections(string? number, ConnectionStatus? status, int depth)
    {
        lock (Sync)
        {
            var list = new List<ActiveConnection>();
            foreach (var call in Calls)
                foreach (var leg in call.Legs)
                    if ((number == null || leg.Dn == number) && (status == null || leg.Status == status))
                        list.Add(ToConnection(call, leg, depth > 0));
            return list;
        }
    }

    // ---------------------------------------------------------------- model objects

    internal static DN Dn(string number, string typeName) => new() { Number = number, ActualTypeName = typeName, IsRegistered = true };

    internal DN DnOf(string number)
    {
        if (FindQueue(number) != null) return Dn(number, "Queue");
        if (FindExtension(number) != null) return Dn(number, "Extension");
        return Dn(number, "ExternalLine");
    }

    internal FwdProfile Profile(ExtensionData e) => new()
    {
        Name = e.Presence,
        DisplayName = DisplayNameOf(e.Presence),
        CustomName = e.Presence.StartsWith("Custom", StringComparison.Ordinal) ? DisplayNameOf(e.Presence) : null,
        CustomMessage = e.PresenceMessage,
        NoAnswerTimeout = 20
    };

    string DisplayNameOf(string profile) => profile switch
    {
        "Custom 1" => Data.Parameters.FirstOrDefault(p => p.Name == "CUSTOM1NAME")?.Value ?? profile,
        "Custom 2" => Data.Parameters.FirstOrDefault(p => p.Name == "CUSTOM2NAME")?.Value ?? profile,
        _ => profile
    };

    /// <summary>
    /// An extension at the given clone depth: its own fields always; its groups, group memberships and
    /// queue memberships from depth 1 (their own nested objects reduced to numbers and names).
    /// </summary>
    internal Extension ToExtension(ExtensionData e, int depth, bool withSecrets)
    {
        var x = new Extension
        {
            ActualTypeName = "Extension",
            Number = e.Number,
            FirstName = e.FirstName,
            LastName = e.LastName,
            EmailAddress = e.Email,
            AuthID = e.AuthId,
            Role = e.Role,
            IsRegistered = e.IsRegistered,
            CurrentProfile = Profile(e),
            AuthPassword = withSecrets ? Obfuscator.Obfuscate(e.WebPassword) : null,
            VMPIN = withSecrets ? Obfuscator.Obfuscate(e.VmPin) : null,
        };
        if (depth >= 1)
        {
            var groups = Data.Groups.Where(g => g.Members.Contains(e.Number) || g.Managers.Contains(e.Number)).ToList();
            x.Groups = groups.Select(g => ToGroup(g, 0)).ToList();
            x.GroupMembers = groups.Select(g => new GroupMember
            {
                DN = Dn(e.Number, "Extension"),
                Group = ToGroup(g, 0),
                RoleTag = g.Managers.Contains(e.Number) ? "managers" : "users"
            }).ToList();
            x.QueueMembership = Data.Queues
                .SelectMany(q => q.Agents.Where(a => a.Number == e.Number).Select(a => ToQueueAgent(q, a, queueSide: false)))
                .ToList();
        }
        return x;
    }

    /// <summary>A group: its own fields always; members (number, role tag) from depth 1, as full extensions from depth 2.</summary>
    internal Group ToGroup(GroupData g, int depth)
    {
        var x = new Group
        {
            Id = g.Id,
            Number = g.Number,
            Name = g.Name,
            RoleTags = new[] { "users", "managers" }
        };
        if (depth >= 1)
        {
            x.GroupMembers = g.Members.Select(n => (n, "users"))
                .Concat(g.Managers.Select(n => (n, "managers")))
                .Select(m => new GroupMember
                {
                    DN = depth >= 2 && FindExtension(m.n) is { } ext ? ToExtension(ext, 0, withSecrets: false) : Dn(m.n, "Extension"),
                    RoleTag = m.Item2
                }).ToList();
        }
        return x;
    }

    /// <summary>A queue: its own fields always; its group and agents from depth 1.</summary>
    internal Queue ToQueue(QueueData q, int depth)
    {
        var x = new Queue
        {
            ActualTypeName = "Queue",
            Number = q.Number,
            Name = q.Name,
            IsRegistered = true,
            RingTimeout = q.RingTimeout,
            MasterTimeout = q.MasterTimeout,
            PollingStrategy = Enum.TryParse<Queue.PollingStrategyType>(q.PollingStrategy, true, out var ps) ? ps : Queue.PollingStrategyType.RingAll
        };
        if (depth >= 1)
        {
            x.Groups = q.Group is int gid && FindGroup(gid) is { } g ? new List<Group> { ToGroup(g, 0) } : new List<Group>();
            x.QueueAgents = q.Agents.Select(a => ToQueueAgent(q, a, queueSide: true)).ToList();
            x.Members = q.Agents.Select(a => Dn(a.Number, "Extension")).ToList();
        }
        return x;
    }

    QueueAgent ToQueueAgent(QueueData q, QueueAgentData a, bool queueSide) => new()
    {
        DN = Dn(a.Number, "Extension"),
        // Seen from an extension, the queue is named (number, name); seen from the queue it is left out.
        Queue = queueSide ? null : new Queue { ActualTypeName = "Queue", Number = q.Number, Name = q.Name },
        QueueStatus = a.LoggedIn ? QueueStatusType.LoggedIn : QueueStatusType.LoggedOut,
        SkillGroup = a.SkillGroup
    };

    internal ActiveConnection ToConnection(CallState call, Leg leg, bool withOthers) => new()
    {
        ID = leg.Id,
        CallID = call.CallId,
        CallConnectionID = leg.LegNo,
        DN = Dn(leg.Dn, leg.DnType),
        InternalParty = leg.InternalParty == null ? null : DnOf(leg.InternalParty),
        OriginatedBy = leg.OriginatedBy == null ? null : DnOf(leg.OriginatedBy),
        ExternalParty = leg.ExternalParty,
        DialedNumber = leg.DialedNumber,
        HistoryIDOfTheCall = call.HistoryId,
        IsInbound = leg.IsInbound,
        IsOutbound = leg.IsOutbound,
        Status = leg.Status,
        AttachedData = new Dictionary<string, string>(leg.AttachedData),
        OtherCallParties = withOthers
            ? call.Legs.Where(o => o != leg).Select(o => ToConnection(call, o, false)).ToList()
            : new List<ActiveConnection>()
    };

    internal static QueueLoginStatus LoginStatus(QueueData q, QueueAgentData a) =>
        new() { QueueNumber = q.Number, ExtensionNumber = a.Number, IsLoggedIn = a.LoggedIn };
}

/// <summary>A call: one or more legs (connections), each one DN's view of the call.</summary>
internal sealed class CallState
{
    public int CallId { get; init; }
    public string HistoryId { get; init; } = "";
    public string From { get; init; } = "";
    public string To { get; init; } = "";
    public string Kind { get; init; } = "";   // queue, inbound, outbound, internal
    public DateTime StartedUtc { get; init; }
    public DateTime? AnsweredUtc { get; set; }
    public int NextLegNo { get; set; } = 1;
    public List<Leg> Legs { get; } = new();
}

internal sealed class Leg
{
    public int Id { get; init; }
    public int LegNo { get; init; }
    public string Dn { get; init; } = "";
    public string DnType { get; init; } = "Extension";
    public ConnectionStatus Status { get; set; }
    public string ExternalParty { get; init; } = "";
    public string DialedNumber { get; init; } = "";
    public bool IsInbound { get; init; }
    public bool IsOutbound { get; init; }
    public string? OriginatedBy { get; init; }
    public string? InternalParty { get; set; }
    public Dictionary<string, string> AttachedData { get; } = new();
}

/// <summary>
/// The inverse of the client's DeObfuscate (strip the last 6 characters, Base64-decode as UTF-8,
/// reverse the characters): reverse, Base64-encode, append 6 arbitrary characters.
/// </summary>
public static class Obfuscator
{
    const string Filler = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";

    public static string? Obfuscate(string? clear)
    {
        if (string.IsNullOrEmpty(clear)) return clear;
        var chars = clear.ToCharArray();
        Array.Reverse(chars);
        var b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(new string(chars)));
        var tail = new char[6];
        for (int i = 0; i < tail.Length; i++) tail[i] = Filler[RandomNumberGenerator.GetInt32(Filler.Length)];
        return b64 + new string(tail);
    }
}
