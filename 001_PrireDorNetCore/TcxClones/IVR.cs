/*
 * A DN acting as an IVR menu, with a name, a prompt file, a timeout, a DN used on timeout and a
 * Microsoft Exchange flag. It can be built empty or copied from a plain DN.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class IVR : DN
    {
        public IVR() : base() { }

        /// <summary>
        /// Formats as the number in brackets, then the name: Number 800 and Name Main give (800)
        /// Main, while a null Name leaves (800) and a trailing space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0}) {1}", this.Number, this.Name);
        }

        /// <summary>
        /// Copies only the shared DN fields below; Name, prompt and timeout settings keep their
        /// defaults and must be set afterwards.
        /// </summary>
        public IVR(DN baseObject)
        {
            AddressNumberOrData0 = baseObject.AddressNumberOrData0;
            AddressNumberOrData1 = baseObject.AddressNumberOrData1;
            AddressNumberOrData2 = baseObject.AddressNumberOrData2;
            AddressNumberOrData3 = baseObject.AddressNumberOrData3;
            AddressNumberOrData4 = baseObject.AddressNumberOrData4;
            AddressNumberOrData5 = baseObject.AddressNumberOrData5;
            AddressNumberOrData6 = baseObject.AddressNumberOrData6;
            AddressNumberOrData7 = baseObject.AddressNumberOrData7;
            AddressNumberOrData8 = baseObject.AddressNumberOrData8;
            GroupMembers = baseObject.GroupMembers;
            Groups = baseObject.Groups;
            IsRegistered = baseObject.IsRegistered;
            Number = baseObject.Number;
            VoiceMailBox = baseObject.VoiceMailBox;
        }
        
        public string Name { get; set; }        
        public string PromptFilename { get; set; }        
        public ushort Timeout { get; set; }        
        public DN TimeoutForwardDN { get; set; }        
        public bool UseMSExchange { get; set; }
    }
}
