/*
 * Recording row with its URL and start time; end time and transcription start are nullable, and
 * transcription holds the text once written.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class recordings
	{
		[Key]
		public int id_recording { get; set; }
		public string recording_url { get; set; }
		public DateTimeOffset start_time { get; set; }
		public DateTimeOffset? end_time { get; set; }
		public DateTimeOffset? transcription_started_at { get; set; }
		public string transcription { get; set; }
	}
}
