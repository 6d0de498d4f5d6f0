/*
 * Binds a video to a storyboard; tests expect AddOrUpdate to keep one row per FVideoId, rebinding
 * a video rather than adding a row.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 视频文件与分镜的绑定关系
    /// </summary>
    public class TVideoFileCreationRelation
    {
        [Key]
        public long FId { get; set; }
        /// <summary>
        /// 分镜Id
        /// </summary>
        public long FCreationId { get; set; }
        public long FVideoId { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
