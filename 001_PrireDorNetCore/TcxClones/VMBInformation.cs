/*
 * Voicemail box counts: new messages and total messages.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class VMBInformation
    {        
        public int New { get; set; }        
        public int Total { get; set; }
    }

}
