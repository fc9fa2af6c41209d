/*
 * Holds one record as settable properties with no behavior; id carries [Key], and action_party_id
 * is the one nullable field, so an absent value stays null instead of 0.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class cl_segments
	{
		[Key]
		public int id { get; set; }
		public int call_id { get; set; }
		public int seq_order { get; set; }
		public int seq_group { get; set; }
		public int src_part_id { get; set; }
		public int dst_part_id { get; set; }
		public DateTime start_time { get; set; }
		public DateTime end_time { get; set; }
		public int type { get; set; }
		public int action_id { get; set; }
		public int? action_party_id { get; set; }
		public string call_history_id { get; set; }
	}
}
