/*
 * Holds an id and video ids; without [Key] it gets no table.
 */
namespace DramaSnip.Model
{
    /// <summary>
    /// 分镜与其视频文件Id
    /// </summary>
    public class StoryboardItemModel
    {
        public long Id { get; set; }
        public string? VideoIds { get; set; }
    }
}
