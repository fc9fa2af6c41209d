/*
 * A flattened view of one extension's membership in a group. It holds the member, its DN and
 * group, the extension's names and e-mail, and the role and default role tags. It adds yes-or-no
 * permissions such as barge-in, intercom, parking and seeing group calls or members. Booleans
 * start false, so a new instance grants none of them.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class GroupMemberExtension
    {
        public bool AllowIVR { get; set; }
        public bool AllowParking { get; set; }
        public bool AllowToManageCompanyBook { get; set; }
        public GroupMember BaseGroupMember { get; set; }
        public bool CanBargeIn { get; set; }
        public bool CanIntercom { get; set; }
        public bool CanSeeGroupCalls { get; set; }
        public bool CanSeeGroupMembers { get; set; }
        public DN DN { get; set; }
        public string ExtensionFirstName { get; set; }
        public string ExtensionEmailAddress { get; set; }
        public string ExtensionLastName { get; set; }
        public Group Group { get; set; }
        public string GroupDefaultRoleTag { get; set; }
        public bool PerformOperations { get; set; }
        public string RoleName { get; set; }
        public string RoleTag { get; set; }
        public bool ShowMyCalls { get; set; }
        public bool ShowMyPresence { get; set; }
    }

}
