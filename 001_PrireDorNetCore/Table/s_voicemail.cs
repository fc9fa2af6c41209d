/*
 * Voicemail row with the same fields as voicemail, plus a nullable transcription start time and
 * the transcription text; it is keyed by idvoicemail.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class s_voicemail
	{
		[Key]
		public int idvoicemail { get; set; }
		public string dn { get; set; }
		public string caller { get; set; }
		public string callername { get; set; }
		public string filename { get; set; }
		public int duration { get; set; }
		public DateTimeOffset created { get; set; }
		public bool heard { get; set; }
		public DateTimeOffset? transcription_started_at { get; set; }
		public string transcription { get; set; }
	}
}
