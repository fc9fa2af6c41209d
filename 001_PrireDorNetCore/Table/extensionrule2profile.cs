/*
 * Property-only record keyed by idextensionrule2profile that ties an fkidfwdprofile number to an
 * fkidextensionforward number, with an int priority.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class extensionrule2profile
	{
		[Key]
		public int idextensionrule2profile { get; set; }
		public int fkidfwdprofile { get; set; }
		public int fkidextensionforward { get; set; }
		public int priority { get; set; }
	}
}
