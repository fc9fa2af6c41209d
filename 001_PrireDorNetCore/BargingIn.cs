namespace PrireDor.Models
{
    /// <summary>
    /// These properties carry no per-property null handling, unlike ApiResponse, so whether nulls
    /// are written depends on the serializer settings in use.
    /// </summary>
    public sealed class BargeInResponse
    {
        /// <summary>
        /// Operation request ID, which can be used to track errors in logs etc.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Response message, usually telling what happened with request if object was not returned
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// CallEcho request echo
        /// </summary>
        public BargeInRequest Echo { get; set; }

        /// <summary>
        /// CallEcho API response used in swagger UI doc and JSON serialization, in the case when object is requested by client
        /// </summary>
        public BargeInResponse() { }
    }
    /// <summary>
    /// Nothing in this type defaults or validates its fields. Any field the client omits stays
    /// null.
    /// </summary>
    public sealed class BargeInRequest
    {
        /// <summary>
        /// Ext to BargeIn
        /// </summary>
        public string BargeInWithExt { get; set; }
        /// <summary>
        /// Ext busy on call 
        /// </summary>
        public string ActiveCallExt { get; set; }
        /// <summary>
        /// HistoryId for the call BargeInWithExt and ActiveCallExt
        /// </summary>
        public string HistoryId { get; set; }
        /// <summary>
        /// HAs to contain filename and path for audio file. Markers will be added by SSEGw with in other words audio file will be played when both parties (BargeInWithExt and ActiveCallExt) is in confefence connection for intrusion in busy party.
        /// </summary>
        public string AudioFilePath { get; set; }
    }
}
