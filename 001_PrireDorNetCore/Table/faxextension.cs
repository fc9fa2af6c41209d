/*
 * Property-only record keyed by fkiddn, with three string fields that are each null until set.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class faxextension
	{
		[Key]
		public int fkiddn { get; set; }
		public string authid { get; set; }
		public string authpswd { get; set; }
		public string faxemail { get; set; }
	}
}
