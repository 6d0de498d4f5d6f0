/*
 * One source video of a project, with its length and subtitle path.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 视频文件
    /// </summary>
    public class TVideoFileInfo
    {
        [Key]
        public long Fid { get; set; }
        /// <summary>
        /// 所属工程Id
        /// </summary>
        public long FCreationid { get; set; }
        /// <summary>
        /// 工程内的排序号
        /// </summary>
        public int FSotrNumber { get; set; }
        public string? FOriginFilePath { get; set; }
        public double FVideoTimeLength { get; set; }
        public string? FSubtitleFilePath { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
