/*
 * Row shape for one member of a conversation, referenced through fkid_conversation, with the
 * participant's number, pbx, name, email, phone and IP as text, a per-member conversation name,
 * archived, removed, transferred and whisperer flags, user data, an optional type, a moderator
 * flag, member_gid and group_no.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chat_conversation_member
    {
        [Key]
        public Int32 id { get; set; }
        public Int32 fkid_conversation { get; set; }
        public String participant_no { get; set; }
        public String participant_pbx { get; set; }
        public String participant_name { get; set; }
        public String participant_email { get; set; }
        public String participant_phone { get; set; }
        public String participant_ip { get; set; }
        public String conversation_name { get; set; }
        public Boolean is_archived { get; set; }
        public Boolean is_removed { get; set; }
        public Boolean is_transferred { get; set; }
        public Boolean is_whisperer { get; set; }
        public String user_data { get; set; }
        public Int32? type { get; set; }
        public Boolean moderator { get; set; }
        public String member_gid { get; set; }
        public String group_no { get; set; }
    }
}
