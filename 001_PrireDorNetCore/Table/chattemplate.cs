/*
 * Row shape for a named chat template text, placed in a category and a language through
 * fkid_category and fkid_language.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class chattemplate
    {
        [Key]
        public Int32 id { get; set; }
        public Int32 fkid_category { get; set; }
        public Int32 fkid_language { get; set; }
        public String name { get; set; }
        public String template { get; set; }
    }
}
