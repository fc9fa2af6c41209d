/*
 * Row shape for an announcement, with an integer primary key, a name, a file reference and an
 * integer type code.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class announcement
    {
        [Key]
        public Int32 idannouncement { get; set; }
        public String thename { get; set; }
        public String thefile { get; set; }
        public Int32 thetype { get; set; }
    }
}
