/*
 * Row shape for a template language with a name, a locale_id, an icon and an order_index, matched
 * by chattemplate.fkid_language.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chattemplate_language
    {
        [Key]
        public Int32 id { get; set; }
        public String name { get; set; }
        public String locale_id { get; set; }
        public String icon { get; set; }
        public Int32 order_index { get; set; }
    }
}
