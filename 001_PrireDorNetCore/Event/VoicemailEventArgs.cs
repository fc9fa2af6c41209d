/*
 * Event data for a voicemail file seen by a watcher, with the message's caller, flags, timestamps
 * and file name held as strings. CreationTime uses an explicit backing field but otherwise behaves
 * like the auto properties.
 */
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class VoicemailEventArgs : EventArgs
    {
        /// <summary>
        /// Backing store for CreationTime; the property reads and writes it directly, with no
        /// checks.
        /// </summary>
        private string creationTime;

        [DataMember]
        public string Extension { get; set; }

        [DataMember]
        public WatcherEventType EventType { get; set; }

        [DataMember]
        public string Duration { get; set; }

        [DataMember]
        public string Caller { get; set; }

        [DataMember]
        public string Caller_Name { get; set; }

        [DataMember]
        public string Flags { get; set; }

        [DataMember]
        public string Created { get; set; }

        [DataMember]
        public string Heard { get; set; }

        [DataMember]
        public string Notifier { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string CreationTime { get => creationTime; set => creationTime = value; }

        [DataMember]
        public string DeletionTime { get; set; }
    }
}
