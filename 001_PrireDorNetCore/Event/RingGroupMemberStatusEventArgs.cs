/*
 * Carries ring group member status updates as one list, so a single event can report several
 * changes together.
 */
using PrireDor.Models.DTO;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class RingGroupMemeberStatusEventArgs : EventArgs
    {
        [DataMember]
        public List<RingGroupMemberStatus> RingGroupMemberStatusUpdateList { get; set; }
    }
}
