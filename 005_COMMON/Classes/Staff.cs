/*
 * Holds a staff member's name, email, creation date and active flag, and gathers the records that
 * point back to that person: knowledge base entries, notes, opportunities, reminders, phones,
 * tasks, task notes and time entries.
 */
using System;
using System.Collections.Generic;

namespace LanvoLix.Licensing
{
    public class Staff
    {
        /// <summary>
        /// All nine collections start as empty HashSets, so they can be added to without null
        /// checks.
        /// </summary>
        public Staff()
        {
            KnowledgeBases = new HashSet<KnowledgeBase>();
            Notes = new HashSet<Note>();
            Opportunities = new HashSet<Opportunity>();
            Reminders = new HashSet<Reminder>();
            StaffPhones = new HashSet<StaffPhone>();
            TaskNotes = new HashSet<TaskNote>();
            Tasks = new HashSet<Task>();
            Tasks1 = new HashSet<Task>();
            Times = new HashSet<Time>();
        }

        public long StaffID { get; set; }
        public string FName { get; set; }
        public string LName { get; set; }
        public string Email { get; set; }
        public DateTime CreatDate { get; set; }
        public bool Active { get; set; }

        public virtual ICollection<KnowledgeBase> KnowledgeBases { get; set; }
        public virtual ICollection<Note> Notes { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; }
        public virtual ICollection<Reminder> Reminders { get; set; }
        public virtual ICollection<StaffPhone> StaffPhones { get; set; }
        public virtual ICollection<TaskNote> TaskNotes { get; set; }
        public virtual ICollection<Task> Tasks { get; set; }
        /// <summary>
        /// A second Task collection beside Tasks, matching the two Staff links (Staff and Staff1)
        /// that Task carries.
        /// </summary>
        public virtual ICollection<Task> Tasks1 { get; set; }
        public virtual ICollection<Time> Times { get; set; }
    }
}
