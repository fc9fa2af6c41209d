/*
 * Row shape for one call history entry keyed by idcallhistory3, with a callid, times and duration,
 * answered, failed and completed flags, caller and dialed numbers including the last ones, group
 * and line, rate and cost, billing names, a recording file, a call chain, visibility and the
 * caller display name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class callhistory3
    {
        [Key]
        public Int32 idcallhistory3 { get; set; }
        public String callid { get; set; }
        public DateTimeOffset starttime { get; set; }
        /// <summary>
        /// answertime is the only nullable time, while starttime and endtime always hold values.
        /// </summary>
        public DateTimeOffset? answertime { get; set; }
        public DateTimeOffset endtime { get; set; }
        public TimeSpan duration { get; set; }
        public Boolean is_answ { get; set; }
        public Boolean is_fail { get; set; }
        public Boolean is_compl { get; set; }
        /// <summary>
        /// is_fromoutside, mediatype, rate, totalcost and grpanswdetail are nullable, unlike the
        /// three required status flags above.
        /// </summary>
        public Boolean? is_fromoutside { get; set; }
        public Int32? mediatype { get; set; }
        public String from_no { get; set; }
        public String to_no { get; set; }
        public String callerid { get; set; }
        public String dialednumber { get; set; }
        public String lastcallerid { get; set; }
        public String lastdialednumber { get; set; }
        public String group_no { get; set; }
        public String line_no { get; set; }
        public Decimal? rate { get; set; }
        public Decimal? totalcost { get; set; }
        public String billprefix { get; set; }
        public String billratename { get; set; }
        public Int32? grpanswdetail { get; set; }
        public String recfile { get; set; }
        public String callchain { get; set; }
        public Boolean is_visible { get; set; }
        public String caller_display_name { get; set; }
    }
}
