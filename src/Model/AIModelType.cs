namespace DramaSnip.Model
{
    /// <summary>
    /// AI 模型
    /// </summary>
    public enum AIModelType
    {
    }
}
