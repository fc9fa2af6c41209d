/*
 * Declares the row shapes the wallboard works with: agent status history, call log records from
 * two sources, and queue call report rows. Each interface holds only get/set properties, so
 * implementations and mappers decide how values are filled.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;

namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// Duration is a string here, not a TimeSpan, so its format is set by whoever fills it.
    /// </summary>
    public interface IAgentStatusData
    {
        public int RowId { get; set; }
        public string? Extension { get; set; }
        public string? AgentName { get; set; }
        public string? PreviousStatus { get; set; }
        public string? CustomStatus { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string? Duration { get; set; }
    }

    /// <summary>
    /// Times are DateTimeOffset, keeping their UTC offset, while ICallLogData uses DateTime.
    /// Converting between the two needs a timezone.
    /// </summary>
    public interface ICallLogCdrData
    {
        public string HistoryOfTheCallId { get; set; }
        public string CdrId { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? AnswerTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public string Extension { get; set; }
        public string AgentName { get; set; }
        public string Direction { get; set; }
        public TimeSpan? RingTime { get; set; }
        public TimeSpan? TalkTime { get; set; }
        public string CallType { get; set; }
        public string CallDirection { get; set; }
        public string Status { get; set; }
        public string ContactNumber { get; set; }
    }

    /// <summary>
    /// RingTime is typed as a DateTime point in time here, whereas ICallLogCdrData types it as a
    /// TimeSpan.
    /// </summary>
    public interface ICallLogData
    {
        public int RowId { get; set; }
        public string? Extension { get; set; }
        public string? AgentName { get; set; }
        public string? Phone { get; set; }
        public string? Status { get; set; }
        public string? IsOutboundCall { get; set; }
        public DateTime? CallStart { get; set; }
        public DateTime? CallEnd { get; set; }
        public DateTime? RingTime { get; set; }
        public string? Duration { get; set; }
    }

    /// <summary>
    /// Members have no access modifier and are implicitly public, like the explicitly public ones
    /// above. Durations come in mixed types: decimal WaitSeconds, int TalkSeconds and TimeSpan
    /// RingTime and TsServicing.
    /// </summary>
    public interface IQueueCallsReportData
    {
        string? QNum { get; set; }
        DateTime? TimeStart { get; set; }
        DateTime? TimeEnd { get; set; }
        TimeSpan? TsServicing { get; set; }
        decimal? WaitSeconds { get; set; }
        TimeSpan? RingTime { get; set; }
        int? TalkSeconds { get; set; }
        int? ReasonNoAnswerCode { get; set; }
        int? ReasonFailCode { get; set; }
        string? CallHistoryId { get; set; }
        string? FromUserPart { get; set; }
        string? FromDisplayName { get; set; }
        string? ToDn { get; set; }
        string? CbNum { get; set; }
        /// <summary>
        /// IsAnswered and IsCallback are nullable ints rather than bools.
        /// </summary>
        int? IsAnswered { get; set; }
        int? IsCallback { get; set; }
        Guid? CdrParticipantId { get; set; }
    }
}
