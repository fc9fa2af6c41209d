/*
 * A call queue as a DN: how calls are offered to agents, timeouts and announcements, intro and
 * hold files, where unanswered calls go, and the lists of members, managers and agents. It can be
 * built empty or copied from a plain DN, and ToString gives the number and name for display.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class Queue : DN
    {
        public Queue() : base() { }

        /// <summary>
        /// Yields the number in brackets, then the name, e.g. Number 801 and Name Sales give (801)
        /// Sales; a null Name still prints the brackets.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0}) {1}", this.Number, this.Name);
        }

        /// <summary>
        /// Copies only the shared DN fields below; queue settings keep their defaults, and Members,
        /// QueueManagers and QueueAgents are null until assigned.
        /// </summary>
        public Queue(DN baseObject)
        {
            AddressNumberOrData0 = baseObject.AddressNumberOrData0;
            AddressNumberOrData1 = baseObject.AddressNumberOrData1;
            AddressNumberOrData2 = baseObject.AddressNumberOrData2;
            AddressNumberOrData3 = baseObject.AddressNumberOrData3;
            AddressNumberOrData4 = baseObject.AddressNumberOrData4;
            AddressNumberOrData5 = baseObject.AddressNumberOrData5;
            AddressNumberOrData6 = baseObject.AddressNumberOrData6;
            AddressNumberOrData7 = baseObject.AddressNumberOrData7;
            AddressNumberOrData8 = baseObject.AddressNumberOrData8;
            GroupMembers = baseObject.GroupMembers;
            Groups = baseObject.Groups;
            IsRegistered = baseObject.IsRegistered;
            Number = baseObject.Number;
            VoiceMailBox = baseObject.VoiceMailBox;
        }

        /// <summary>
        /// Values are explicit and skip 2, so stored numbers map by value, not position. Casting 2
        /// to this enum gives a value with no name, and a new entry needs a number not yet used. A
        /// fresh Queue starts at 0, Hunt.
        /// </summary>
        public enum PollingStrategyType
        {
            Hunt = 0,
            RingAll = 1,
            HuntRandomStart = 3,
            NextAgent = 4,
            LongestWaiting = 5,
            LeastTalkTime = 6,
            FewestAnswered = 7,
            HuntBy3s = 8,
            First3Available = 9,
            SkillBasedRouting_RingAll = 10,
            SkillBasedRouting_HuntRandomStart = 11,
            SkillBasedRouting_RoundRobin = 12,
            SkillBasedRouting_FewestAnswered = 13
        }

        public ushort AnnouncementInterval { get; set; }        
        public bool AnnounceQueuePosition { get; set; }        
        public bool EnableIntro { get; set; }        
        public Destination ForwardNoAnswer { get; set; }        
        public string IntroFile { get; set; }        
        public ushort MasterTimeout { get; set; }        
        public List<DN> Members { get; set; }
        public List<QueueManager> QueueManagers { get; set; }
        public List<QueueAgent> QueueAgents { get; set; }
        public string Name { get; set; }        
        

        public string OnHoldFile { get; set; }       

        public PollingStrategyType PollingStrategy { get; set; }        
        public ushort RingTimeout { get; set; }        
    }
}
