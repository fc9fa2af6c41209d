/*
 * Carries queue login status updates as one list, so a single event can report many changes at
 * once.
 */
using PrireDor.Models.DTO;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class QueueLoginStatusUpdateEventArgs : EventArgs
    {
        [DataMember]
        public List<QueueLoginStatus> QueueLoginStatusUpdateList { get; set; }
    }
}
