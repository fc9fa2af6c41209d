/*
 * A provisioned phone device: interface in plain and hex form, MAC, two provisioning file names,
 * settings and template file.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class PhoneDevice
	{		
		public string HexInterface { get; set; }
        public string Interface { get; set; }
        public string MAC { get; set; }
        public string ProvisioningFilename { get; set; }
        public string ProvisioningFilename2 { get; set; }
        public string Settings { get; set; }
        public string TemplateFilename { get; set; }

        /// <summary>
        /// Builds one semicolon-separated key=value line of all seven fields in a fixed order; null
        /// fields print as empty values, and a value containing ; or = would blur the field
        /// boundaries.
        /// </summary>
        public override string ToString()
		{
			return string.Format("HexInterface={0};Interface={1};MAC={2};ProvisioningFilename={3};ProvisioningFilename2={4};Settings={5};TemplateFileName={6}", HexInterface, Interface, MAC, ProvisioningFilename, ProvisioningFilename2, Settings, TemplateFilename);
		}
	}
}
