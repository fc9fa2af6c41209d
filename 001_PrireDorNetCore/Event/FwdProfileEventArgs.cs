/*
 * Pairs a FwdProfile with the TcxEventAction reported for it, as event data for forwarding profile
 * changes.
 */
using PrireDor.Models.TcxClones;
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class FwdProfileEventArgs : EventArgs
    {
        [DataMember]
        public FwdProfile FwdProfile { get; set; }

        [DataMember]
        public TcxEventAction Action { get; set; }
    }
}
