/*
 * Property-only record whose [Key] is fkiddn, with one bool that defaults to false.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class conferenceplaceextension
	{
		[Key]
		public int fkiddn { get; set; }
		public bool isgateway { get; set; }
	}
}
