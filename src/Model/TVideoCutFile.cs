/*
 * One video slice with SRT-style times, filed under FMissionId; tests expect InsertBatch, when
 * given a mission id, to put every slice under it, overriding the slice's own id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 索引到的视频切片文件
    /// </summary>
    public class TVideoCutFile
    {
        [Key]
        public long Fid { get; set; }
        public long FMissionId { get; set; }
        public string? FFilePath { get; set; }
        public string? FStartTime { get; set; }
        public string? FEndTime { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
