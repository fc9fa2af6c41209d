namespace _BRIVOLIA_Competitive_Wallboard.Hubs
{
    /// <summary>
    /// The wallboard's link to the phone system's relay: set up once the database answers, then connected.
    /// </summary>
    public abstract class WallBoardRelay
    {
        /// <summary>
        /// Reports whether the relay could be set up; the summary has Connect follow it.
        /// </summary>
        public abstract bool SetupRelay();

        public abstract void Connect();
    }
}
