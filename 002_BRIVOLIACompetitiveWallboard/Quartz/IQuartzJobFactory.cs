namespace _BRIVOLIA_Competitive_Wallboard.Quartz
{
    /// <summary>
    /// The periodic work of the wallboard (see WallboardUpdaterService).
    /// </summary>
    public interface IQuartzJobFactory
    {
    }
}
