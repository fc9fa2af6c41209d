/*
 * Property-only record keyed by idextdevice; apart from the int fkidextension, its fields are
 * strings that default to null.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class extdevice
	{
		[Key]
		public int idextdevice { get; set; }
		public int fkidextension { get; set; }
		public string macaddress { get; set; }
		public string templateused { get; set; }
		public string filename1 { get; set; }
		public string filename2 { get; set; }
		/// <summary>
		/// The @ prefix lets the C# keyword interface serve as the property name.
		/// </summary>
		public string @interface { get; set; }
		public string pv_settings { get; set; }
	}
}
