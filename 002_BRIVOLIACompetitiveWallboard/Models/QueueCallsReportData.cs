/*
 * Carries one row of the queue call report. Times are held as DateTime and TimeSpan, the wait as
 * decimal seconds and the talk time as whole seconds, and every value is nullable. The class
 * implements IQueueCallsReportData, so code can take these rows through that interface.
 */
namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// One row of procedure sp_GetQueueCallLog_Report; a keyless query type.
    /// </summary>
    public class QueueCallsReportData : IQueueCallsReportData
    {
        public string? QNum { get; set; }
        public DateTime? TimeStart { get; set; }
        public DateTime? TimeEnd { get; set; }
        public TimeSpan? TsServicing { get; set; }
        public decimal? WaitSeconds { get; set; }
        public TimeSpan? RingTime { get; set; }
        public int? TalkSeconds { get; set; }
        public int? ReasonNoAnswerCode { get; set; }
        public int? ReasonFailCode { get; set; }
        public string? CallHistoryId { get; set; }
        public string? FromUserPart { get; set; }
        public string? FromDisplayName { get; set; }
        public string? ToDn { get; set; }
        public string? CbNum { get; set; }
        public int? IsAnswered { get; set; }
        public int? IsCallback { get; set; }
        public Guid? CdrParticipantId { get; set; }
    }
}
