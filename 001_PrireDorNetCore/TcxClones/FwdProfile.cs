/*
 * A forwarding profile: its names and custom message, busy detection, no-answer timeout, whether
 * to ring a mobile, and the ExtensionRule list that makes up its forwarding.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class FwdProfile
    {
        public BusyDetectionType BusyDetection { get; set; }
        public string CustomMessage { get; set; }
        public string CustomName { get; set; }
        public string DisplayName { get; set; }
        public List<ExtensionRule> ForwardingRules { get; set; }
        public string Name { get; set; }
        public int NoAnswerTimeout { get; set; }
        public bool RingMyMobile { get; set; }
    }
}
