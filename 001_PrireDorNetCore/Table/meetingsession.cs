/*
 * Property-only record keyed by id that mixes time_stamp, a DateTime with no offset, with
 * meetingbegin and sent_at, DateTimeOffset values that keep their UTC offset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class meetingsession
	{
		[Key]
		public int id { get; set; }
		public string meetingid { get; set; }
		public string sessionid { get; set; }
		public string stat { get; set; }
		public string report { get; set; }
		public DateTime time_stamp { get; set; }
		public string meetingtitle { get; set; }
		public string organizer_extension { get; set; }
		public string organizer_name { get; set; }
		public string organizer_email { get; set; }
		/// <summary>
		/// duration is a nullable TimeSpan, and the counters and bandwidth values below it are
		/// nullable ints, so each can be null when unknown instead of 0.
		/// </summary>
		public TimeSpan? duration { get; set; }
		public int? bandwidth_up { get; set; }
		public int? bandwidth_down { get; set; }
		public int? participants { get; set; }
		public int? maxparticipants { get; set; }
		public int? invites { get; set; }
		public int? openlinks { get; set; }
		public bool? recorded { get; set; }
		public string mcu { get; set; }
		public DateTimeOffset? meetingbegin { get; set; }
		public string pv_meeting_objects { get; set; }
		public DateTimeOffset? sent_at { get; set; }
	}
}
