/*
 * Links one DN to one Group and records the role tag it holds there.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class GroupMember
    {        
        public DN DN { get; set; }        
        public Group Group { get; set; }        
        public string RoleTag { get; set; }
    }
}
