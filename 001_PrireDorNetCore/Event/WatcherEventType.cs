/*
 * Same members and order as PrireDor.Data.WatcherEventType, but a separate type.
 */
namespace PrireDor.Models.Event
{
    public enum WatcherEventType
    {        
        Created,
        Deleted,
        Changed,
        Unlocked,
    }
}
