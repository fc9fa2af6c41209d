/*
 * A holiday with a name and prompt, a start and end date each held as separate year, month and day
 * numbers, times of day for both ends, and a recurrence flag.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class OfficeHoliday
    {
        /// <summary>
        /// Defaults to __DEFAULT__ rather than null, so an unassigned holiday still carries a group
        /// name.
        /// </summary>
        public string GroupName { get; set; } = "__DEFAULT__";

        public string HolidayPrompt { get; set; }        
        public ushort YearEnd { get; set; }        
        public byte MonthEnd { get; set; }        
        public byte DayEnd { get; set; }        
        public bool IsRecurrent { get; set; }        
        public ushort Year { get; set; }        
        public byte Month { get; set; }        
        public byte Day { get; set; }        
        public string Name { get; set; }        
        public TimeSpan TimeOfEndDate { get; set; }        
        public TimeSpan TimeOfStartDate { get; set; }
    }
}
