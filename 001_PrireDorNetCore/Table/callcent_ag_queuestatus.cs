/*
 * Row shape for the login state of ag_num in q_num as of timeofupdate.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class callcent_ag_queuestatus
    {
        [Key]
        public Int32 idcallcent_ag_queuestatus { get; set; }
        public String q_num { get; set; }
        public String ag_num { get; set; }
        public DateTimeOffset timeofupdate { get; set; }
        /// <summary>
        /// Both login flags are nullable, so a row can leave either state unknown instead of
        /// showing false.
        /// </summary>
        public Boolean? is_loggedin_in_queue { get; set; }
        public Boolean? is_loggedin_in_allqueues { get; set; }
    }
}
