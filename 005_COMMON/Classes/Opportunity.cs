/*
 * Declares Opportunity in the licensing namespace as an empty class.
 */
namespace LanvoLix.Licensing
{
    public class Opportunity
    {
    }
}
