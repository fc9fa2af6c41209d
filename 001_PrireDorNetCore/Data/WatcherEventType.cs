/*
 * Four kinds of watched change: creation, deletion, modification and unlocking.
 */
namespace PrireDor.Data
{
    public enum WatcherEventType
    {
        Created,
        Deleted,
        Changed,
        Unlocked,
    }
}
