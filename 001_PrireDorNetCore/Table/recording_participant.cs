/*
 * One participant of a recording, tied to it by id_recording, with its dn, display name and caller
 * number.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class recording_participant
	{
		[Key]
		public int id { get; set; }
		public int id_recording { get; set; }
		public string dn { get; set; }
		public string display_name { get; set; }
		public string caller_number { get; set; }
	}
}
