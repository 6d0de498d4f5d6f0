/*
 * Gives a storyboard its voice role; tests expect AddOrUpdate to keep one row per FStoryBoardId
 * and replace the role.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 分镜的配音角色
    /// </summary>
    public class TVoiceStoryBoardRelation
    {
        [Key]
        public long FId { get; set; }
        public long FVoiceRoleId { get; set; }
        public long FStoryBoardId { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
