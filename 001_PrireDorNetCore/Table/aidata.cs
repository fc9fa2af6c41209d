/*
 * Row shape that ties an engine name, an engine version and an optional timestamp to a cdr_id,
 * with text fields such as detected language, intent, topics, summary and sentiment, and several
 * nullable integer scores.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying. It shouldn't be instance directly because this table is huge.
    /// </summary>
    public class aidata
    {
        /// <summary>
        /// cdr_id is the only non-nullable value-type member, so it can never be null; every other
        /// field may be null.
        /// </summary>
        public Guid cdr_id { get; set; }
        public String sessionid { get; set; }
        public String meetingid { get; set; }
        public String engine { get; set; }
        public String engine_version { get; set; }
        public DateTimeOffset? ts { get; set; }
        public String detected_language { get; set; }
        public String call_type { get; set; }
        public String intent { get; set; }
        public String topics { get; set; }
        public String keywords { get; set; }
        public String actors { get; set; }
        public String mentions { get; set; }
        public String companies { get; set; }
        public String products { get; set; }
        public String places { get; set; }
        public String title { get; set; }
        public String summary { get; set; }
        public String sentiment { get; set; }
        /// <summary>
        /// sweary, urgency, operator_empathy, customer_satisfaction and resolution are nullable
        /// integers, so an absent score stays null and is not confused with a score of 0.
        /// </summary>
        public Int32? sweary { get; set; }
        public String questions { get; set; }
        public String suggestions { get; set; }
        public Int32? urgency { get; set; }
        public Int32? operator_empathy { get; set; }
        public Int32? customer_satisfaction { get; set; }
        public Int32? resolution { get; set; }


    }
}
