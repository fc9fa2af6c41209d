namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    /// The call types of the QueueCalls table (DataAccess.ClearStuckCalls).
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Member order fixes the int values, with External as 0; reordering the members changes
        /// any value stored or compared as a number.
        /// </summary>
        public enum CallTypes
        {
            External,
            Inbound,
            Inbound2,
            Queue,
            Internal,
            Queue_Holding,
            External_NonMeeting
        }
    }
}
