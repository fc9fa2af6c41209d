// Stand-in for the PrireDor relay on the 3CX server (not available here): what a person at a phone does
// (presence, queue log-in/out, calls), applied to the in-memory phone system, with the events 3CX raises.
using PrireDor.Models.Event;
using PrireDor.Models.TcxClones;

namespace PrireDor.RelayStandIn;

/// <summary>The outcome of a control operation: HTTP status, the JSON answer, and the events to raise.</summary>
public sealed record ControlResult(int Status, object Body, List<RelayEvent> Events)
{
    public static ControlResult Ok(object body, List<RelayEvent> events) => new(200, body, events);
    public static ControlResult Fail(int status, string error) => new(status, new { error }, new List<RelayEvent>());
}

/// <summary>
/// Control operations. One at a time (a gate), so that the events of one operation are all raised before
/// the next operation changes the state. Each step changes the state under the phone system's lock and
/// takes a snapshot of the connection for its event right then.
/// </summary>
public sealed class CallControl
{
    readonly PhoneSystem pbx;
    readonly RelayEvents events;
    readonly ExporterCopy exporter;
    readonly SemaphoreSlim gate = new(1, 1);

    public CallControl(PhoneSystem pbx, RelayEvents events, ExporterCopy exporter)
    {
        this.pbx = pbx;
        this.events = events;
        this.exporter = exporter;
    }

    /// <summary>Runs one operation and raises its events, in order, before the next operation starts.</summary>
    public async Task<ControlResult> RunAsync(Func<ControlResult> operation)
    {
        await gate.WaitAsync();
        try
        {
            ControlResult result;
            lock (pbx.Sync) result = operation();
            await events.RaiseAsync(result.Events);
            return result;
        }
        finally
        {
            gate.Release();
        }
    }

    // ---------------------------------------------------------------- presence

