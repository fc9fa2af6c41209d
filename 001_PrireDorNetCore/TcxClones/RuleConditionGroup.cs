/*
 * Bundles one call type, one condition and one hours choice into a single set of rule conditions.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class RuleConditionGroup
    {        
        public RuleCallType CallType { get; set; }        
        public RuleCondition Condition { get; set; }        
        public RuleHours Hours { get; set; }
    }
}
