/*
 * Pairs a Parameter with the TcxEventAction reported for it, as event data for parameter changes.
 */
using PrireDor.Models.TcxClones;
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class ParameterEventArgs : EventArgs
    {
        [DataMember]
        public Parameter Parameter { get; set; }

        [DataMember]
        public TcxEventAction Action { get; set; }
    }
}
