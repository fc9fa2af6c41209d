/*
 * Property-only record keyed by idgwpar with two int params, a string value and description, and
 * two flags that default to false.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class gwpar
	{
		[Key]
		public int idgwpar { get; set; }
		public int param1 { get; set; }
		public int param2 { get; set; }
		public string value { get; set; }
		public string description { get; set; }
		public bool enabled { get; set; }
		public bool canhavedid { get; set; }
	}
}
