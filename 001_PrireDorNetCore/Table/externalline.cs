/*
 * Property-only record keyed by fkiddn, not by the fkidgateway declared before it.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class externalline
	{
		public int fkidgateway { get; set; }
		[Key]
		public int fkiddn { get; set; }
		public string authid { get; set; }
		public string authpswd { get; set; }
		public string linenumber { get; set; }
		public string outcid { get; set; }
		public int direction { get; set; }
		public int maxcalls { get; set; }
		public int faxbehaviour { get; set; }
		/// <summary>
		/// fkidfaxdn is the only nullable number, so it can be null where the other ints default to
		/// 0.
		/// </summary>
		public int? fkidfaxdn { get; set; }
		public string didnumbers { get; set; }
	}
}
