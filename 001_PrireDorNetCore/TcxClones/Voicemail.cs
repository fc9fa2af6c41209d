/*
 * One voicemail's details under uppercase property names; the three timestamps are nullable
 * DateTime values, so a missing created, notified or heard time stays null.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class VoicemailXml
    {
        public string DURATION { get; set; }

        public string CALLER { get; set; }

        public string CALLER_NAME { get; set; }

        public string FILENAME { get; set; }

        public string FLAGS { get; set; }

        public DateTime? CREATED { get; set; }

        public DateTime? NOTIFIED { get; set; }

        public DateTime? HEARD { get; set; }
    }
}
