namespace _BRIVOLIA_Competitive_Wallboard.Handlers
{
    /// <summary>
    /// How the app treats antiforgery for requests from other sites.
    /// </summary>
    public interface IAntiforgeryHandler
    {
    }
}
