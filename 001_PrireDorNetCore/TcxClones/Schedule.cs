/*
 * A week schedule keyed by DayOfWeek, each day mapping to a list of periods with begin, end and
 * duration as TimeSpans. Duration is stored, not computed, so it may differ from end minus begin.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public sealed class Schedule : Dictionary<DayOfWeek, Schedule.PeriodsOfDay>
    {
        public DayOfWeek dayOfWeek { get; set; }
        public class PeriodOfDay
        {
            public TimeSpan begin { get; set; }
            public TimeSpan end { get; set; }
            public TimeSpan duration { get; set; }
        }

        public class PeriodsOfDay : List<PeriodOfDay>
        {
            
        }
    }
}
