/*
 * Row shape for one party's details keyed by id, with an optional dn_type, dn, caller number,
 * display name, an integer dn_class, firstlastname, did_number and crm_contact text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class cl_party_info
    {
        [Key]
        public Int32 id { get; set; }
        public Int32? dn_type { get; set; }
        public String dn { get; set; }
        public String caller_number { get; set; }
        public String display_name { get; set; }
        public Int32 dn_class { get; set; }
        public String firstlastname { get; set; }
        public String did_number { get; set; }
        public String crm_contact { get; set; }
    }
}
