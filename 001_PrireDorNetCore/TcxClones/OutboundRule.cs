/*
 * An outbound rule as a DN: name, prefix, number length ranges as one string, priority, DN groups
 * and routes. NumberOfRoutes is stored apart from the OutboundRoutes list.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class OutboundRule : DN
    {
        public Group[] DNGroups { get; set; }        
        public string Name { get; set; }        
        public string NumberLengthRanges { get; set; }        
        public int NumberOfRoutes { get; set; }        
        public string Prefix { get; set; }        
        public int Priority { get; set; }
        public List<OutboundRoute> OutboundRoutes { get; set; }
    }
}
