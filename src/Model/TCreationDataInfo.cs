/*
 * One creation project holding its name, frame size, subtitle path, chosen AI model and commentary
 * mode, state and settings; a caller adds it with AddCreationData and uses the returned Fid to tie
 * subtitles and storyboard items to it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 创作工程
    /// </summary>
    public class TCreationDataInfo
    {
        [Key]
        public long Fid { get; set; }
        public string? FWorkName { get; set; }
        public int FWidth { get; set; }
        public int FHeight { get; set; }
        public string? FSrtFilePath { get; set; }
        public AIModelType FAIModelType { get; set; }
        public CommentaryMode FCommentaryMode { get; set; }
        public CreationState FMissionState { get; set; }
        public string? FStateContent { get; set; }
        public string? FExtendRemark { get; set; }
        public string? FUploadFileKey { get; set; }
        public string? FDrawingSettings { get; set; }
        public string? FAICmdSummary { get; set; }
        /// <summary>
        /// JSON text of a BGMCreationStorageModel, written by UpdateBGMInfo.
        /// </summary>
        public string? FSelectBGMTypeInfo { get; set; }
        public string? FSelectBGMFileInfo { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
