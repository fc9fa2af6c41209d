using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying. It shouldn't be instance directly because this table is huge
    /// </summary>
    public class calendarhours
    {
        public DateTime joindt { get; set; }
        public Int16 joindow { get; set; }
        /// <summary>
        /// Times of day are TimeSpan values here. calendarhoursDto carries the same two fields as
        /// strings.
        /// </summary>
        public TimeSpan starttime { get; set; }
        public TimeSpan endtime { get; set; }
        [Key]
        public Int32 idcalendarhours { get; set; }
        public Int32 fkidcalendar { get; set; }
    }
}
