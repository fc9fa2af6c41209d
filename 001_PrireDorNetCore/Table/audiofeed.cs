/*
 * Row shape for an audio feed keyed by idaudiofeed, with a pipe name, a type, playback flags and
 * integer limits for announcement pauses and volume.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class audiofeed
    {
        [Key]
        public Int32 idaudiofeed { get; set; }
        public String pipename { get; set; }
        public Int32 feedtype { get; set; }
        public String thename { get; set; }
        public Boolean nonstop { get; set; }
        public Boolean playannouncements { get; set; }
        /// <summary>
        /// Both pause bounds are plain integers, and nothing here keeps the minimum at or below the
        /// maximum.
        /// </summary>
        public Int32 minannouncementpause { get; set; }
        public Int32 maxannouncementpause { get; set; }
        public Int32 maxvolume { get; set; }
        public Boolean autogain { get; set; }
    }
}
