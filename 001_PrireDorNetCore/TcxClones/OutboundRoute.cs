/*
 * One outbound route: the gateway plus host and port, caller ids, and digit changes, meaning how
 * many digits to strip (a byte, so 0 to 255) and what to prepend or append.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class OutboundRoute
    {        
        public string Append { get; set; } 
        public string CallerID { get; set; }
        public Gateway Gateway { get; set; }
        public string Prepend { get; set; }         
        public byte StripDigits { get; set; }
        public string OutboundCallerID { get; set; }
        public string Name { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
