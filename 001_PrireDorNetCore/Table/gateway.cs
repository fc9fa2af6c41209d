/*
 * Property-only record keyed by idgateway; every field is non-nullable except mathstrategy and the
 * strings, so unset ints read as 0 and bools as false.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class gateway
	{
		[Key]
		public int idgateway { get; set; }
		public string name { get; set; }
		public string model { get; set; }
		public string host { get; set; }
		public int port { get; set; }
		public int maxlines { get; set; }
		public string outcid { get; set; }
		public bool invitewithreplace { get; set; }
		public bool useipincontact { get; set; }
		public int calleridin { get; set; }
		public int linetype { get; set; }
		public int lineidin { get; set; }
		public int callednumberin { get; set; }
		public int destnumberin { get; set; }
		/// <summary>
		/// The three destnumberin_ flags are separate bools, so any combination of them can be set
		/// together, alongside the int destnumberin.
		/// </summary>
		public bool destnumberin_to { get; set; }
		public bool destnumberin_reqlineuri { get; set; }
		public bool destnumberin_rpid_called { get; set; }
		public bool isinternal { get; set; }
		public bool isbindtoms { get; set; }
		public bool issupportreinvite { get; set; }
		public bool issupportreplaces { get; set; }
		public int requireauthfor { get; set; }
		public int ipincontactreg { get; set; }
		public string specregip { get; set; }
		public bool usecontactfield { get; set; }
		public int gatewaytype { get; set; }
		public int? mathstrategy { get; set; }
		public string toneset { get; set; }
		/// <summary>
		/// use_srtp is a bool here, while the extension record stores use_srtp as an int.
		/// </summary>
		public bool use_srtp { get; set; }
		public bool issupportlineselection { get; set; }
	}
}
