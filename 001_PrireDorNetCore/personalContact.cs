/*
 * A contact data shape with a nullable id and text fields; unlike Contact, it adds Title and
 * Department, lacks Home2, HomeFax, Pager, CrmContactData and Tag, and leaves every string null by
 * default.
 */
using System;

namespace PrireDor.Models
{
    public class personalContact
    {
        public Int32? Id { get; set; }
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public String Company { get; set; }
        public String Title { get; set; }
        public String Department { get; set; }
        public String Email { get; set; }
        public String Mobile { get; set; }
        public String Mobile2 { get; set; }
        public String Home { get; set; }
        public String Business { get; set; }
        public String Business2 { get; set; }
        public String BusinessFax { get; set; }
        public String Other { get; set; }
        public String ContactImage { get; set; }
        
    }
}
