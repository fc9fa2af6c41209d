/*
 * Serializable snapshot of one call connection: its three IDs, the connection's own DN plus the
 * internal and originating parties as DN objects, and the external party and dialed number as
 * strings. IsInbound and IsOutbound are two independent flags. OtherCallParties nests further
 * ActiveConnection objects, and AttachedData carries string key/value pairs.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class ActiveConnection
    {
        public int ID { get; set; }
        public int CallID { get; set; }
        public int CallConnectionID { get; set; }
        public DN DN { get; set; }
        public DN InternalParty { get; set; }
        public DN OriginatedBy { get; set; }
        public string ExternalParty { get; set; }
        public string DialedNumber { get; set; }
        public string HistoryIDOfTheCall { get; set; }
        public bool IsInbound { get; set; }
        public bool IsOutbound { get; set; }
        public ConnectionStatus Status { get; set; }
        public List<ActiveConnection> OtherCallParties { get; set; }
        public Dictionary<string, string> AttachedData { get; set; }
    }
}
