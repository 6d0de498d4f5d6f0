/*
 * One subtitle sentence with its number, its text, and SRT-style start and end times;
 * AddBatchNewScentence stores a batch under a project, and GetByMissionId reads them back.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 字幕句子
    /// </summary>
    public class TSrtSubtitleInfo
    {
        [Key]
        public long Fid { get; set; }
        /// <summary>
        /// 所属工程Id
        /// </summary>
        public long? FAttachId { get; set; }
        public int FNumber { get; set; }
        public string? FSentence { get; set; }
        public string? FTimeStart { get; set; }
        public string? FTimeEnd { get; set; }
        public int FType { get; set; }
        public int FEnIndex { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
