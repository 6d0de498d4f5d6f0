/*
 * One plugin's record; the tests expect AddOrUpdatePluginInfo to find an existing row by FPluginId
 * and replace its name, version and file, so each plugin id keeps one row.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 插件信息
    /// </summary>
    public class TPluginInfo
    {
        [Key]
        public long Fid { get; set; }
        public string? FPluginId { get; set; }
        public string? FPluginName { get; set; }
        public string? FileName { get; set; }
        public string? FileDirectory { get; set; }
        public string? FIconUrl { get; set; }
        public string? FVersion { get; set; }
        public string? FDescription { get; set; }
        public DateTime FUpdateTime { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
