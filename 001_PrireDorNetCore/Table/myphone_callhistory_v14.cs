/*
 * Property-only record keyed by idmpch14 in which every other value-type field is nullable, so any
 * field can be null; all three times are DateTimeOffset values that keep their offset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class myphone_callhistory_v14
	{
		[Key]
		public int idmpch14 { get; set; }
		public int? call_id { get; set; }
		public int? calltype { get; set; }
		public string dnowner { get; set; }
		/// <summary>
		/// The party_, via_ and divert_ groups each repeat a dn, dntype, name and callerid shape,
		/// but the party name field is party_name while the other two use _dnname.
		/// </summary>
		public string party_dn { get; set; }
		public int? party_dntype { get; set; }
		public string party_name { get; set; }
		public string party_callerid { get; set; }
		public int? via_role { get; set; }
		public string via_dn { get; set; }
		public int? via_dntype { get; set; }
		public string via_dnname { get; set; }
		public string via_callerid { get; set; }
		public DateTimeOffset? start_time { get; set; }
		public DateTimeOffset? established_time { get; set; }
		public DateTimeOffset? end_time { get; set; }
		public int? end_status { get; set; }
		public int? end_status_hint { get; set; }
		public string divert_dn { get; set; }
		public int? divert_dntype { get; set; }
		public string divert_dnname { get; set; }
		public string divert_callerid { get; set; }
		public string dialed_number { get; set; }
		public string party_crm_contact { get; set; }
		public bool? has_quality_report { get; set; }
		/// <summary>
		/// The two participant ids are nullable Guids, not ints like call_id.
		/// </summary>
		public Guid? owner_cdr_participant_id { get; set; }
		public Guid? party_cdr_participant_id { get; set; }
	}
}
