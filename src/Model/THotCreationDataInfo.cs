/*
 * One trending-video comparison project, holding the trending video path, the source video paths,
 * and the match result together with its state.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 爆款比对工程
    /// </summary>
    public class THotCreationDataInfo
    {
        [Key]
        public long Fid { get; set; }
        public string? FWorkName { get; set; }
        public string? FFilmName { get; set; }
        public string? FHotFilmVideoPath { get; set; }
        public string? FOriginVideoPaths { get; set; }
        public string? FStateContent { get; set; }
        public HotCreationState FMissionState { get; set; }
        public string? FExtendRemark { get; set; }
        /// <summary>
        /// Match result text, such as "[1,2]" in the tests, set together with the state.
        /// </summary>
        public string? FMatchContent { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
