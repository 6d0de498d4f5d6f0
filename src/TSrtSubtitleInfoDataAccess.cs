/*
 * Stores and reads subtitle sentence rows in the TSrtSubtitleInfo table, each tied through
 * FAttachId to a mission, over a connection obtained for GlobalDefine.UserId. Before writing,
 * batch insertion fills in a missing id and creation time and can set the mission. Later reads by
 * mission, id or id list then find these rows. Every lookup filters by FType, which defaults to 0.
 * Deletions remove the rows of one mission, a mission's rows older than a given time, or rows
 * whose mission no longer exists in TCreationDataInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using DramaSnip.Global;
using DramaSnip.Model;
using DramaSnip.Util;

namespace DramaSnip.Repository
{
    /// <summary>
    /// 字幕信息数据访问类
    /// </summary>
    public class TSrtSubtitleInfoDataAccess
    {
        /// <summary>
        /// 添加新字幕信息
        /// </summary>
        public int AddBatchNewScentence(List<TSrtSubtitleInfo> scentenceList, long? missionId = null)
        {
            var result = 0;
            // One timestamp is taken before the loop, so every row filled in by this call gets the
            // same creation time.
            var dx = DateTime.Now;
            var snow = new SnowflakeId(2, 8);
            //雪ID
            for (var i = 0; i < scentenceList.Count; i++)
            {
                var item = scentenceList[i];
                // Only a zero Fid is replaced, so rows that already carry an id keep it; the
                // caller's objects are changed in place.
                if (item.Fid == 0) item.Fid = snow.NextId();
                if (item.FCreateTime == DateTime.MinValue) item.FCreateTime = dx;
                // A non-null missionId overrides each row's own FAttachId; null leaves them as
                // given.
                if (missionId != null) item.FAttachId = missionId;
            }

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // The connection is opened here because a transaction can only begin on an open
                // connection.
                conn.Open();
                using var trans = conn.BeginTransaction();

                var sb = new StringBuilder();
                sb.Append("INSERT INTO TSrtSubtitleInfo")
                    .Append("(Fid, FAttachId, FNumber, FSentence, FTimeStart,FType,FEnIndex, FTimeEnd, FCreateTime) ")
                    .Append(
                        "VALUES(@Fid,@FAttachId,@FNumber, @FSentence, @FTimeStart,@FType,@FEnIndex, @FTimeEnd, @FCreateTime);");
                // Dapper runs the insert once per list element and returns the summed affected
                // rows, so three new sentences give 3; an empty list runs nothing and returns 0.
                result = conn.Execute(sb.ToString(), scentenceList);
                trans.Commit();
            }

            return result;
        }

        /// <summary>
        /// 获取指定分镜的结束时间
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetScentenceEndTimeById(long id, int type = 0)
        {
            var result = "";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = new StringBuilder();
                sb.Append("SELECT FTimeEnd FROM TSrtSubtitleInfo")
                    .Append(" WHERE Fid=@id AND FType=@type ");

                // Returns null when no row has this id and type, and otherwise the end time as
                // stored text.
                result = conn.QueryFirstOrDefault<string>(sb.ToString(), new { id, type });
            }

            return result;
        }

        /// <summary>
        /// 获取指定分镜的文本
        /// </summary>
        /// <returns></returns>
        public TSrtSubtitleInfo GetScentenceById(long id, int type = 0)
        {
            TSrtSubtitleInfo result = null;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = new StringBuilder();
                sb.Append("SELECT * FROM TSrtSubtitleInfo WHERE Fid=@id AND FType=@type  ");

                // Yields null when no row matches, so callers must check the result before using
                // it.
                result = conn.QueryFirstOrDefault<TSrtSubtitleInfo>(sb.ToString(), new { id, type });
            }

            return result;
        }

        /// <summary>
        /// 批量查询字幕信息
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public List<TSrtSubtitleInfo> GetSimpleContentByIds(List<long> ids, int type = 0)
        {
            List<TSrtSubtitleInfo> result = null;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = new StringBuilder();
                sb.Append(
                        "SELECT Fid,FSentence,FNumber,FTimeEnd,FTimeStart,FType,FEnIndex FROM TSrtSubtitleInfo WHERE Fid IN @ids AND FType=@type ORDER BY FCreateTime")
                    ;

                // Dapper expands the id list into the IN clause; only the listed columns are
                // filled, so other properties of the returned objects keep their defaults.
                result = conn.Query<TSrtSubtitleInfo>(sb.ToString(), new { ids, type }).ToList();
            }


            return result;
        }

        public int DeleteUnusedSubtitleData()
        {
            var result = 0;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // The left join keeps subtitle rows with no matching TCreationDataInfo row,
                // including rows with a null FAttachId, and those are the rows deleted.
                var sb =
                    @"DELETE FROM TSrtSubtitleInfo WHERE Fid IN(    SELECT tsi.Fid  FROM TSrtSubtitleInfo tsi LEFT JOIN TCreationDataInfo tdi ON tsi.FAttachId=tdi.Fid WHERE tdi.Fid IS NULL   )";

                result = conn.Execute(sb);
            }

            return result;
        }

        public int DeleteByMissionId(long missionId)
        {
            var result = 0;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb =
                    @"DELETE FROM TSrtSubtitleInfo WHERE FAttachId=@missionId";

                result = conn.Execute(sb, new { missionId });
            }
            // Logs the mission id and the number of deleted rows at warning level.
            LogHelper.log.Warn($"删除{missionId}字幕{result}条");
            return result;
        }

        public List<TSrtSubtitleInfo> GetByMissionId(long id, int type = 0)
        {
            var result = new List<TSrtSubtitleInfo>();
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Rows come back sorted by FId, with FNumber deciding the order only between equal
                // ids.
                var sb = "SELECT * FROM TSrtSubtitleInfo WHERE FAttachId=@id AND FType=@type ORDER BY FId,FNumber  ";
                result = conn.Query<TSrtSubtitleInfo>(sb, new { id, type }).ToList();
            }

            return result;
        }

        /// <summary>
        /// 移除指定时间之前的字幕
        /// </summary>
        /// <param name="id"></param>
        /// <param name="beforeTime"></param>
        /// <returns></returns>
        public int DeleteBeforeSubtitleByMissionId(long id, DateTime beforeTime)
        {
            var result = 0;
            var sb = new StringBuilder();
            // Only rows strictly older than beforeTime are removed; rows stamped exactly at that
            // time stay.
            sb.Append("DELETE FROM TSrtSubtitleInfo WHERE FAttachId=@id AND FCreateTime<@beforeTime ");

            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Returns the number of deleted rows, 0 when nothing matched.
                result += conn.Execute(sb.ToString(), new { id, beforeTime });
            }

            return result;
        }
    }
}
