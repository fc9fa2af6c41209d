/*
 * Property-only record whose only field, fkiddn, is its [Key].
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class parkextension
	{
		[Key]
		public int fkiddn { get; set; }
	}
}
