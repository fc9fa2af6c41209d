// Stands in for the "Exporter" product's copying (the PBX's call records into the SQL Server database Exporter); not the product.
// Off unless Relay:ExporterConnectionString is set. When a call ends (and only then, like a CDR), its records are
// written to the tables of stubs/Exporter/Exporter.sql, in the shape the Exporter procedures and the wallboard's
// report procedures (DbAccess) read:
//   dbo.cdroutput            one row per segment between two parties: entity/dn type 'extension', 'queue' or
//                            'external_line'; an external party's dn number is its phone number; times UTC;
//                            cdr_answered_at null when never answered; call_history_id one GUID per call.
//                            A queue call is caller -> queue (the wait; 'continued_in'/'polling' when an agent took
//                            it) and, if an agent was rung, caller -> agent (answered or not).
//   dbo.callcent_queuecalls  one row per queue call: to_dn = the agent who answered (null if abandoned),
//                            ts_servicing > 0 only when answered (that is what the view's is_answered tests),
//                            reason_noanswercode 0 answered / 3 abandoned.
// No cl_* rows: no report procedure reads them, and sp_Extension_Statistics_Report adds the cl_* statistics to the
// cdroutput ones (UNION ALL), so writing both would count every call twice.
// The writes happen in the background, one call at a time; a failure is logged and never reaches the call control.
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Channels;
using Microsoft.Data.SqlClient;

namespace PrireDor.RelayStandIn;

public sealed class ExporterCopy
{
    readonly string connectionString;
    readonly PhoneSystem pbx;
    readonly ILogger<ExporterCopy> log;
    readonly Channel<EndedCall>? pending;

    public ExporterCopy(IConfiguration configuration, PhoneSystem pbx, ILogger<ExporterCopy> log)
    {
        this.pbx = pbx;
        this.log = log;
        connectionString = configuration["Relay:ExporterConnectionString"]?.Trim() ?? "";
        if (connectionString.Length == 0) return;
        pending = Channel.CreateUnbounded<EndedCall>(new UnboundedChannelOptions { SingleReader = true });
        _ = Task.Run(WriteLoop);
        log.LogInformation("Exporter copy on: every ended call is written to the Exporter database");
    }

    /// <summary>
    /// Called by <see cref="CallControl.EndCall"/> under the phone system's lock, while the call still has its legs.
    /// Takes a snapshot of the call's records and leaves the writing to the background loop.
    /// </summary>
    internal void CallEnded(CallState call, DateTime endedUtc)
    {
        if (pending == null) return;
        try
        {
            pending.Writer.TryWrite(Snapshot(call, endedUtc));
        }
        catch (Exception e)
        {
            log.LogError(e, "Exporter copy: call {callId} not copied", call.CallId);
        }
    }

    // ---------------------------------------------------------------- the records of one call

    sealed record Party(Guid Id, string EntityType, string Number, string Name, bool IsIncoming);

    sealed record Segment(Guid Id, Party Source, Party Destination, DateTime Started, DateTime? Answered, DateTime Ended,
        string CreationMethod, string? ForwardReason, string Termination, string? TerminationDetails,
        Guid? OriginatingId, Guid? ContinuedInId);

    sealed record QueueCall(string Queue, DateTime Start, DateTime End, TimeSpan Waiting, TimeSpan Polling,
        TimeSpan Servicing, bool AgentRung, Party Caller, string? AnsweredBy);

    sealed record EndedCall(int CallId, Guid HistoryId, List<Segment> Segments, QueueCall? Queue);

