/*
 * Property-only record with eventid, language and message; none of its properties is marked [Key].
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class eventmessage
	{
		public int eventid { get; set; }
		public string language { get; set; }
		public string message { get; set; }
	}
}
