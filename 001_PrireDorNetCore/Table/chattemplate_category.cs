/*
 * Row shape for a template category with a dn_number, a name and an order_index.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chattemplate_category
    {
        [Key]
        public Int32 id { get; set; }
        public String dn_number { get; set; }
        public String name { get; set; }
        public Int32 order_index { get; set; }
    }
}
