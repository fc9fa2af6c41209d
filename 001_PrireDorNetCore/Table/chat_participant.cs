/*
 * Row shape for one participant of a message, referenced through fkid_message, with participant
 * number, pbx and name, an optional receive time, visible, sender and received flags, an optional
 * member id, a delivery status code and an emoji.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chat_participant
    {
        [Key]
        public Int32 id_participant { get; set; }
        public Int32 fkid_message { get; set; }
        public String participant_no { get; set; }
        public String participant_pbx { get; set; }
        public String participant_name { get; set; }
        public DateTimeOffset? time_received { get; set; }
        public Boolean is_visible { get; set; }
        public Boolean is_sender { get; set; }
        public Boolean is_received { get; set; }
        public Int32? fkid_chat_conversation_member { get; set; }
        public Int32 delivery_status { get; set; }
        public String emoji { get; set; }
    }
}
