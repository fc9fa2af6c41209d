/*
 * Property-only record keyed by idconferenceplaceproperties; each row pairs a propname string with
 * a propvalue string under an fkidconferenceplaceextension number.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class conferenceplaceproperties
	{
		[Key]
		public int idconferenceplaceproperties { get; set; }
		public int fkidconferenceplaceextension { get; set; }
		public string propname { get; set; }
		public string propvalue { get; set; }
	}
}
