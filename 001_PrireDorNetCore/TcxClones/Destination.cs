/*
 * Serializable forwarding target: a DestinationType in To, plus an internal DN and an external
 * string.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class Destination
    {
        public DestinationType To { get; set; }
        public DN Internal { get; set; }
        public string External { get; set; }
    }
}
