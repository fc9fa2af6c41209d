/*
 * Declares License in the licensing namespace as an empty class.
 */
namespace LanvoLix.Licensing
{
    public class License
    {
    }
}
