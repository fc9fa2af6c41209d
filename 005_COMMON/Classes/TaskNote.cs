/*
 * Holds one dated note on a task, written by a staff member, joined to both through TaskID and
 * StaffID and their navigations.
 */
using System;

namespace LanvoLix.Licensing
{
    public class TaskNote
    {
        public long TaskNoteID { get; set; }
        public long TaskID { get; set; }
        public long StaffID { get; set; }
        public DateTime NoteDate { get; set; }
        public string Notes { get; set; }

        public virtual Staff Staff { get; set; }
        public virtual Task Task { get; set; }
    }
}
