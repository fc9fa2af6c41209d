/*
 * Row shape for a calendar keyed by idcalendar, with integer dummy and fkidrulehours columns and a
 * text pv_ignore_holidays value.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class calendar
    {
        [Key]
        public Int32 idcalendar { get; set; }
        public Int32 dummy { get; set; }
        public Int32 fkidrulehours { get; set; }
        public String pv_ignore_holidays { get; set; }
    }
}