    public ControlResult SetPresence(string ext, string? profile, string? message)
    {
        var e = pbx.FindExtension(ext);
        if (e == null) return ControlResult.Fail(404, $"no extension {ext}");
        var canonical = pbx.Data.Profiles.FirstOrDefault(p => string.Equals(p, profile?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (canonical == null)
            return ControlResult.Fail(400, $"unknown profile '{profile}'; one of: {string.Join(", ", pbx.Data.Profiles)}");
        e.Presence = canonical;
        e.PresenceMessage = message ?? "";
        var list = new List<RelayEvent>
        {
            RelayEvent.Presence(e.Number, e.Presence, e.PresenceMessage),
            RelayEvent.Dn(TcxEventAction.UPDATE, pbx.ToExtension(e, 2, withSecrets: false))
        };
        return ControlResult.Ok(new { extension = e.Number, profile = e.Presence, message = e.PresenceMessage }, list);
    }

    // ---------------------------------------------------------------- queue log-in / log-out

    /// <summary>Logs an agent in or out of one queue (queue given) or of all its queues (queue null).</summary>
    public ControlResult SetQueueLogin(string ext, string? queue, bool loggedIn)
    {
        if (pbx.FindExtension(ext) == null) return ControlResult.Fail(404, $"no extension {ext}");
        var queues = queue == null ? pbx.Data.Queues : pbx.Data.Queues.Where(q => q.Number == queue).ToList();
        if (queue != null && queues.Count == 0) return ControlResult.Fail(404, $"no queue {queue}");
        var changed = new List<PrireDor.Models.DTO.QueueLoginStatus>();
        foreach (var q in queues)
            foreach (var a in q.Agents.Where(a => a.Number == ext))
            {
                a.LoggedIn = loggedIn;
                changed.Add(PhoneSystem.LoginStatus(q, a));
            }
        if (changed.Count == 0)
            return ControlResult.Fail(404, queue == null ? $"{ext} is an agent of no queue" : $"{ext} is not an agent of queue {queue}");
        return ControlResult.Ok(new { extension = ext, loggedIn, queues = changed.Select(c => c.QueueNumber) },
            new List<RelayEvent> { RelayEvent.QueueLogin(changed) });
    }

    // ---------------------------------------------------------------- groups and extensions (directory changes)

    public ControlResult UpdateGroup(int id, string? name, List<string>? members, List<string>? managers)
    {
        var g = pbx.FindGroup(id);
        if (g == null) return ControlResult.Fail(404, $"no group {id}");
        foreach (var n in (members ?? new()).Concat(managers ?? new()))
            if (pbx.FindExtension(n) == null) return ControlResult.Fail(400, $"no extension {n}");
        if (!string.IsNullOrWhiteSpace(name)) g.Name = name.Trim();
        if (members != null) g.Members = members.Distinct().ToList();
        if (managers != null) g.Managers = managers.Distinct().ToList();
        var group = pbx.ToGroup(g, 2);
        return ControlResult.Ok(group, new List<RelayEvent> { RelayEvent.Group(TcxEventAction.UPDATE, group) });
    }

    public ControlResult DeleteGroup(int id)
    {
        var g = pbx.FindGroup(id);
        if (g == null) return ControlResult.Fail(404, $"no group {id}");
        var group = pbx.ToGroup(g, 1);
        pbx.Data.Groups.Remove(g);
        foreach (var q in pbx.Data.Queues.Where(q => q.Group == id)) q.Group = null;
        return ControlResult.Ok(new { deleted = id }, new List<RelayEvent> { RelayEvent.Group(TcxEventAction.DELETE, group) });
    }

    public ControlResult DeleteExtension(string ext)
    {
        var e = pbx.FindExtension(ext);
        if (e == null) return ControlResult.Fail(404, $"no extension {ext}");
        if (pbx.HasAnyLeg(ext)) return ControlResult.Fail(409, $"{ext} has a call; end it first");
        pbx.Data.Extensions.Remove(e);
        foreach (var g in pbx.Data.Groups) { g.Members.Remove(ext); g.Managers.Remove(ext); }
        foreach (var q in pbx.Data.Queues) q.Agents.RemoveAll(a => a.Number == ext);
        return ControlResult.Ok(new { deleted = ext },
            new List<RelayEvent> { RelayEvent.Dn(TcxEventAction.DELETE, PhoneSystem.Dn(ext, "Extension")) });
    }

    /// <summary>UpdateExtName (REST): renames and raises the DN update 3CX sends after a directory change.</summary>
    public ControlResult RenameExtension(string ext, string first, string last)
    {
        var e = pbx.FindExtension(ext);
        if (e == null) return new ControlResult(200, false, new List<RelayEvent>());
        e.FirstName = first;
        e.LastName = last;
        return new ControlResult(200, true,
            new List<RelayEvent> { RelayEvent.Dn(TcxEventAction.UPDATE, pbx.ToExtension(e, 2, withSecrets: false)) });
    }

    // ---------------------------------------------------------------- calls

    /// <summary>
    /// Starts a call. from: an external number (6 or more characters, digits and +) or an extension;
    /// to: a queue, an extension or (from an extension) an external number. agent: for a queue call, the
    /// agent to offer it to (otherwise the first logged-in, Available agent who is not on a call).
    /// </summary>
    public ControlResult StartCall(string? from, string? to, string? agent)
    {
        from = from?.Trim() ?? "";
        to = to?.Trim() ?? "";
        var fromExt = pbx.FindExtension(from);
        var toExt = pbx.FindExtension(to);
        var toQueue = pbx.FindQueue(to);
        if (pbx.FindQueue(from) != null) return ControlResult.Fail(400, "a call cannot start at a queue");
        if (fromExt == null && !IsExternalNumber(from))
            return ControlResult.Fail(400, $"'from' must be an extension or an external number (6+ characters of digits and +): '{from}'");
        if (toExt == null && toQueue == null && !IsExternalNumber(to))
            return ControlResult.Fail(400, $"'to' must be a queue, an extension or an external number (6+ characters of digits and +): '{to}'");
        if (fromExt == null && toExt == null && toQueue == null)
            return ControlResult.Fail(400, "an external number cannot call an external number through this PBX");
        if (fromExt != null && fromExt.Number == to) return ControlResult.Fail(400, "an extension cannot call itself");
        if (agent != null && toQueue == null) return ControlResult.Fail(400, "'agent' is only for calls to a queue");

        var now = DateTime.UtcNow;
        int callId = pbx.NewCallId();
        var call = new CallState
        {
            CallId = callId,
            HistoryId = $"{now.Ticks / TimeSpan.TicksPerMillisecond:X12}_{callId}",
            From = from,
            To = to,
            Kind = toQueue != null ? "queue" : fromExt == null ? "inbound" : toExt == null ? "outbound" : "internal",
            StartedUtc = now,
            // An external caller's own leg (the trunk) is not modelled, but it keeps number 1.
            NextLegNo = fromExt == null ? 2 : 1
        };
        pbx.Calls.Add(call);
        var list = new List<RelayEvent>();

        if (fromExt != null)
        {
            var caller = AddLeg(call, fromExt.Number, "Extension", ConnectionStatus.Dialing,
                externalParty: to, dialed: to, inbound: false, outbound: toExt == null && toQueue == null,
                originatedBy: null, internalParty: toExt?.Number);
            list.Add(Insert(call, caller));
        }
        if (toExt != null)
        {
            var callee = AddLeg(call, toExt.Number, "Extension", ConnectionStatus.Ringing,
                externalParty: from, dialed: to, inbound: fromExt == null, outbound: false,
                originatedBy: null, internalParty: fromExt?.Number);
            list.Add(Insert(call, callee));
        }
        if (toQueue != null)
        {
            var q = AddLeg(call, toQueue.Number, "Queue", ConnectionStatus.Dialing,
                externalParty: from, dialed: to, inbound: fromExt == null, outbound: false,
                originatedBy: null, internalParty: null);
            list.Add(Insert(call, q));
            string? chosen = agent ?? PickAgent(toQueue);
            if (chosen != null)
            {
                var fail = OfferToAgent(call, chosen, list);
                if (fail != null) { pbx.Calls.Remove(call); return fail; }
            }
        }
        return ControlResult.Ok(Describe(call), list);
    }

    /// <summary>The called side picks up (for a queue call: the ringing agent, or the agent named).</summary>
    public ControlResult AnswerCall(int callId, string? agent)
    {
        var call = pbx.Calls.FirstOrDefault(c => c.CallId == callId);
        if (call == null) return ControlResult.Fail(404, $"no call {callId}");
        if (call.AnsweredUtc != null) return ControlResult.Fail(409, $"call {callId} is already answered");
        var list = new List<RelayEvent>();
        var caller = call.Legs.FirstOrDefault(l => l.Dn == call.From);

        if (call.Kind == "queue")
        {
            if (agent != null && pbx.FindExtension(agent) == null) return ControlResult.Fail(404, $"no extension {agent}");
            var ringing = call.Legs.FirstOrDefault(l => l.DnType == "Extension" && l.Dn != call.From);
            if (ringing != null && agent != null && ringing.Dn != agent)
                return ControlResult.Fail(409, $"call {callId} is ringing at {ringing.Dn}, not at {agent}");
            if (ringing == null)
            {
                var chosen = agent ?? PickAgent(pbx.FindQueue(call.To)!);
                if (chosen == null) return ControlResult.Fail(409, $"no agent of queue {call.To} is free; name one with \"agent\"");
                var fail = OfferToAgent(call, chosen, list);
                if (fail != null) return fail;
                ringing = call.Legs.Last();
            }
            ringing.Status = ConnectionStatus.Connected;
            list.Add(Update(call, ringing));
            var queueLeg = call.Legs.First(l => l.DnType == "Queue");
            queueLeg.Status = ConnectionStatus.Connected;
            queueLeg.InternalParty = ringing.Dn;
            list.Add(Update(call, queueLeg));
            if (caller != null)
            {
                caller.Status = ConnectionStatus.Connected;
                caller.InternalParty = ringing.Dn;
                list.Add(Update(call, caller));
            }
        }
        else
        {
            if (agent != null) return ControlResult.Fail(400, "'agent' is only for calls to a queue");
            var callee = call.Legs.FirstOrDefault(l => l.Dn == call.To);
            if (callee != null)
            {
                callee.Status = ConnectionStatus.Connected;
                list.Add(Update(call, callee));
            }
            if (caller != null)
            {
                caller.Status = ConnectionStatus.Connected;
                list.Add(Update(call, caller));
            }
        }
        call.AnsweredUtc = DateTime.UtcNow;
        return ControlResult.Ok(Describe(call), list);
    }

    /// <summary>Hang up: every leg is deleted, extensions' legs first, the queue's last.</summary>
    public ControlResult EndCall(int callId)
    {
        var call = pbx.Calls.FirstOrDefault(c => c.CallId == callId);
        if (call == null) return ControlResult.Fail(404, $"no call {callId}");
        var list = new List<RelayEvent>();
        var order = call.Legs.Where(l => l.DnType == "Extension" && l.Dn != call.From)
            .Concat(call.Legs.Where(l => l.Dn == call.From))
            .Concat(call.Legs.Where(l => l.DnType != "Extension"))
            .ToList();
        var summary = Describe(call);
        // The call's records go to the Exporter database (when set up), taken while the call still has its legs.
        exporter.CallEnded(call, DateTime.UtcNow);
        foreach (var leg in order)
        {
            // The leg leaves the state first, so REST reads made on the event (IsInCall ...) see it gone;
            // the event carries the leg as it was, with the legs still up as the other parties.
            call.Legs.Remove(leg);
            var c = pbx.ToConnection(call, leg, withOthers: false);
            c.OtherCallParties = call.Legs.Select(o => pbx.ToConnection(call, o, false)).ToList();
            list.Add(RelayEvent.Connection(TcxEventAction.DELETE, c));
        }
        pbx.Calls.Remove(call);
        return ControlResult.Ok(new { ended = callId, call = summary }, list);
    }

    public object ListCalls() => pbx.Calls.Select(Describe).ToList();

    // ---------------------------------------------------------------- helpers

    string? PickAgent(QueueData q) => q.Agents
        .Where(a => a.LoggedIn)
        .Select(a => pbx.FindExtension(a.Number))
        .FirstOrDefault(e => e != null && e.Presence == "Available" && !pbx.HasAnyLeg(e.Number))?.Number;

    /// <summary>The queue's leg goes Ringing and the agent's leg is inserted Ringing.</summary>
    ControlResult? OfferToAgent(CallState call, string agent, List<RelayEvent> list)
    {
        var ext = pbx.FindExtension(agent);
        if (ext == null) return ControlResult.Fail(404, $"no extension {agent}");
        if (ext.Number == call.From) return ControlResult.Fail(400, "the caller cannot answer its own queue call");
        var queueLeg = call.Legs.First(l => l.DnType == "Queue");
        queueLeg.Status = ConnectionStatus.Ringing;
        list.Add(Update(call, queueLeg));
        var leg = AddLeg(call, ext.Number, "Extension", ConnectionStatus.Ringing,
            externalParty: queueLeg.ExternalParty, dialed: call.To, inbound: queueLeg.IsInbound, outbound: false,
            originatedBy: call.To, internalParty: pbx.FindExtension(call.From)?.Number);
        leg.AttachedData["onbehlfof"] = call.To;
        list.Add(Insert(call, leg));
        return null;
    }

    Leg AddLeg(CallState call, string dn, string dnType, ConnectionStatus status, string externalParty, string dialed,
        bool inbound, bool outbound, string? originatedBy, string? internalParty)
    {
        var leg = new Leg
        {
            Id = pbx.NewConnectionId(),
            LegNo = call.NextLegNo++,
            Dn = dn,
            DnType = dnType,
            Status = status,
            ExternalParty = externalParty,
            DialedNumber = dialed,
            IsInbound = inbound,
            IsOutbound = outbound,
            OriginatedBy = originatedBy,
            InternalParty = internalParty
        };
        leg.AttachedData["extnumber"] = dn;
        call.Legs.Add(leg);
        return leg;
    }

    RelayEvent Insert(CallState call, Leg leg) => RelayEvent.Connection(TcxEventAction.INSERT, pbx.ToConnection(call, leg, true));
    RelayEvent Update(CallState call, Leg leg) => RelayEvent.Connection(TcxEventAction.UPDATE, pbx.ToConnection(call, leg, true));

    static bool IsExternalNumber(string s) =>
        s.Length >= 6 && s.All(ch => char.IsDigit(ch) || ch == '+') && s.Count(char.IsDigit) >= 5;

    object Describe(CallState call) => new
    {
        callId = call.CallId,
        historyId = call.HistoryId,
        kind = call.Kind,
        from = call.From,
        to = call.To,
        startedUtc = call.StartedUtc,
        answeredUtc = call.AnsweredUtc,
        connections = call.Legs.Select(l => new
        {
            id = l.Id,
            callConnectionId = l.LegNo,
            dn = l.Dn,
            type = l.DnType,
            status = l.Status.ToString(),
            externalParty = l.ExternalParty,
            originatedBy = l.OriginatedBy,
            internalParty = l.InternalParty
        }).ToList()
    };
}
