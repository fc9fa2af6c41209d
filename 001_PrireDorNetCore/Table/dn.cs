/*
 * Property-only record keyed by iddn, holding numeric ids, two nullable flags and pv_ strings in
 * four groups named for office time, break time, out of office and holidays, each with route,
 * routeprompt and routepromptenabled variants.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class dn
	{
		[Key]
		public int iddn { get; set; }
		public int status { get; set; }
		public string value { get; set; }
		public int fkidtenant { get; set; }
		public int fkidcalendar { get; set; }
		/// <summary>
		/// dialcodeprefix and removeprefix are bool?, so each has three states: true, false, or
		/// null when no value is stored.
		/// </summary>
		public bool? dialcodeprefix { get; set; }
		public bool? removeprefix { get; set; }
		public string destination { get; set; }
		public string pv_contact_image { get; set; }
		/// <summary>
		/// Every pv_ value is a string, the ...promptenabled ones included, so nothing here
		/// restricts them to a true/false form.
		/// </summary>
		public string pv_officetimeroutepromptenabled { get; set; }
		public string pv_breaktimeroutepromptenabled { get; set; }
		public string pv_outofofficeroutepromptenabled { get; set; }
		public string pv_holidaysroutepromptenabled { get; set; }
		public string pv_holidaysrouteprompt { get; set; }
		public string pv_holidaysroute { get; set; }
		public string pv_officetimerouteprompt { get; set; }
		public string pv_officetimeroute { get; set; }
		public string pv_outofofficerouteprompt { get; set; }
		public string pv_outofofficeroute { get; set; }
		public string pv_breaktimerouteprompt { get; set; }
		public string pv_breaktimeroute { get; set; }
	}
}
