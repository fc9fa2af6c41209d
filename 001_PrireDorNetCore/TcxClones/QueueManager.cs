/*
 * Links a DN to a Queue it manages.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class QueueManager
    {
        public DN DN { get; set; }
        public Queue Queue { get; set; }
    }
}