    EndedCall Snapshot(CallState call, DateTime ended)
    {
        // One GUID per call, derived from the relay's HistoryIDOfTheCall so the two can be matched.
        var historyId = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(call.HistoryId)));
        var answered = call.AnsweredUtc;
        var caller = PartyOf(call.From, incoming: pbx.FindExtension(call.From) == null);
        var segments = new List<Segment>();
        QueueCall? queueCall = null;

        if (call.Kind == "queue")
        {
            var queue = PartyOf(call.To, incoming: false);
            // The agent rung for this call (at most one in the stand-in), answered or not.
            var agentLeg = call.Legs.FirstOrDefault(l => l.DnType == "Extension" && l.Dn != call.From);
            bool taken = answered != null && agentLeg != null;
            var toQueue = new Segment(Guid.NewGuid(), caller, queue, call.StartedUtc, null, taken ? answered!.Value : ended,
                "call_init", null, taken ? "continued_in" : "src_participant_terminated", taken ? "polling" : null, null, null);
            segments.Add(toQueue);
            if (agentLeg != null)
            {
                // The stand-in does not keep when the agent was first rung: the agent's segment starts with the call.
                var toAgent = new Segment(Guid.NewGuid(), caller, PartyOf(agentLeg.Dn, incoming: false), call.StartedUtc,
                    answered, ended, "route_to", "polling", answered != null ? "dst_participant_terminated" : "src_participant_terminated",
                    null, toQueue.Id, null);
                segments.Add(toAgent);
                if (taken) segments[0] = toQueue with { ContinuedInId = toAgent.Id };
            }
            var waitEnd = answered ?? ended;
            queueCall = new QueueCall(call.To, call.StartedUtc, ended, waitEnd - call.StartedUtc,
                agentLeg != null ? waitEnd - call.StartedUtc : TimeSpan.Zero,
                answered != null ? ended - answered.Value : TimeSpan.Zero,
                agentLeg != null, caller, taken ? agentLeg!.Dn : null);
        }
        else
        {
            // inbound (external -> extension), outbound (extension -> external), internal (extension -> extension).
            var callee = PartyOf(call.To, incoming: false);
            segments.Add(new Segment(Guid.NewGuid(), caller, callee, call.StartedUtc, answered, ended, "call_init", null,
                answered != null ? "dst_participant_terminated" : "src_participant_terminated", null, null, null));
        }
        return new EndedCall(call.CallId, historyId, segments, queueCall);
    }

    Party PartyOf(string number, bool incoming)
    {
        if (pbx.FindExtension(number) is { } e) return new Party(Guid.NewGuid(), "extension", e.Number, $"{e.FirstName} {e.LastName}".Trim(), incoming);
        if (pbx.FindQueue(number) is { } q) return new Party(Guid.NewGuid(), "queue", q.Number, q.Name, incoming);
        return new Party(Guid.NewGuid(), "external_line", number, number, incoming);
    }

    // ---------------------------------------------------------------- writing

    async Task WriteLoop()
    {
        await foreach (var call in pending!.Reader.ReadAllAsync())
        {
            try
            {
                await WriteAsync(call);
                log.LogInformation("Exporter copy: call {callId} copied ({segments} cdroutput rows{queue})",
                    call.CallId, call.Segments.Count, call.Queue != null ? ", 1 callcent_queuecalls row" : "");
            }
            catch (Exception e)
            {
                log.LogError(e, "Exporter copy: call {callId} not copied: {message}", call.CallId, e.Message);
            }
        }
    }

    const string InsertSegment = @"INSERT INTO dbo.cdroutput
(cdr_id, call_history_id, main_call_history_id,
 source_participant_id, source_entity_type, source_dn_number, source_dn_type, source_dn_name, source_participant_name,
 source_participant_phone_number, source_participant_is_incoming,
 destination_participant_id, destination_entity_type, destination_dn_number, destination_dn_type, destination_dn_name,
 destination_participant_name, destination_participant_phone_number, destination_participant_is_incoming,
 base_cdr_id, originating_cdr_id, creation_method, creation_forward_reason, termination_reason, termination_reason_details,
 continued_in_cdr_id, cdr_started_at, cdr_answered_at, cdr_ended_at)
VALUES
(@cdr_id, @history, @history,
 @src_id, @src_type, @src_dn, @src_type, @src_name, @src_name, @src_dn, @src_incoming,
 @dst_id, @dst_type, @dst_dn, @dst_type, @dst_name, @dst_name, @dst_dn, @dst_incoming,
 @originating, @originating, @creation, @forward_reason, @termination, @termination_details,
 @continued_in, @started, @answered, @ended)";

    const string InsertQueueCall = @"INSERT INTO dbo.callcent_queuecalls
(q_num, time_start, time_end, ts_waiting, ts_polling, ts_servicing, count_polls, count_dialed,
 reason_noanswercode, reason_failcode, reason_noanswerdesc, call_history_id, from_userpart, from_displayname,
 to_dialednum, to_dn, cdr_participant_id)
