using System;
using System.IO;

namespace DramaSnip.Global
{
    /// <summary>
    /// 全局文件路径定义
    /// </summary>
    public static class GlobalFilePathDefine
    {
        /// <summary>
        /// The user's database file, &lt;ApplicationData&gt;/DramaSnip/USER_&lt;id&gt;/dramadata_&lt;id&gt;.db.
        /// Its folder is made when missing, so the first connection creates the file. The flag
        /// has no effect.
        /// </summary>
        public static string GetDramaSnipUserDbPath(string userId, bool flag)
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            var folder = Directory.CreateDirectory(Path.Combine(appData, "DramaSnip", "USER_" + userId));
            return Path.Combine(folder.FullName, $"dramadata_{userId}.db");
        }
    }
}
