/*
 * Row shape for a blacklist entry, with a key, an address and mask as text, a description, an
 * optional block type and pv_addedby.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class blacklist
    {
        [Key]
        public Int32 idblacklist { get; set; }
        public String ipaddr { get; set; }
        public String ipmask { get; set; }
        public String description { get; set; }
        /// <summary>
        /// expiresat is a string rather than a date, so it is neither parsed nor checked here.
        /// </summary>
        public String expiresat { get; set; }
        public Int32? blocktype { get; set; }
        public String pv_addedby { get; set; }
    }
}
