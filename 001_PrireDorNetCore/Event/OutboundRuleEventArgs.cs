/*
 * Pairs an OutboundRule with the TcxEventAction reported for it, as event data for outbound rule
 * changes.
 */
using PrireDor.Models.TcxClones;
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class OutboundRuleEventArgs : EventArgs
    {
        [DataMember]
        public OutboundRule OutboundRule { get; set; }

        [DataMember]
        public TcxEventAction Action { get; set; }
    }
}
