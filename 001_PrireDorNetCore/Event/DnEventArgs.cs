/*
 * Pairs a DN with the TcxEventAction reported for it, as event data for DN changes.
 */
using PrireDor.Models.TcxClones;
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class DnEventArgs : EventArgs
    {
        [DataMember]
        public DN DN { get; set; }

        [DataMember]
        public TcxEventAction Action { get; set; }
    }
}
