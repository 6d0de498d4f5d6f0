/*
 * Key-value setting row; tests expect one row per FKey, and null values are removed by
 * DeleteNullData.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// 系统配置
    /// </summary>
    public class TSysConfig
    {
        [Key]
        public long FId { get; set; }
        public string? FKey { get; set; }
        public string? FVlaue { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
