/*
 * A two-member enum in which True is 0 and False is 1, so an int cast gives the opposite of
 * Convert.ToInt32 on a bool.
 */
namespace LanvoLix.Common.Utils
{
    public enum ParseBooleanDefault
    {
        True,
        False
    }
}
