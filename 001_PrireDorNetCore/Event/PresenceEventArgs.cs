/*
 * Event data for a presence change: the extension, its current presence text and a custom message.
 */
using System;

namespace PrireDor.Models.Event
{
    public class PresenceEventArgs : EventArgs
    {
        public string Extension { get; set; }

        public string CurrentPresence { get; set; }

        public string CustomMessage { get; set; }
    }
}
