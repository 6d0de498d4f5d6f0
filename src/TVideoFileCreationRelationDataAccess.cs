/*
 * Keeps the binding between a video file and the storyboard it belongs to in
 * TVideoFileCreationRelation, with FCreationId holding the storyboard id. AddOrUpdate keeps a
 * single binding per video: it checks for an existing row and updates it instead of inserting a
 * new one. AddBatch inserts a list in one transaction without that check. The storyboard-id
 * methods delete or read the bindings for a set of storyboards and return early on a null or empty
 * set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using DramaSnip.Global;
using DramaSnip.Model;
using DramaSnip.Util;

namespace DramaSnip.Repository
{
    /// <summary>
    /// 视频文件与分镜的归属关系绑定表
    /// </summary>
    public class TVideoFileCreationRelationDataAccess
    {
        public void AddOrUpdate(TVideoFileCreationRelation relation)
        {
            // Only a zero FId is replaced; on update the caller's object carries the stored id.
            if (relation.FId == 0)
            {
                SnowflakeId snow = new SnowflakeId(2, 8);
                relation.FId = snow.NextId();
            }

            // Only an unset time is filled; on the update path this time is written over the
            // stored creation time.
            if (relation.FCreateTime == DateTime.MinValue) relation.FCreateTime = DateTime.Now;
            //一个视频仅支持绑定一个分镜,所以存在视频media的绑定关系的时候需要更新绑定关系
            string hql = "SELECT COUNT(1) FROM TVideoFileCreationRelation WHERE FVideoId=@FVideoId ";
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Counts the existing rows for this video to choose between update and insert.
                var countResult = conn.ExecuteScalar<int>(hql, new { FVideoId = relation.FVideoId });
                if (countResult > 0)
                {
                    // The update keeps the existing row's FId, which the caller's object is given,
                    // and replaces its creation and time.
                    relation.FId = conn.ExecuteScalar<long>("SELECT FId FROM TVideoFileCreationRelation WHERE FVideoId=@FVideoId ", relation);
                    // The UPDATE matches on FVideoId, so if several rows exist for the video, all
                    // of them are rebound to the new storyboard.
                    hql =
                        "UPDATE TVideoFileCreationRelation SET FCreationId=@FCreationId ,FCreateTime=@FCreateTime  WHERE FVideoId=@FVideoId ";
                }
                else
                {
                    hql =
                        @"INSERT INTO TVideoFileCreationRelation(FId, FCreationId, FVideoId, FCreateTime)  
    VALUES(@FId, @FCreationId, @FVideoId, @FCreateTime) ";
                }
                //已存在视频与分镜的绑定关系，则直接更新视频与分镜的绑定关系
                conn.Execute(hql, relation);
            }
        }

        /// <summary>
        /// 批量添加视频文件与分镜的绑定关系
        /// </summary>
        /// <returns></returns>
        public int AddBatch(List<TVideoFileCreationRelation> relations)
        {
            // Null or empty input returns 0 without opening a connection.
            if (relations == null || relations.Count == 0) return 0;
            var result = 0;
            var snow = new SnowflakeId(2, 8); //雪ID
            foreach (var item in relations)
            {
                // Each item without an id gets one from the same generator; items that already
                // have an id keep theirs.
                if (item.FId == 0) item.FId = snow.NextId();
                // The time is read separately for each item, so items in one batch can differ
                // slightly in creation time.
                if (item.FCreateTime == DateTime.MinValue) item.FCreateTime = DateTime.Now;
            }

            var hql =
            @"INSERT INTO TVideoFileCreationRelation(FId, FCreationId, FVideoId, FCreateTime)  
    VALUES(@FId, @FCreationId, @FVideoId, @FCreateTime) ";
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Open();
                using var trans = conn.BeginTransaction();

                // Executed once per relation; the result is the summed count of inserted rows.
                result = conn.Execute(hql.ToString(), relations);
                trans.Commit();
            }

            return result;
        }

        /// <summary>
        /// 根据分镜id集合删除视频文件与分镜关系
        /// </summary>
        /// <param name="storyboardIds"></param>
        public void DeleteByStoryboardIds(List<long> storyboardIds)
        {
            if (storyboardIds == null || storyboardIds.Count == 0) return;
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                string hql = "DELETE FROM TVideoFileCreationRelation WHERE FCreationId IN @storyboardIds";
                // Dapper expands the id list into the IN clause, so every binding of the listed
                // storyboards is removed.
                conn.Execute(hql.ToString(), new { storyboardIds = storyboardIds });
            }
        }

        /// <summary>
        /// 根据分镜id集合批量查询视频文件与分镜关系
        /// </summary>
        /// <param name="creationIds"></param>
        public List<TVideoFileCreationRelation> GetByStoryboardIds(List<long> creationIds)
        {
            var result = new List<TVideoFileCreationRelation>();
            if (creationIds == null || creationIds.Count == 0) return result;
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Bindings come back oldest first by FCreateTime; empty input was already answered
                // with an empty list above.
                var sb = "SELECT * FROM TVideoFileCreationRelation WHERE FCreationId IN @storyboardIds  ORDER BY FCreateTime";
                result = conn.Query<TVideoFileCreationRelation>(sb, new { storyboardIds = creationIds }).ToList();
            }

            return result;
        }
    }
}
