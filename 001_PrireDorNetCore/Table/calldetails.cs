/*
 * Row shape for one detail of a call history entry, referenced by idcallhistory2 and numbered by
 * detailnum, with destination data, start, duration, an optional answer time, status flags, and
 * billing prefix, rate name, rate and cost.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class calldetails
    {
        [Key]
        public Int32 idcalldetail { get; set; }
        public Int32 idcallhistory2 { get; set; }
        public Int32 detailnum { get; set; }
        /// <summary>
        /// parentdetailnum is nullable, so a detail without a parent holds null rather than 0.
        /// </summary>
        public Int32? parentdetailnum { get; set; }
        public String dest_num { get; set; }
        public Int32 specdsttype { get; set; }
        public DateTimeOffset starttime { get; set; }
        public TimeSpan dur { get; set; }
        public DateTimeOffset? answertime { get; set; }
        public Int32 status { get; set; }
        public Boolean is_compl { get; set; }
        public Boolean is_tooutside { get; set; }
        public String dest_dn { get; set; }
        public String otherparty { get; set; }
        public String billprefix { get; set; }
        public String billratename { get; set; }
        public Decimal billrate { get; set; }
        public Decimal billcost { get; set; }
    }
}
