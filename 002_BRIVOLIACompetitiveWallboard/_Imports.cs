/*
 * Declares an empty class whose only method, Execute, has no body.
 */
namespace _BRIVOLIA_Competitive_Wallboard
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
