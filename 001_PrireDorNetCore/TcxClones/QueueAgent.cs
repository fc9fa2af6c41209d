/*
 * Links a DN to a Queue as an agent, with its QueueStatus and skill group name.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class QueueAgent
    {
        public DN DN { get; set; }
        public Queue Queue { get; set; }
        public QueueStatusType QueueStatus { get; set; }
        public string SkillGroup { get; set; }
    }
}
