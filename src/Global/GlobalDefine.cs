namespace DramaSnip.Global
{
    /// <summary>
    /// 全局定义
    /// </summary>
    public static class GlobalDefine
    {
        /// <summary>
        /// 当前用户，数据访问类按它打开用户的数据库
        /// </summary>
        public static long UserId { get; set; }
    }
}
