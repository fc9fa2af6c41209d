namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    /// <summary>
    /// A queue (or department) as shown in the selectors, and an extension's saved queue/department preference lists.
    /// </summary>
    public class QueueDisplayInfo
    {
        public string? QueueNumber { get; set; }
        public string? QueueName { get; set; }
        public int DepartmentId { get; set; }
        public string? DepartmentName { get; set; }
        /// <summary>
        /// The saved queue and department preference lists, each held as a single string.
        /// </summary>
        public string? Queueslist { get; set; }
        public string? Departmentlist { get; set; }
    }
}
