/*
 * Property-only record keyed by idphonebook; fkidtenant and fkiddn are both nullable, so a row may
 * have neither set.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class phonebook
	{
		[Key]
		public int idphonebook { get; set; }
		public string firstname { get; set; }
		public string lastname { get; set; }
		public string phonenumber { get; set; }
		public int? fkidtenant { get; set; }
		public int? fkiddn { get; set; }
		public string company { get; set; }
		public string tag { get; set; }
		/// <summary>
		/// pv_an0 through pv_an9 are ten separate string properties rather than an array, so adding
		/// another one means adding a new property.
		/// </summary>
		public string pv_an0 { get; set; }
		public string pv_an1 { get; set; }
		public string pv_an2 { get; set; }
		public string pv_an3 { get; set; }
		public string pv_an4 { get; set; }
		public string pv_an5 { get; set; }
		public string pv_an6 { get; set; }
		public string pv_an7 { get; set; }
		public string pv_an8 { get; set; }
		public string pv_an9 { get; set; }
		public string pv_contact_image { get; set; }
		public string pv_crm_contact { get; set; }
	}
}
