// Stand-in for the PrireDor relay on the 3CX server (not available here): the SignalR hubs the
// PrireDor.Shared HubEvents classes connect to, and the sender that raises their events.
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.SignalR;
using PrireDor.Models.DTO;
using PrireDor.Models.Event;
using PrireDor.Models.TcxClones;

namespace PrireDor.RelayStandIn;

// One hub type per hub name, so that a client connected to one hub only receives that hub's events.
// The clients only listen; the hubs have no methods of their own.
public sealed class ConnectionInsertHub : Hub { }
public sealed class ConnectionUpdateHub : Hub { }
public sealed class ConnectionDeleteHub : Hub { }
public sealed class DnInsertHub : Hub { }
public sealed class DnUpdateHub : Hub { }
public sealed class DnDeleteHub : Hub { }
public sealed class PresenceUpdateHub : Hub { }
public sealed class QueueLoginStatusUpdateHub : Hub { }
public sealed class GroupUpdateHub : Hub { }
public sealed class GroupDeleteHub : Hub { }

public static class RelayHubs
{
    /// <summary>Maps the ten hubs at /{hubName}, the names HubBase.InitHub is given.</summary>
    public static void MapRelayHubs(this WebApplication app)
    {
        app.MapHub<ConnectionInsertHub>("/ConnectionInsertHub");
        app.MapHub<ConnectionUpdateHub>("/ConnectionUpdateHub");
        app.MapHub<ConnectionDeleteHub>("/ConnectionDeleteHub");
        app.MapHub<DnInsertHub>("/dnInsertHub");
        app.MapHub<DnUpdateHub>("/dnUpdateHub");
        app.MapHub<DnDeleteHub>("/dnDeleteHub");
        app.MapHub<PresenceUpdateHub>("/presenceUpdateHub");
        app.MapHub<QueueLoginStatusUpdateHub>("/queueLoginStatusUpdateHub");
        app.MapHub<GroupUpdateHub>("/groupUpdateHub");
        app.MapHub<GroupDeleteHub>("/groupDeleteHub");
    }
}

/// <summary>
/// A property declared as <see cref="DN"/> (DnEventArgs.DN, GroupMember.DN ...) is written with the
/// fields of the object it holds (Extension, Queue), not only DN's own fields.
/// </summary>
public sealed class RuntimeTypeDnConverter : JsonConverter<DN>
{
    JsonSerializerOptions? plain;

    public override DN? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        JsonSerializer.Deserialize<DN>(ref reader, Plain(options));

    public override void Write(Utf8JsonWriter writer, DN value, JsonSerializerOptions options)
    {
        if (value.GetType() == typeof(DN))
            JsonSerializer.Serialize(writer, value, Plain(options));
        else
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }

    JsonSerializerOptions Plain(JsonSerializerOptions options)
    {
        if (plain != null) return plain;
        var copy = new JsonSerializerOptions(options);
        for (int i = copy.Converters.Count - 1; i >= 0; i--)
            if (copy.Converters[i] is RuntimeTypeDnConverter) copy.Converters.RemoveAt(i);
        return plain = copy;
    }
}

/// <summary>Raises the relay's events, with the client method names of HubClientMethodName.</summary>
public sealed class RelayEvents
{
    readonly IHubContext<ConnectionInsertHub> connectionInsert;
    readonly IHubContext<ConnectionUpdateHub> connectionUpdate;
    readonly IHubContext<ConnectionDeleteHub> connectionDelete;
    readonly IHubContext<DnInsertHub> dnInsert;
    readonly IHubContext<DnUpdateHub> dnUpdate;
    readonly IHubContext<DnDeleteHub> dnDelete;
    readonly IHubContext<PresenceUpdateHub> presence;
    readonly IHubContext<QueueLoginStatusUpdateHub> queueLogin;
    readonly IHubContext<GroupUpdateHub> groupUpdate;
    readonly IHubContext<GroupDeleteHub> groupDelete;
    readonly ILogger<RelayEvents> log;
    readonly TimeSpan gap;

    public RelayEvents(
        IHubContext<ConnectionInsertHub> connectionInsert, IHubContext<ConnectionUpdateHub> connectionUpdate,
        IHubContext<ConnectionDeleteHub> connectionDelete, IHubContext<DnInsertHub> dnInsert,
        IHubContext<DnUpdateHub> dnUpdate, IHubContext<DnDeleteHub> dnDelete,
        IHubContext<PresenceUpdateHub> presence, IHubContext<QueueLoginStatusUpdateHub> queueLogin,
        IHubContext<GroupUpdateHub> groupUpdate, IHubContext<GroupDeleteHub> groupDelete,
        RelayOptions options, ILogger<RelayEvents> log)
    {
        this.connectionInsert = connectionInsert; this.connectionUpdate = connectionUpdate;
        this.connectionDelete = connectionDelete; this.dnInsert = dnInsert; this.dnUpdate = dnUpdate;
        this.dnDelete = dnDelete; this.presence = presence; this.queueLogin = queueLogin;
        this.groupUpdate = groupUpdate; this.groupDelete = groupDelete; this.log = log;
        gap = TimeSpan.FromMilliseconds(Math.Max(0, options.EventGapMilliseconds));
    }

