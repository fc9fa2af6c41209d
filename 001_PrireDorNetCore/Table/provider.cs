/*
 * Property-only record keyed by fkidgateway; stunport, registrarport and fkidgwpar are nullable,
 * while timebetweenreg is a plain int that defaults to 0 and codec is a single string.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class provider
	{
		[Key]
		public int fkidgateway { get; set; }
		public string authid { get; set; }
		public string authpswd { get; set; }
		public int timebetweenreg { get; set; }
		public string codec { get; set; }
		public string stunhost { get; set; }
		public int? stunport { get; set; }
		public string registrarhost { get; set; }
		public int? registrarport { get; set; }
		public int? fkidgwpar { get; set; }
	}
}
