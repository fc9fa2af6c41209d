/*
 * Property-only record keyed by idfwdprofile, with general settings followed by three numbered
 * slots (1 to 3) for each rule and forward field, the forward fields split into _match and
 * _dontmatch variants. Nearly every slot is nullable, so an unused slot can stay null rather than
 * 0.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class fwdprofile
	{
		[Key]
		public int idfwdprofile { get; set; }
		public string profilename { get; set; }
		public int fkidextension { get; set; }
		public string displayname { get; set; }
		public int? noanswtimeout { get; set; }
		public bool? ringsim { get; set; }
		public int? busydetection { get; set; }
		public string customname { get; set; }
		/// <summary>
		/// disable_ringgroup_calls, block_push_calls, force_internal and force_chat_status are
		/// non-nullable, so they default to false or 0 rather than null, unlike the nullable
		/// settings around them.
		/// </summary>
		public bool disable_ringgroup_calls { get; set; }
		public int? force_queue_status { get; set; }
		public bool block_push_calls { get; set; }
		public int force_internal { get; set; }
		public int force_chat_status { get; set; }
		public int? fkidrulecondition1 { get; set; }
		public int? fkidrulecondition2 { get; set; }
		public int? fkidrulecondition3 { get; set; }
		public int? fkidrulecalltype1 { get; set; }
		public int? fkidrulecalltype2 { get; set; }
		public int? fkidrulecalltype3 { get; set; }
		public int? fkidrulehours1 { get; set; }
		public int? fkidrulehours2 { get; set; }
		public int? fkidrulehours3 { get; set; }
		/// <summary>
		/// The dn fields are named differently in the two groups, forwardtodn_match1 to 3 against
		/// fkforwardtodn_dontmatch1 to 3, so code that builds property names from a suffix must
		/// allow for this.
		/// </summary>
		public int? forwardtypeto_match1 { get; set; }
		public int? forwardtypeto_match2 { get; set; }
		public int? forwardtypeto_match3 { get; set; }
		public int? forwardtodn_match1 { get; set; }
		public int? forwardtodn_match2 { get; set; }
		public int? forwardtodn_match3 { get; set; }
		public string fwdtooutsidenumber_match1 { get; set; }
		public string fwdtooutsidenumber_match2 { get; set; }
		public string fwdtooutsidenumber_match3 { get; set; }
		public int? forwardtypeto_dontmatch1 { get; set; }
		public int? forwardtypeto_dontmatch2 { get; set; }
		public int? forwardtypeto_dontmatch3 { get; set; }
		public int? fkforwardtodn_dontmatch1 { get; set; }
		public int? fkforwardtodn_dontmatch2 { get; set; }
		public int? fkforwardtodn_dontmatch3 { get; set; }
		public string fwdtooutsidenumber_dontmatch1 { get; set; }
		public string fwdtooutsidenumber_dontmatch2 { get; set; }
		public string fwdtooutsidenumber_dontmatch3 { get; set; }
	}
}
