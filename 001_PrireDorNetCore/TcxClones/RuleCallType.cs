/*
 * A rule call type option with a description, its RuleCallTypeType, and flags for extensions and
 * inbound rules.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class RuleCallType
    {       
        public bool AppliesToExtensions { get; set; }        
        public bool AppliesToInboundRules { get; set; }        
        public string Description { get; set; }        
        public RuleCallTypeType Type { get; set; }
    }
}
