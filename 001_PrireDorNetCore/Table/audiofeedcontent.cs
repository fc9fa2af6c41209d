/*
 * Row shape for one content entry of an audio feed, whose fkidaudiofeed matches the audiofeed key
 * idaudiofeed, carrying a name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class audiofeedcontent
    {
        [Key]
        public Int32 idaudiofeedcontent { get; set; }
        public Int32 fkidaudiofeed { get; set; }
        public String thename { get; set; }
    }
}
