/*
 * Serializable flag saying whether an extension is logged in to a queue.
 */
using System;

namespace PrireDor.Models.DTO
{
    [Serializable]
    public class QueueLoginStatus
    {
        public string QueueNumber { get; set; }
        public string ExtensionNumber { get; set; }
        public bool IsLoggedIn { get; set; }
    }
}
