/*
 * Row shape for one stored chat message keyed by id_chat_history, with the sender number and name,
 * the time received, the message text and party.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chat_history_mess
    {
        [Key]
        public Int32 id_chat_history { get; set; }
        public String from_no { get; set; }
        public String from_name { get; set; }
        public DateTimeOffset time_received { get; set; }
        public String message { get; set; }
        public String party { get; set; }
    }
}
