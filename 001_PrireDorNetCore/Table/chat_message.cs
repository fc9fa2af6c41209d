/*
 * Row shape for one chat message keyed by id_message, carrying text, optional send and edit times,
 * party, public and internal file names, an optional conversation id, a type code, msg_gid, file
 * info, param, reply and forward references, group_no and a file_archived flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chat_message
    {
        [Key]
        public Int32 id_message { get; set; }
        public String message { get; set; }
        public DateTimeOffset? time_sent { get; set; }
        public String party { get; set; }
        public String public_file_name { get; set; }
        public String internal_file_name { get; set; }
        public Int32? fkid_chat_conversation { get; set; }
        public Int32 message_type { get; set; }
        public String msg_gid { get; set; }
        public String file_info { get; set; }
        public String param { get; set; }
        public DateTimeOffset? edited_at { get; set; }
        public Int32? replyon_id { get; set; }
        public String replyon_msg_gid { get; set; }
        public String group_no { get; set; }
        public Int32? forward_id { get; set; }
        public Boolean file_archived { get; set; }
    }
}
