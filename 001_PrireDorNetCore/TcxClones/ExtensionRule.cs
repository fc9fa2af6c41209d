/*
 * Serializable rule made of a condition group, a data string and a forwarding Destination.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class ExtensionRule
    {
        public RuleConditionGroup Conditions { get; set; }
        public string Data { get; set; }
        public Destination Forward { get; set; }
    }
}
