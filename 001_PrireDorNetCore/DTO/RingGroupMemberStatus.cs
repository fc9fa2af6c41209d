/*
 * Serializable flag saying whether an extension is logged in to a ring group.
 */
using System;

namespace PrireDor.Models.DTO
{
    [Serializable]
    public class RingGroupMemberStatus
    {
        public string RingGroupNumber { get; set; }
        public string ExtensionNumber { get; set; }
        public bool IsLoggedIn { get; set; }
    }
}
