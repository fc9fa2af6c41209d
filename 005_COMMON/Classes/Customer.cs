/*
 * Declares Customer in the licensing namespace as an empty class.
 */
namespace LanvoLix.Licensing
{
    public class Customer
    {
    }
}
