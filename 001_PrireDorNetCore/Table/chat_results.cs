/*
 * Row shape for the outcome of a conversation, keyed by fkid_conversation itself, so a
 * conversation has at most one row; it holds finish and answer flags, a close reason, an optional
 * rating, comments and a close time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chat_results
    {
        [Key]
        public Int32 fkid_conversation { get; set; }
        public Boolean is_finished { get; set; }
        public Boolean is_answered { get; set; }
        public Int32 close_reason { get; set; }
        public Int32? rating { get; set; }
        public String comments { get; set; }
        public DateTimeOffset? closed_at { get; set; }
    }
}
