namespace DramaSnip.Model
{
    /// <summary>
    /// PRAGMA table_info 的一行
    /// </summary>
    public class SQLiteColumn
    {
        public string Name { get; set; } = string.Empty;
    }
}
