/*
 * Property-only record keyed by iddnprop; value is a string whatever the int propertytype holds,
 * and nothing here checks that the two agree.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class dnprop
	{
		[Key]
		public int iddnprop { get; set; }
		public int fkiddn { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public int propertytype { get; set; }
		public string value { get; set; }
	}
}
