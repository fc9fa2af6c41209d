/*
 * Pairs an ActiveConnection with the TcxEventAction reported for it, as event data for connection
 * changes.
 */
using PrireDor.Models.TcxClones;
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class ConnectionEventArgs : EventArgs
    {
        [DataMember]
        public ActiveConnection ActiveConnection { get; set; }

        [DataMember]
        public TcxEventAction Action { get; set; }
    }
}
