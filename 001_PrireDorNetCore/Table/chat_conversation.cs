/*
 * Row shape for a chat conversation keyed by id, with a party, an external flag, a queue number,
 * optional remote and taker ids, an optional taken time, a public name and cnv_gid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chat_conversation
    {
        [Key]
        public Int32 id { get; set; }
        public String party { get; set; }
        public Boolean is_external { get; set; }
        public String queue_no { get; set; }
        public Int32? remoteid { get; set; }
        public Int32? taken_by_member_id { get; set; }
        public DateTimeOffset? taken_at { get; set; }
        public String public_name { get; set; }
        public String cnv_gid { get; set; }
    }
}
