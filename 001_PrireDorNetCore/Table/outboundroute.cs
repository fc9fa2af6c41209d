/*
 * Property-only record keyed by idoutboundroute; fkidgateway is nullable, while strip is a plain
 * int that defaults to 0.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class outboundroute
	{
		[Key]
		public int idoutboundroute { get; set; }
		public int? fkidgateway { get; set; }
		public int strip { get; set; }
		public string prepend { get; set; }
		public string append { get; set; }
		public int fkidoutboundrule { get; set; }
		public string overridecallerid { get; set; }
	}
}