    /// <summary>Sends the events one after the other, with a short gap so they arrive in this order.</summary>
    public async Task RaiseAsync(IEnumerable<RelayEvent> events)
    {
        bool first = true;
        foreach (var e in events)
        {
            if (!first && gap > TimeSpan.Zero) await Task.Delay(gap);
            first = false;
            await SendAsync(e);
        }
    }

    Task SendAsync(RelayEvent e)
    {
        log.LogInformation("event {method}: {what}", e.Method, e.Describe());
        return e.Method switch
        {
            HubClientMethodName.ReceiveConnectionInsertEvent => connectionInsert.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceiveConnectionUpdateEvent => connectionUpdate.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceiveConnectionDeleteEvent => connectionDelete.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceiveDnInsertEvent => dnInsert.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceiveDnUpdateEvent => dnUpdate.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceiveDnDeleteEvent => dnDelete.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceivePresenceUpdateEvent => presence.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceiveQueueLoginStatusUpdateEvent => queueLogin.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceiveGroupUpdateEvent => groupUpdate.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            HubClientMethodName.ReceiveGroupDeleteEvent => groupDelete.Clients.All.SendAsync(e.Method.ToString(), e.Payload),
            _ => throw new InvalidOperationException($"no hub raises {e.Method}")
        };
    }
}

/// <summary>One event to raise: the client method name and its argument.</summary>
public sealed record RelayEvent(HubClientMethodName Method, object Payload)
{
    public static RelayEvent Connection(TcxEventAction action, ActiveConnection c) => new(
        action switch
        {
            TcxEventAction.INSERT => HubClientMethodName.ReceiveConnectionInsertEvent,
            TcxEventAction.UPDATE => HubClientMethodName.ReceiveConnectionUpdateEvent,
            _ => HubClientMethodName.ReceiveConnectionDeleteEvent
        },
        new ConnectionEventArgs { ActiveConnection = c, Action = action });

    public static RelayEvent Dn(TcxEventAction action, DN dn) => new(
        action switch
        {
            TcxEventAction.INSERT => HubClientMethodName.ReceiveDnInsertEvent,
            TcxEventAction.UPDATE => HubClientMethodName.ReceiveDnUpdateEvent,
            _ => HubClientMethodName.ReceiveDnDeleteEvent
        },
        new DnEventArgs { DN = dn, Action = action });

    public static RelayEvent Group(TcxEventAction action, Group g) => new(
        action == TcxEventAction.DELETE ? HubClientMethodName.ReceiveGroupDeleteEvent : HubClientMethodName.ReceiveGroupUpdateEvent,
        new GroupEventArgs { Group = g, Action = action });

    public static RelayEvent Presence(string extension, string profile, string? message) => new(
        HubClientMethodName.ReceivePresenceUpdateEvent,
        new PresenceEventArgs { Extension = extension, CurrentPresence = profile, CustomMessage = message ?? "" });

    public static RelayEvent QueueLogin(List<QueueLoginStatus> list) => new(
        HubClientMethodName.ReceiveQueueLoginStatusUpdateEvent,
        new QueueLoginStatusUpdateEventArgs { QueueLoginStatusUpdateList = list });

    public string Describe() => Payload switch
    {
        ConnectionEventArgs c => $"{c.Action} DN {c.ActiveConnection.DN.Number} {c.ActiveConnection.Status} call {c.ActiveConnection.CallID} conn {c.ActiveConnection.ID}",
        DnEventArgs d => $"{d.Action} DN {d.DN.Number}",
        GroupEventArgs g => $"{g.Action} group {g.Group.Id} {g.Group.Name}",
        PresenceEventArgs p => $"{p.Extension} -> {p.CurrentPresence}",
        QueueLoginStatusUpdateEventArgs q => string.Join(", ", q.QueueLoginStatusUpdateList.Select(s => $"{s.ExtensionNumber}@{s.QueueNumber}={(s.IsLoggedIn ? "in" : "out")}")),
        _ => Payload.GetType().Name
    };
}
