/*
 * Stores one AI summary text; tests expect repeats skipped and only the newest five kept.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DramaSnip.Model
{
    /// <summary>
    /// AI 摘要历史
    /// </summary>
    public class TAISummaryInfo
    {
        [Key]
        public long FId { get; set; }
        public string? FSummary { get; set; }
        public DateTime FCreateTime { get; set; }
    }
}
