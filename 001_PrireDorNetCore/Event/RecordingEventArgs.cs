/*
 * Event data for a call recording file seen by a watcher. It holds the event type and file name,
 * plus call details such as extension, call type, caller name, parties, queue and the call's
 * history id. Every value, CreationTime included, is a string, and nothing here parses or checks
 * them.
 */
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class RecordingEventArgs : EventArgs
    {
        [DataMember]
        public string Extension { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public WatcherEventType EventType { get; set; }

        [DataMember]
        public string CreationTime { get; set; }

        [DataMember]
        public string CallType { get; set; }

        [DataMember]
        public string CallerName { get; set; }

        [DataMember]
        public string From { get; set; }

        [DataMember]
        public string To { get; set; }

        [DataMember]
        public string Queue { get; set; }

        [DataMember]
        public string HistoryIDOfTheCall { get; set; }
    }
}
