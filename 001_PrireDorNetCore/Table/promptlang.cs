/*
 * Plain data holder for one prompt language record, with no behaviour; every property is a public
 * read-write auto property.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class promptlang
	{
		/// <summary>
		/// The Key attribute marks idpromptlang as the record's identifier for tools that read data
		/// annotations.
		/// </summary>
		[Key]
		public int idpromptlang { get; set; }
		public string langcode { get; set; }
		public string culturecode { get; set; }
		public int promptsettype { get; set; }
		public string promptsetname { get; set; }
		public bool usealtnumber { get; set; }
		public string folder { get; set; }
		public string version { get; set; }
		public string description { get; set; }
	}
}
