/*
 * Event category tags, and an enable or disable request value.
 */
namespace PrireDor.Models
{
    public enum EventType
    {
        General,
        Registration,
        Recordings,
        Voicemails,
        CDR
    }
    public enum EventStateRequest
    {
        enable,
        disable
    }
}
