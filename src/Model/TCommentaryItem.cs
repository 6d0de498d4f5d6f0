/*
 * One storyboard row of a project, made from subtitle sentences, with columns for picture
 * descriptions, generated text, video files and voice length; its table gets one column per
 * property in declaration order, as the tests check.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 解说分镜
    /// </summary>
    public class TCommentaryItem
    {
        [Key]
        public long Fid { get; set; }
        public long FMissionId { get; set; }
        /// <summary>
        /// 字幕句子Id，合并后为逗号连接的多个Id
        /// </summary>
        public string? FSourceScentenctId { get; set; }
        public int FNumber { get; set; }
        public string? FOriginContent { get; set; }
        public string? FPictureDesc { get; set; }
        public string? FAIGenerateContent { get; set; }
        public string? FPictureDescTranslated { get; set; }
        public string? FVideoFilePath { get; set; }
        public string? FVideoFileIds { get; set; }
        /// <summary>
        /// Times stay SRT-style text such as 00:00:01,000, copied from the sentence.
        /// </summary>
        public string? FStartTime { get; set; }
        public string? FEndTime { get; set; }
        public bool FIsEnabled { get; set; }
        /// <summary>
        /// 配音时长，总毫秒数
        /// </summary>
        public double FVoiceTimeLength { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
