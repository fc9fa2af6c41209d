/*
 * Holds a task with its title, priority, status, dates and active flag, an optional organization,
 * and the notes added to it through TaskNote.
 */
using System;
using System.Collections.Generic;

namespace LanvoLix.Licensing
{
    public class Task
    {
        public Task()
        {
            TaskNotes = new HashSet<TaskNote>();
        }

        public long TaskID { get; set; }
        public long? OrgID { get; set; }
        public string Title { get; set; }
        public int? Priority { get; set; }
        /// <summary>
        /// CreatedBy is required, while AssignedTo and AssignedDate are nullable, so a task can
        /// exist with no assignee.
        /// </summary>
        public long CreatedBy { get; set; }
        public long? AssignedTo { get; set; }
        public DateTime? AssignedDate { get; set; }
        public string Status { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime CreateDate { get; set; }
        public bool Active { get; set; }

        public virtual Organization Organization { get; set; }
        public virtual Staff Staff { get; set; }
        public virtual Staff Staff1 { get; set; }
        public virtual ICollection<TaskNote> TaskNotes { get; set; }
    }
}
