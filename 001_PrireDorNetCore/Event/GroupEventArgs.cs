/*
 * Pairs a Group with the TcxEventAction reported for it, as event data for group changes.
 */
using PrireDor.Models.TcxClones;
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class GroupEventArgs : EventArgs
    {
        [DataMember]
        public Group Group { get; set; }

        [DataMember]
        public TcxEventAction Action { get; set; }
    }
}
