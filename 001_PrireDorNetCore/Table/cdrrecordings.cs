/*
 * Row shape for one recording keyed by recording_id, holding its URL, the cdr_id it belongs to, an
 * optional participant, optional start and stop times, and processed and migrated flags.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class cdrrecordings
    {
        [Key]
        public Guid recording_id { get; set; }
        public String recording_url { get; set; }
        public Guid cdr_id { get; set; }
        public Guid? cdr_participant_id { get; set; }
        public DateTimeOffset? started_at { get; set; }
        public DateTimeOffset? stopped_at { get; set; }
        public Boolean processed { get; set; }
        public Boolean migrated { get; set; }
    }
}
