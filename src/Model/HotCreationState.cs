namespace DramaSnip.Model
{
    /// <summary>
    /// 爆款比对工程状态
    /// </summary>
    public enum HotCreationState
    {
    }
}
