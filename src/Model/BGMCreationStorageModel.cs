namespace DramaSnip.Model
{
    /// <summary>
    /// 工程选中的背景音乐类型或文件，以 JSON 存储
    /// </summary>
    public class BGMCreationStorageModel
    {
        public long Id { get; set; }
        public string? Name { get; set; }
    }
}
