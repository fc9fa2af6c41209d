/*
 * Property-only record keyed by idgwparvalue with an int kind, a string value and description, and
 * an enabled flag.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class gwparvalue
	{
		[Key]
		public int idgwparvalue { get; set; }
		public int kind { get; set; }
		public string value { get; set; }
		public string description { get; set; }
		public bool enabled { get; set; }
	}
}
