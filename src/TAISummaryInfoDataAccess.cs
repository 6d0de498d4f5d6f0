/*
 * Keeps a small table of AI summary texts in the current user's database connection. Inserts skip
 * any text that is already stored, and each insert can prune the oldest row. Reads return rows
 * newest first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using DramaSnip.Model;
using DramaSnip.Util;
using System;
using DramaSnip.Global;

namespace DramaSnip.Repository
{
    public class TAISummaryInfoDataAccess
    {
        /// <summary>
        /// Fills FId and FCreateTime on the passed object only when they are unset. Returns 0 for a
        /// duplicate; otherwise returns the number of rows the insert affected.
        /// </summary>
        public async Task<int> AddSummaryInfoAsync(TAISummaryInfo summaryInfo)
        {
            if (summaryInfo.FId == 0)
            {
                var idWorker = new SnowflakeId(2, 8);
                summaryInfo.FId = idWorker.NextId();
            }
            // DateTime.MinValue is the default of an unassigned DateTime, so a missing time gets
            // the local current time.
            if (summaryInfo.FCreateTime == DateTime.MinValue)
            {
                summaryInfo.FCreateTime = DateTime.Now;
            }
            using var connection = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId);
            // The duplicate check matches exact FSummary text.
            var existing = await connection.QueryFirstOrDefaultAsync<TAISummaryInfo>(
                "SELECT * FROM TAISummaryInfo WHERE FSummary = @FSummary", new { summaryInfo.FSummary });

            if (existing != null)
            {
                return 0;
            }

            var result = await connection.ExecuteAsync(@"
                INSERT INTO TAISummaryInfo (FId, FSummary, FCreateTime)
                VALUES (@FId, @FSummary, @FCreateTime)", summaryInfo);

            // For example, the sixth stored row gives a count of 6, which is over 5, so one oldest
            // row is deleted. Only one row is removed per call.
            var summariesCount = connection.QueryFirstOrDefault<int>("SELECT COUNT(1) FROM TAISummaryInfo ORDER BY FCreateTime DESC");
            if(summariesCount > 5)
            {
                // 删除最早的一条记录
                var earlyOneFid = connection.QueryFirstOrDefault<long>("SELECT FId FROM TAISummaryInfo ORDER BY FCreateTime ASC");
                await connection.ExecuteAsync("DELETE FROM TAISummaryInfo WHERE FId = @earlyOneFid", new { earlyOneFid });
            }

            // This counts only the inserted row and not the deletion.
            return result;
        }

        public async Task<List<TAISummaryInfo>> GetAllSummariesAsync()
        {
            using var connection = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId);
            var summaries = await connection.QueryAsync<TAISummaryInfo>("SELECT * FROM TAISummaryInfo ORDER BY FCreateTime DESC");
            return summaries.ToList();
        }
    }
}
