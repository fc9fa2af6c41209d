/*
 * Row-change actions, matching TranAction member for member.
 */
namespace PrireDor.Models.Event
{
    public enum TcxEventAction
    {
        INSERT,
        UPDATE,
        DELETE
    }
}
