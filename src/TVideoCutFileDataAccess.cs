/*
 * Stores and reads the video slice files found for a mission in the TVideoCutFile table, each with
 * a path and start and end times. InsertBatch fills in missing ids and creation times, sets the
 * mission id when one is given, and inserts the whole list in one transaction. The other methods
 * delete or read all slices of one mission.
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
    /// 索引到的视频切片文件
    /// </summary>
    public class TVideoCutFileDataAccess
    {
        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="list"></param>
        /// <param name="missionId"></param>
        public void InsertBatch(List<TVideoCutFile> list, long missionId = 0)
        {
            // One timestamp is shared by every item stamped in this call.
            var dx = DateTime.Now;
            var snow = new SnowflakeId(2, 8); //雪ID
            for (var i = 0; i < list.Count; i++)
            {
                var item = list[i];
                // Items that already have an id keep it; the list's objects are changed in place,
                // so the caller sees the new ids.
                if (item.Fid == 0) item.Fid = snow.NextId();
                if (item.FCreateTime == DateTime.MinValue) item.FCreateTime = dx;
                // A missionId left at its default 0 keeps each item's own mission id.
                if (missionId != 0) item.FMissionId = missionId;
            }
            
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Opened here because BeginTransaction needs an open connection.
                conn.Open();
                using var trans = conn.BeginTransaction();

                var sb = new StringBuilder();
                sb.AppendLine("INSERT INTO TVideoCutFile")
                    .AppendLine(" (Fid, FMissionId, FFilePath, FStartTime, FEndTime, FCreateTime) ")
                    .AppendLine(" VALUES(@Fid, @FMissionId, @FFilePath, @FStartTime, @FEndTime, @FCreateTime)");
                // Dapper runs the insert once per item; the affected row count is not returned to
                // the caller.
                conn.Execute(sb.ToString(), list);
                trans.Commit();
            }
        }

        /// <summary>
        /// 删除指定任务的索引到的视频切片
        /// </summary>
        /// <param name="missionId"></param>
        /// <returns></returns>
        public object DeleteVideoCutByMissionId(long missionId)
        {
            var result = 0;
            var sb = new StringBuilder();
            sb.Append("DELETE FROM TVideoCutFile WHERE FMissionId=@missionId ");
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // The returned object is the boxed count of deleted rows, 0 when the mission has
                // none.
                result += conn.Execute(sb.ToString(), new { missionId });
            }
            return result;
        }

        /// <summary>
        /// 获取指定任务的视频切片信息
        /// </summary>
        /// <param name="missionId"></param>
        /// <returns></returns>
        public List<TVideoCutFile> GetVideoCutsByMissionId(long missionId)
        {
            var list = new List<TVideoCutFile>();
            var sb = "SELECT * FROM TVideoCutFile WHERE FMissionId=@missionId ";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // There is no ORDER BY, so the slices come back in whatever order the database
                // returns them.
                list=conn.Query<TVideoCutFile>(sb.ToString(), new { missionId }).ToList();
            }
            return list;
        }
    }
}
