/*
 * Row shape for one destination of a chat message, referenced through fk_id_chat_mess, with the
 * target number and name, visibility flags for the source and the target, and a received flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chat_dest2chat_mess
    {
        [Key]
        public Int32 id_chat_dest2chat_mess { get; set; }
        public Int32 fk_id_chat_mess { get; set; }
        public String to_no { get; set; }
        public String to_name { get; set; }
        public Boolean is_visibleto_src { get; set; }
        public Boolean is_visibleto_tono { get; set; }
        public Boolean received { get; set; }
    }
}
