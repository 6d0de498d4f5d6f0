/*
 * One cloned voice: a character name, source audio, and an audition text with its voice file;
 * AddNewVoiceCoverInfo is expected to fill Fid on the object it stores.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 声音复刻
    /// </summary>
    public class TVoiceCoverInfo
    {
        [Key]
        public long Fid { get; set; }
        public string? FCharacterName { get; set; }
        public string? FOriginAudioPath { get; set; }
        public string? FAuditionText { get; set; }
        public string? FAuditionVoiceFilePath { get; set; }
        public DateTime FCreatime { get; set; }
    }
}
