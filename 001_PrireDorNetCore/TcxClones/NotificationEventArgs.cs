/*
 * Data-contract event data naming a changed entity and its record id, with the changed object
 * passed untyped as ConfObject.
 */
using System.Runtime.Serialization;

namespace PrireDor.Models.TcxClones
{
    [DataContract]
    public class NotificationEventArgs
    {
        [DataMember]
        public object ConfObject { get; set; }

        [DataMember]
        public string EntityName { get; set; }

        [DataMember]
        public int RecID { get; set; }
    }
}
