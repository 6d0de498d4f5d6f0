namespace DramaSnip.Model
{
    /// <summary>
    /// 解说模式
    /// </summary>
    public enum CommentaryMode
    {
    }
}
