/*
 * Property-only record keyed by idgatewaytplvalue that holds one varname and varvalue string pair
 * under an fkidgateway number.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class gatewaytplvalue
	{
		[Key]
		public int idgatewaytplvalue { get; set; }
		public int fkidgateway { get; set; }
		public string varname { get; set; }
		public string varvalue { get; set; }
	}
}
