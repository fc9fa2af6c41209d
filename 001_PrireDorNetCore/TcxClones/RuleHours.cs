/*
 * An hours option for rules with a description, its RuleHoursType and flags for extensions and
 * inbound rules.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class RuleHours
    {        
        public bool AppliesToExtensions { get; set; }        
        public bool AppliesToInboundRules { get; set; }        
        public string Description { get; set; }        
        public RuleHoursType Type { get; set; }
    }
}
