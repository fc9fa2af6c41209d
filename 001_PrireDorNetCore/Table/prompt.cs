/*
 * Property-only record keyed by idprompt that holds promptcode, transcription and file strings
 * under an fkidpromptlang number.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class prompt
	{
		[Key]
		public int idprompt { get; set; }
		public int fkidpromptlang { get; set; }
		public string promptcode { get; set; }
		public string transcription { get; set; }
		public string file { get; set; }
	}
}
