/*
 * Serializable DN subclass that adds names, email, auth ID and password, VMPIN, role and the
 * current FwdProfile; its constructor only chains to DN's empty one.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class Extension : DN
    {
        public Extension():base()
        {

        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string AuthID { get; set; }
        public string AuthPassword { get; set; }
        public string VMPIN { get; set; }
        public string Role { get; set; }
        public FwdProfile CurrentProfile { get; set; }
    }
}
