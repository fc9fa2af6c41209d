/*
 * One weekday's time range, with start and end held as DateTime values.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class HoursRange
    {        
        public DayOfWeek DayOfWeek { get; set; }        
        public DateTime EndTime { get; set; }        
        public DateTime StartTime { get; set; }
    }
}
