/*
 * A rule condition option with a description, its RuleConditionType and flags for extensions and
 * inbound rules.
 */
namespace PrireDor.Models.TcxClones
{
    public class RuleCondition
    {
        public bool AppliesToExtensions { get; set; }        
        public bool AppliesToInboundRules { get; set; }        
        public string Description { get; set; }        
        public RuleConditionType Type { get; set; }
    }
}
