/*
 * One phone book contact: last and first name, company, phone number, a tag, CRM contact data and
 * a contact image, all held as strings. It also has ten AddressNumberOrData slots numbered 0 to 9,
 * whose meaning this class does not fix.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class PhoneBookEntry
    {        
        public string LastName { get; set; }
        public string FirstName { get; set; }

        public string CrmContactData { get; set; }

        public string ContactImage { get; set; }

        public string CompanyName { get; set; }

        public string PhoneNumber { get; set; }
        public string Tag { get; set; }
        public string AddressNumberOrData0 { get; set; }
        public string AddressNumberOrData1 { get; set; }
        public string AddressNumberOrData2 { get; set; }
        public string AddressNumberOrData3 { get; set; }

        public string AddressNumberOrData4 { get; set; }
        public string AddressNumberOrData5 { get; set; }
        public string AddressNumberOrData6 { get; set; }
        public string AddressNumberOrData7 { get; set; }

        public string AddressNumberOrData8 { get; set; }
        public string AddressNumberOrData9 { get; set; }
    }
}
