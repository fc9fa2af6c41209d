/*
 * Property-only record keyed by iddevinfo whose device fields are all free strings with no format
 * check here; devinfotimestamp may be null and carries no time-zone offset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class devinfo
	{
		[Key]
		public int iddevinfo { get; set; }
		public string deviceip { get; set; }
		public string devicemac { get; set; }
		public string deviceuseragent { get; set; }
		public string deviceparameters { get; set; }
		public DateTime? devinfotimestamp { get; set; }
	}
}
