/*
 * Property-only record keyed by idgwpar2gateway that links fkidgateway, fkidgwpar and
 * fkidgwparvalue numbers, with a customvalue string alongside.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class gwpar2gateway
	{
		[Key]
		public int idgwpar2gateway { get; set; }
		public int paramtype { get; set; }
		public int fkidgateway { get; set; }
		public int fkidgwpar { get; set; }
		public int fkidgwparvalue { get; set; }
		public string customvalue { get; set; }
	}
}
