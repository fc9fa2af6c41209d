using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying. It shouldn't be instance directly because this table is huge
    public class calendarhoursDto
    {
        public DateTime joindt { get; set; }
        public Int16 joindow { get; set; }
        /// <summary>
        /// Text form of the TimeSpan times. For example, the default TimeSpan.ToString() of 9 h 30
        /// min gives "09:30:00".
        /// </summary>
        public String starttime { get; set; }
        public String endtime { get; set; }
        [Key]
        public Int32 idcalendarhours { get; set; }
        public Int32 fkidcalendar { get; set; }
    }
}
