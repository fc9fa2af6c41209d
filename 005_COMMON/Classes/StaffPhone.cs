/*
 * Holds one phone number and its type for a staff member, linked by StaffID and the Staff
 * navigation.
 */
namespace LanvoLix.Licensing
{
    public class StaffPhone
    {
        public long PhoneID { get; set; }
        public long StaffID { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneType { get; set; }

        public virtual Staff Staff { get; set; }
    }
}
