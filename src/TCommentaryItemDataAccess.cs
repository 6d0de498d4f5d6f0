/*
 * Reads and writes rows of the TCommentaryItem table through Dapper, with every method taking its
 * own connection from DataBaseHelper for GlobalDefine.UserId and releasing it before returning.
 * Rows are keyed by Fid, grouped by FMissionId, ordered within a mission by FNumber, and hidden or
 * shown through FIsEnabled. FSourceScentenctId can hold a comma-separated list when several source
 * entries were merged into one row. Methods that take a list pass it straight to Dapper, which
 * runs the statement once per element and returns the summed affected-row count. Renumbering,
 * enabling and splitting methods change FNumber and FIsEnabled across many rows at once, so later
 * reads by number or by enabled state see those changes.
 */
using Dapper;
using DramaSnip.Model;
using DramaSnip.Util;
using DramaSnip.Global;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DramaSnip.Repository
{
    /// <summary>
    /// Stateless repository: it keeps no fields, so an instance can be created per call or shared.
    /// </summary>
    public class TCommentaryItemDataAccess
    {
        /// <summary>
        /// Prepares every item in place before inserting, so the caller's objects carry their new
        /// Fid, creation time and mission id afterwards. The return value is the total number of
        /// inserted rows, and an empty list inserts nothing and returns 0.
        /// </summary>
        public int AddBatchStoryboardItem(List<TCommentaryItem> itemList, long? missionId = null)
        {
            var cnt = 0;
            // One timestamp for the whole batch gives every new row the same FCreateTime, which
            // matters for the FCreateTime ordering in GetStoryboardListByMissionId and the cutoff
            // in DeleteBeforeStoryItemByMissionId.
            var dt = DateTime.Now;
            var snowflakeId = new SnowflakeId(2, 8);
            for (int i = 0; i < itemList.Count; i++)
            {
                var storyboardItem = itemList[i];

                // A Fid of 0 counts as not yet assigned, and only those items get a generated id,
                // so ids the caller already set are kept.
                if (storyboardItem.Fid == 0)
                    storyboardItem.Fid = snowflakeId.NextId();

                // DateTime.MinValue is the default of an unset DateTime, so only items without a
                // creation time receive the batch timestamp.
                if (storyboardItem.FCreateTime == DateTime.MinValue)
                    storyboardItem.FCreateTime = dt;
                // When a mission id is supplied it overwrites the FMissionId of every item,
                // including items that already had one.
                if (missionId.HasValue)
                    storyboardItem.FMissionId = missionId.Value;
            }
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // The connection must be open before BeginTransaction can be called on it.
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    StringBuilder sql = new StringBuilder();
                    sql.AppendLine("INSERT INTO TCommentaryItem")
                            .AppendLine(" (Fid, FMissionId, FSourceScentenctId, FNumber, FOriginContent, FPictureDesc,FAIGenerateContent, ")
                            .AppendLine("  FPictureDescTranslated, FVideoFilePath,FStartTime,FEndTime, FIsEnabled, FVoiceTimeLength, FCreateTime)")
                            .AppendLine(" VALUES(@Fid, @FMissionId, @FSourceScentenctId, @FNumber, @FOriginContent, @FPictureDesc, @FAIGenerateContent, ")
                            .AppendLine(" @FPictureDescTranslated, @FVideoFilePath, @FStartTime, @FEndTime, @FIsEnabled, @FVoiceTimeLength, @FCreateTime)");
                    // Because itemList is an enumerable parameter, Dapper runs the INSERT once per
                    // item, binding each property to the matching @name, and adds up the counts.
                    cnt = conn.Execute(sql.ToString(), itemList);
                    transaction.Commit();
                }
            }
            return cnt;
        }

        /// <summary>
        /// Passing null for isEnabled returns enabled and disabled rows alike; the default true
        /// returns only enabled rows. Results are ordered by FCreateTime, so rows inserted in one
        /// batch share a timestamp and have no further order among themselves.
        /// </summary>
        public List<TCommentaryItem> GetStoryboardListByMissionId(long missionId, bool? isEnabled = true)
        {
            List<TCommentaryItem> data = new List<TCommentaryItem>();

            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT * FROM TCommentaryItem ").AppendLine(" WHERE FMissionId=@missionId ");
            if (isEnabled != null)
            {
                // The flag is formatted into the SQL text as True or False rather than bound as a
                // parameter.
                sql.AppendLine($" AND FIsEnabled={isEnabled}  ");
            }
            sql.AppendLine(" ORDER BY FCreateTime ASC ");

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                data = conn.Query<TCommentaryItem>(sql.ToString(), new { missionId }).ToList();
            }
            return data;
        }

        /// <summary>
        /// The duration is stored as total milliseconds, for example 2.5 seconds becomes 2500; a
        /// non-matching id updates nothing and nothing is returned.
        /// </summary>
        public void UpdateVoiceTimeLength(long id, TimeSpan tLength)
        {
            StringBuilder sql = new StringBuilder();
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                sql = new StringBuilder("UPDATE TCommentaryItem SET FVoiceTimeLength=@timelength  ");

                sql.Append("WHERE FId=@id ");
                conn.Execute(sql.ToString(), new { id, timelength = tLength.TotalMilliseconds });
            }
        }

        /// <summary>
        /// Both bounds are inclusive and disabled rows are included: start 3 and end 5 returns
        /// numbers 3, 4 and 5, while a start above the end returns an empty list.
        /// </summary>
        public List<TCommentaryItem> GetRangeByNumber(int autoSplitStartNumber, int autoSplitEndNumber, long missionId)
        {
            List<TCommentaryItem> data = new List<TCommentaryItem>();
            string sql = "SELECT * FROM TCommentaryItem WHERE FNumber>=@autoSplitStartNumber AND FNumber<=@autoSplitEndNumber AND FMissionId=@missionId";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                data = conn.Query<TCommentaryItem>(sql, new { autoSplitStartNumber, autoSplitEndNumber, missionId }).ToList();
            }
            return data;
        }

        /// <summary>
        /// Only an exact match on FSourceScentenctId counts, so a merged row whose value is "7,8"
        /// is not found for scenId "7". Among matches the lowest FNumber wins, and null comes back
        /// when none match.
        /// </summary>
        public TCommentaryItem? GetStoryboardByScenId(string missionId, string scenId)
        {
            TCommentaryItem? data = null;
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT *  ").AppendLine(" FROM TCommentaryItem ")
                  .AppendLine(" WHERE FMissionId=@missionId AND FSourceScentenctId=@scenId ")
                  .AppendLine(" ORDER BY FNumber ASC ");

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                data = conn.QueryFirstOrDefault<TCommentaryItem>(sql.ToString(), new { missionId, scenId });
            }
            return data;
        }

        /// <summary>
        /// Only the listed columns are read, so FAIGenerateContent, FVideoFilePath and
        /// FVoiceTimeLength stay at their default values on the returned object. The first row by
        /// FNumber is returned, or null.
        /// </summary>
        public TCommentaryItem? GetStoryboardByNumber(string missionId, int num)
        {
            TCommentaryItem? data = null;
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT FId, FMissionId, FSourceScentenctId, FNumber, FOriginContent, FPictureDesc,  ")
                .Append(" FPictureDescTranslated, FStartTime,FEndTime, FIsEnabled, FCreateTime ")
                  .AppendLine(" FROM TCommentaryItem ")
                  .AppendLine(" WHERE FMissionId=@missionId AND FNumber=@num ")
                  .AppendLine(" ORDER BY FNumber ASC ");


            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                data = conn.QueryFirstOrDefault<TCommentaryItem>(sql.ToString(), new { missionId, num });
            }
            return data;
        }

        /// <summary>
        /// Re-enables every row of the mission whose source id equals scenId exactly and returns
        /// how many rows were changed.
        /// </summary>
        public int UpdateStoryboardByScenId(string missionId, string scenId, int number)
        {
            int cnt = 0;
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE TCommentaryItem SET ")
                .Append(" FIsEnabled=1 WHERE FMissionId=@missionId AND FSourceScentenctId=@scenId ");

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt += conn.Execute(sql.ToString(), new { missionId, scenId, number });
            }
            return cnt;
        }

        /// <summary>
        /// Writes the source id, picture description, video file ids and translated description of
        /// each item, matched by Fid, and returns the summed count.
        /// </summary>
        public int UpdateBatchStoryItemCommonData(List<TCommentaryItem> list)
        {
            int cnt = 0;
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE TCommentaryItem SET")
              .Append(" FSourceScentenctId=@FSourceScentenctId, FPictureDesc=@FPictureDesc,FVideoFileIds=@FVideoFileIds, ")
              .Append(" FPictureDescTranslated=@FPictureDescTranslated ")

              .Append(" WHERE Fid=@Fid ");
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    cnt = conn.Execute(sql.ToString(), list);
                    transaction.Commit();
                }
            }
            return cnt;
        }
        /// <summary>
        /// Writes the source id, time range and enabled flag of each item by Fid, the fields that
        /// change when rows are merged or unmerged.
        /// </summary>
        public int UpdateBatchStoryItemMergedData(List<TCommentaryItem> list)
        {
            int cnt = 0;
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE TCommentaryItem SET ")
              .Append(" FSourceScentenctId=@FSourceScentenctId, ")
              .Append(" FStartTime=@FStartTime,FEndTime=@FEndTime,FIsEnabled=@FIsEnabled ")

              .Append(" WHERE Fid=@Fid ");
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    cnt = conn.Execute(sql.ToString(), list);
                    transaction.Commit();
                }
            }
            return cnt;
        }
        /// <summary>
        /// Writes each item's FNumber by Fid; unlike the other batch updates it opens no
        /// transaction.
        /// </summary>
        public int UpdateBatchStoryItemNumber(List<TCommentaryItem> list)
        {
            int cnt = 0;
            string sql = "UPDATE TCommentaryItem SET FNumber=@FNumber WHERE Fid=@Fid";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt = conn.Execute(sql, list);
            }
            return cnt;
        }
        /// <summary>
        /// Writes both the picture description and its translation per Fid.
        /// </summary>
        public int UpdateBatchStoryDesc(List<TCommentaryItem> list)
        {
            int cnt = 0;
            string sql = "UPDATE TCommentaryItem SET FPictureDesc=@FPictureDesc,FPictureDescTranslated=@FPictureDescTranslated WHERE Fid=@Fid";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    cnt = conn.Execute(sql, list);
                    transaction.Commit();
                }
            }
            return cnt;
        }
        /// <summary>
        /// Writes only the translated description per Fid, leaving FPictureDesc as it is.
        /// </summary>
        public int UpdateBatchStoryDescTranslated(List<TCommentaryItem> list)
        {
            int cnt = 0;
            string sql = "UPDATE TCommentaryItem SET FPictureDescTranslated=@FPictureDescTranslated WHERE Fid=@Fid";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    cnt = conn.Execute(sql, list);
                    transaction.Commit();
                }
            }
            return cnt;
        }
        /// <summary>
        /// Opens a gap after story.FNumber: with story number 4 and enabled rows 5, 6 and 7, those
        /// become 6, 7 and 8, leaving 5 free. Disabled rows keep their numbers.
        /// </summary>
        public int UpdateBatchStoryItemNumberByMissionId(TCommentaryItem story)
        {
            int cnt = 0;
            string sql = "UPDATE TCommentaryItem SET FNumber=FNumber+1 WHERE FMissionId=@FMissionId AND FNumber>@FNumber AND FIsEnabled=true";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt = conn.Execute(sql, story);
            }
            return cnt;
        }
        /// <summary>
        /// Closes a gap after story.FNumber: with number 4 and reduceNum 2, enabled rows 7 and 8
        /// become 5 and 6. Disabled rows are not renumbered.
        /// </summary>
        public int UpdateNumberReduceFromNumber(TCommentaryItem story, int reduceNum)
        {
            int cnt = 0;
            string sql = "UPDATE TCommentaryItem SET FNumber=FNumber-@reduceNum WHERE FMissionId=@missionId AND FNumber>@number AND FIsEnabled=true ";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt = conn.Execute(sql, new { missionId = story.FMissionId, number = story.FNumber, reduceNum });
            }
            return cnt;
        }
        /// <summary>
        /// Hides each listed row by Fid; no other column changes and rows stay in the table.
        /// </summary>
        public int DisableBatchStoryItem(List<TCommentaryItem> list)
        {
            int cnt = 0;
            var sql = new StringBuilder();
            sql.Append("UPDATE TCommentaryItem SET FIsEnabled=false WHERE Fid=@Fid ");

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt += conn.Execute(sql.ToString(), list);
            }
            return cnt;
        }

        public int DisableBatchStoryItemBySenId(List<long> sendIds)
        {
            int cnt = 0;
            var sql = new StringBuilder();
            sql.Append("UPDATE TCommentaryItem SET FIsEnabled=FALSE WHERE FSourceScentenctId IN @sendIds ");

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt += conn.Execute(sql.ToString(), new { sendIds });
            }
            return cnt;
        }
        /// <summary>
        /// Removes every row of the mission, enabled or not, and returns the deleted count boxed as
        /// an object.
        /// </summary>
        public object DeleteStoryItemByMissionId(long missionId)
        {
            int cnt = 0;
            var sql = new StringBuilder();
            sql.Append("DELETE FROM TCommentaryItem WHERE FMissionId=@missionId ");

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt += conn.Execute(sql.ToString(), new { missionId });
            }
            return cnt;
        }
        /// <summary>
        /// Deletes the mission's rows created strictly before beforeTime; rows stamped exactly at
        /// that time are kept.
        /// </summary>
        public int DeleteBeforeStoryItemByMissionId(long id, DateTime beforeTime)
        {
            int cnt = 0;
            var sql = new StringBuilder();
            sql.Append("DELETE FROM TCommentaryItem WHERE FMissionId=@id AND FCreateTime<@beforeTime ");

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt += conn.Execute(sql.ToString(), new { id, beforeTime });
            }
            return cnt;
        }

        /// <summary>
        /// Rewrites only the source id of one row by Fid and returns 0 or the number of matching
        /// rows.
        /// </summary>
        public int UpdateStorySplitedContentById(TCommentaryItem sItem)
        {
            int cnt = 0;
            string sql = "UPDATE TCommentaryItem SET  FSourceScentenctId=@FSourceScentenctId  WHERE Fid=@Fid ";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                cnt = conn.Execute(sql, sItem);
            }
            return cnt;
        }

        /// <summary>
        /// Stores each row's merged source id list and its new start and end times by Fid.
        /// </summary>
        public void UpdateMergedSubtitleId(List<TCommentaryItem> storyboardItems)
        {
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    string sql = "UPDATE TCommentaryItem SET FSourceScentenctId=@FSourceScentenctId, FStartTime=@FStartTime,FEndTime=@FEndTime WHERE Fid=@Fid";
                    conn.Execute(sql, storyboardItems);
                    transaction.Commit();
                }
            }
        }
        /// <summary>
        /// Both statements run inside one transaction and cover only FNumber values from startNum
        /// to endNum inclusive.
        /// </summary>
        public void SplitRangeStories(int startNum, int endNum, long missionId)
        {
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    //拆分多张图片合并的字幕
                    string sql = "UPDATE TCommentaryItem SET " +
                              " FSourceScentenctId=SUBSTR(FSourceScentenctId, 1, INSTR(FSourceScentenctId, ',') - 1) " +
                              " WHERE FMissionId=@missionId AND FSourceScentenctId LIKE '%,%' AND FNumber>=@startNum AND FNumber<=@endNum  ; ";

                    // The first statement keeps the text before the first comma, so "12,13,14"
                    // becomes "12". The LIKE filter matters because without a comma INSTR gives 0
                    // and the length would be -1.
                    var cnt = conn.Execute(sql, new { startNum, endNum, missionId });

                    //启用被合并的字幕
                    sql = " UPDATE TCommentaryItem SET FIsEnabled=1 " +
                          " WHERE FMissionId=@missionId AND FIsEnabled=0 AND FNumber>=@startNum AND FNumber<=@endNum ; ";

                    conn.Execute(sql, new { startNum, endNum, missionId });
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Within the mission, returns rows whose source id contains a comma and whose number lies
        /// in the range, plus every disabled row whatever its number. The parentheses keep the
        /// mission filter on both branches.
        /// </summary>
        public List<TCommentaryItem> GetRangeStories(int startNum, int endNum, long missionId)
        {
            var data = new List<TCommentaryItem>();

            string sql = "SELECT * FROM TCommentaryItem " +
                      " WHERE FMissionId=@missionId AND ((FSourceScentenctId LIKE '%,%' AND FNumber>=@startNum AND FNumber<=@endNum) OR " +
                      " (FIsEnabled=0)) ; ";

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                data = conn.Query<TCommentaryItem>(sql.ToString(), new { startNum, endNum, missionId }).ToList();
            }

            return data;
        }

        /// <summary>
        /// Enables rows whose Fid lies strictly between lastFid and the Fid the subquery returns
        /// for an enabled row above lastFid. For example, lastFid 10, disabled 11 and 12, enabled
        /// 13 gives 11 and 12 enabled. No mission filter applies, and with no enabled row above,
        /// the comparison with NULL matches nothing.
        /// </summary>
        public int UpdateStoryEnableRange(long lastFid)
        {
            int cnt = 0;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                string sql = @$"UPDATE TCommentaryItem SET FIsEnabled=1 
                            WHERE Fid >@fid  AND Fid < (
	                            SELECT  Fid FROM TCommentaryItem ti WHERE ti.Fid >@fid AND ti.FIsEnabled = 1 LIMIT 1
                            )";
                cnt += conn.Execute(sql, new { fid = lastFid });
            }
            return cnt;
        }

        /// <summary>
        /// Returns one FNumber per row whose source id exactly equals one of ids; the query sets no
        /// order.
        /// </summary>
        public List<int> GetStoryNumberByScentenceId(List<string> ids, long missionId)
        {
            var data = new List<int>();

            string sql = "SELECT FNumber FROM TCommentaryItem " +
                      " WHERE FMissionId=@missionId AND FSourceScentenctId IN @ids";

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                data = conn.Query<int>(sql.ToString(), new { missionId, ids }).ToList();
            }

            return data;
        }

        /// <summary>
        /// Returns null both when no row has that Fid and when the column holds NULL, because
        /// QueryFirstOrDefault replaces the initial empty string.
        /// </summary>
        public string GetGenerateContentById(long id)
        {
            string data = string.Empty;

            string sql = "SELECT FAIGenerateContent FROM TCommentaryItem " +
                      " WHERE Fid=@id";

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                data = conn.QueryFirstOrDefault<string>(sql.ToString(), new { id });
            }

            return data;
        }

        /// <summary>
        /// Returns every row of the mission, including disabled ones, in no specified order.
        /// </summary>
        public List<TCommentaryItem> GetStoriesByMissionId(long id)
        {
            var data = new List<TCommentaryItem>();

            string sql = "SELECT * FROM TCommentaryItem " +
                      "WHERE FMissionId=@id";

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                data = conn.Query<TCommentaryItem>(sql.ToString(), new { id }).ToList();
            }

            return data;
        }

        /// <summary>
        /// Every row of the mission with that number is updated, so duplicate numbers all receive
        /// the same content.
        /// </summary>
        public int UpdateAIGenerateContentByNumber(int number, long missionId, string content)
        {
            int cnt = 0;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                string sql = @$"UPDATE TCommentaryItem SET FAIGenerateContent=@content 
                            WHERE FMissionId=@missionId AND FNumber=@number ";
                cnt += conn.Execute(sql, new { number, missionId, content });
            }
            return cnt;
        }

        /// <summary>
        /// Replaces the generated content of one row by Fid and returns the affected count.
        /// </summary>
        public int UpdateAIGenerateContentById(long id, string content)
        {
            int cnt = 0;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                string sql = @$"UPDATE TCommentaryItem SET FAIGenerateContent=@content 
                            WHERE Fid=@id ";
                cnt += conn.Execute(sql, new { id, content });
            }
            return cnt;
        }

        public int UpdateVideoIds(List<StoryboardItemModel> resList)
        {
            int cnt = 0;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    string sql = @$"UPDATE TCommentaryItem SET FVideoFileIds=@VideoIds WHERE Fid=@Id ";
                    cnt += conn.Execute(sql, resList);
                    transaction.Commit();
                }
            }
            return cnt;
        }
    }
}
