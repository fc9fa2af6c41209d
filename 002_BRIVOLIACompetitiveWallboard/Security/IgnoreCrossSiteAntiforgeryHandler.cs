using _BRIVOLIA_Competitive_Wallboard.Handlers;

namespace _BRIVOLIA_Competitive_Wallboard.Security
{
    /// <summary>
    /// Cross-site requests are not given an antiforgery check of their own.
    /// </summary>
    public class IgnoreCrossSiteAntiforgeryHandler : IAntiforgeryHandler
    {
    }
}
