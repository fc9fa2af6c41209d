/*
 * Property-only record keyed by fkiddn, with destination settings and a set of pv_..._role
 * strings.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class grp
	{
		[Key]
		public int fkiddn { get; set; }
		public string name { get; set; }
		public string pv_managers_role { get; set; }
		public string pv_users_role { get; set; }
		public int fkidcalendar { get; set; }
		public int destinationtype { get; set; }
		/// <summary>
		/// fkdestinationdn and destinationout can both be stored together; nothing here ties which
		/// one applies to a given destinationtype.
		/// </summary>
		public int? fkdestinationdn { get; set; }
		public string destinationout { get; set; }
		/// <summary>
		/// answerafter, allowaallservice and callhandlingmode are nullable ints, null when unset
		/// rather than 0.
		/// </summary>
		public int? answerafter { get; set; }
		public int? allowaallservice { get; set; }
		public int? callhandlingmode { get; set; }
		public string pv_system_role { get; set; }
		public string pv_receptionists_role { get; set; }
		public string pv_group_admins_role { get; set; }
		public string pv_group_owners_role { get; set; }
		public string pv_system_admins_role { get; set; }
		public string pv_system_owners_role { get; set; }
		public string pv_observers_role { get; set; }
		public string pv_supervisors_role { get; set; }
	}
}
