/*
 * A group: numeric Id, number and name, its GroupMember list, and an array of role tag strings.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class Group
    {        
        public int Id { get; set; }        
        public string Number { get; set; }        
        public string Name { get; set; }
        public List<GroupMember> GroupMembers { get; set; }
        public string[] RoleTags { get; set; }
    }
}