VALUES
(@q_num, @time_start, @time_end, @ts_waiting, @ts_polling, @ts_servicing, @polls, @polls,
 @noanswer_code, 0, @noanswer_desc, @history, @from, @from_name, @q_num, @to_dn, @participant)";

    async Task WriteAsync(EndedCall call)
    {
        await using var connection = new SqlConnection(connectionString);
        await connection.OpenAsync();
        await using var tx = (SqlTransaction)await connection.BeginTransactionAsync();
        foreach (var s in call.Segments)
        {
            await using var cmd = new SqlCommand(InsertSegment, connection, tx);
            Add(cmd, "@cdr_id", SqlDbType.UniqueIdentifier, s.Id);
            Add(cmd, "@history", SqlDbType.UniqueIdentifier, call.HistoryId);
            Add(cmd, "@src_id", SqlDbType.UniqueIdentifier, s.Source.Id);
            Add(cmd, "@src_type", SqlDbType.NVarChar, s.Source.EntityType);
            Add(cmd, "@src_dn", SqlDbType.NVarChar, s.Source.Number);
            Add(cmd, "@src_name", SqlDbType.NVarChar, s.Source.Name);
            Add(cmd, "@src_incoming", SqlDbType.Bit, s.Source.IsIncoming);
            Add(cmd, "@dst_id", SqlDbType.UniqueIdentifier, s.Destination.Id);
            Add(cmd, "@dst_type", SqlDbType.NVarChar, s.Destination.EntityType);
            Add(cmd, "@dst_dn", SqlDbType.NVarChar, s.Destination.Number);
            Add(cmd, "@dst_name", SqlDbType.NVarChar, s.Destination.Name);
            Add(cmd, "@dst_incoming", SqlDbType.Bit, s.Destination.IsIncoming);
            Add(cmd, "@originating", SqlDbType.UniqueIdentifier, s.OriginatingId);
            Add(cmd, "@creation", SqlDbType.NVarChar, s.CreationMethod);
            Add(cmd, "@forward_reason", SqlDbType.NVarChar, s.ForwardReason);
            Add(cmd, "@termination", SqlDbType.NVarChar, s.Termination);
            Add(cmd, "@termination_details", SqlDbType.NVarChar, s.TerminationDetails);
            Add(cmd, "@continued_in", SqlDbType.UniqueIdentifier, s.ContinuedInId);
            Add(cmd, "@started", SqlDbType.DateTimeOffset, Utc(s.Started));
            Add(cmd, "@answered", SqlDbType.DateTimeOffset, s.Answered is { } a ? Utc(a) : null);
            Add(cmd, "@ended", SqlDbType.DateTimeOffset, Utc(s.Ended));
            await cmd.ExecuteNonQueryAsync();
        }
        if (call.Queue is { } q)
        {
            await using var cmd = new SqlCommand(InsertQueueCall, connection, tx);
            Add(cmd, "@q_num", SqlDbType.NVarChar, q.Queue);
            Add(cmd, "@time_start", SqlDbType.DateTimeOffset, Utc(q.Start));
            Add(cmd, "@time_end", SqlDbType.DateTimeOffset, Utc(q.End));
            Add(cmd, "@ts_waiting", SqlDbType.Time, Span(q.Waiting));
            Add(cmd, "@ts_polling", SqlDbType.Time, Span(q.Polling));
            Add(cmd, "@ts_servicing", SqlDbType.Time, Span(q.Servicing));
            Add(cmd, "@polls", SqlDbType.Int, q.AgentRung ? 1 : 0);
            Add(cmd, "@noanswer_code", SqlDbType.Int, q.AnsweredBy != null ? 0 : 3);
            Add(cmd, "@noanswer_desc", SqlDbType.NVarChar, q.AnsweredBy != null ? "Answered" : "Abandoned");
            Add(cmd, "@history", SqlDbType.NVarChar, call.HistoryId.ToString());
            Add(cmd, "@from", SqlDbType.NVarChar, q.Caller.Number);
            Add(cmd, "@from_name", SqlDbType.NVarChar, q.Caller.Name);
            Add(cmd, "@to_dn", SqlDbType.NVarChar, q.AnsweredBy);
            Add(cmd, "@participant", SqlDbType.UniqueIdentifier, q.Caller.Id);
            await cmd.ExecuteNonQueryAsync();
        }
        await tx.CommitAsync();
    }

    static void Add(SqlCommand cmd, string name, SqlDbType type, object? value) =>
        cmd.Parameters.Add(new SqlParameter(name, type) { Value = value ?? DBNull.Value });

    static DateTimeOffset Utc(DateTime t) => new(DateTime.SpecifyKind(t, DateTimeKind.Utc), TimeSpan.Zero);

    /// <summary>A duration as time(7): never negative, at most 23:59:59.9999999.</summary>
    static TimeSpan Span(TimeSpan t) =>
        t < TimeSpan.Zero ? TimeSpan.Zero : t >= TimeSpan.FromDays(1) ? TimeSpan.FromDays(1) - TimeSpan.FromTicks(1) : t;
}
