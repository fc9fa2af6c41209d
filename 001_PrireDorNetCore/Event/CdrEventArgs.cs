/*
 * Carries one call detail record as event data: the file name and watcher event type it came with,
 * then the call's ids, times, parties, routing, billing and raw text. Almost every field is a
 * string that starts null, so a handler must treat a missing column as null rather than empty.
 * Duration is nullable too, while the two billing amounts start at 0.
 */
using PrireDor.Models.TcxClones;
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class CdrEventArgs : EventArgs
    {
        [DataMember]
        public string FileName { get; set; } = null;

        [DataMember]
        public WatcherEventType EventType { get; set; }

        [DataMember]
        public string HistoryId { get; set; } = null;

        [DataMember]
        public string CallId { get; set; } = null;

        /// <summary>
        /// Nullable, so an unknown length stays null instead of becoming zero; the time fields
        /// below are raw strings, and nothing here parses them or checks their order.
        /// </summary>
        [DataMember]
        public TimeSpan? Duration { get; set; }

        [DataMember]
        public string Time_Start { get; set; } = null;

        [DataMember]
        public string Time_Answered { get; set; } = null;

        [DataMember]
        public string Time_End { get; set; } = null;

        [DataMember]
        public string Reason_Terminated { get; set; } = null;

        [DataMember]
        public string From_No { get; set; } = null;

        [DataMember]
        public string To_No { get; set; } = null;

        [DataMember]
        public string From_Dn { get; set; } = null;

        [DataMember]
        public string To_Dn { get; set; } = null;

        [DataMember]
        public string Dial_No { get; set; } = null;

        [DataMember]
        public string Reason_Changed { get; set; } = null;

        [DataMember]
        public string Final_Number { get; set; } = null;

        [DataMember]
        public string Final_Dn { get; set; } = null;

        [DataMember]
        public string Bill_Code { get; set; } = null;

        /// <summary>
        /// The billing amounts are decimals starting at 0, unlike the null strings, so these two
        /// fields alone cannot tell a record with no billing data from one billed at zero.
        /// </summary>
        [DataMember]
        public decimal Bill_Rate { get; set; } = 0;

        [DataMember]
        public decimal Bill_Cost { get; set; } = 0;

        [DataMember]
        public string Bill_Name { get; set; } = null;

        [DataMember]
        public string chain { get; set; } = null;

        [DataMember]
        public string From_Type { get; set; } = null;

        [DataMember]
        public string To_Type { get; set; } = null;

        [DataMember]
        public string Final_Type { get; set; } = null;

        [DataMember]
        public string From_Dispname { get; set; } = null;

        [DataMember]
        public string To_Dispname { get; set; } = null;

        [DataMember]
        public string Final_Dispname { get; set; } = null;

        [DataMember]
        public string Missed_Queue_Calls { get; set; } = null;

        /// <summary>
        /// Raw_Data and the separate fields are set independently; nothing in this class keeps them
        /// consistent.
        /// </summary>
        [DataMember]
        public string Raw_Data { get; set; } = null;

        [DataMember]
        public string action { get; set; } = null;
    }
}
