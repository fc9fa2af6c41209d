/*
 * Pairs an Extension, held under the name Registration, with the TcxEventAction reported for its
 * registration.
 */
using PrireDor.Models.TcxClones;
using System;
using System.Runtime.Serialization;

namespace PrireDor.Models.Event
{
    public class RegistrationEventArgs : EventArgs
    {
        [DataMember]
        public Extension Registration { get; set; }

        [DataMember]
        public TcxEventAction Action { get; set; }
    }
}
