/*
 * Stores links between storyboard entries and voice roles in TVoiceStoryBoardRelation for the
 * current user's database. AddOrUpdate uses FStoryBoardId as its upsert key, AddBatch inserts many
 * rows inside one transaction, and the list methods delete or read by sets of storyboard ids. Ids
 * come from SnowflakeId and creation times from the local clock when the caller leaves them unset.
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
    public class TVoiceStoryBoardRelationDataAccess
    {

        public void AddOrUpdate(TVoiceStoryBoardRelation relation)
        {
            // The generated FId is only stored on the insert path; the update path leaves the
            // existing row's FId as it was and gives it to the caller's object.
            if (relation.FId == 0)
            {
                var idwork = new SnowflakeId(2, 8);
                relation.FId = idwork.NextId();
            }
            // DateTime.MinValue means no time was given, so local Now is used.
            if(relation.FCreateTime == DateTime.MinValue)
            {
                relation.FCreateTime = DateTime.Now;
            }
            // Rows are matched by FStoryBoardId, not by FId, so an existing relation for the
            // storyboard gets its voice role replaced instead of a second row being added.
            string sql = @"SELECT COUNT(1) FROM TVoiceStoryBoardRelation WHERE FStoryBoardId=@FStoryBoardId ";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var count = conn.ExecuteScalar<int>(sql, new { FStoryBoardId = relation.FStoryBoardId });
                if (count > 0)
                {
                    // If several rows share the storyboard id, ExecuteScalar takes the first FId
                    // returned, while the UPDATE below changes all of them.
                    relation.FId = conn.ExecuteScalar<long>("SELECT FId FROM TVoiceStoryBoardRelation WHERE FStoryBoardId=@FStoryBoardId ", relation);
                    // The update also overwrites FCreateTime with the caller's value, or with Now
                    // when it was unset.
                    sql = @"UPDATE TVoiceStoryBoardRelation SET FVoiceRoleId=@FVoiceRoleId ,FCreateTime=@FCreateTime  WHERE FStoryBoardId=@FStoryBoardId ";
                }
                else
                {
                    sql = @"INSERT INTO TVoiceStoryBoardRelation(FId,FVoiceRoleId,FStoryBoardId,FCreateTime)  
VALUES(@FId,@FVoiceRoleId,@FStoryBoardId,@FCreateTime) ";
                }
                conn.Execute(sql, relation);
            }
        }
        public int AddBatch(List<TVoiceStoryBoardRelation> relations)
        {
            // Null or empty input returns 0 without opening a connection.
            if(relations == null || relations.Count==0)return 0;
            int result = 0;
            // One generator instance serves the whole batch, so every id assigned in the loop
            // comes from the same sequence.
            var idwork = new SnowflakeId(2, 8);
            foreach (var relation in relations)
            {
                if (relation.FId == 0)
                {
                    relation.FId = idwork.NextId();
                }
                if (relation.FCreateTime == DateTime.MinValue)
                {
                    relation.FCreateTime = DateTime.Now;
                }
            }

            string sql = @"INSERT INTO TVoiceStoryBoardRelation(FId,FVoiceRoleId,FStoryBoardId,FCreateTime)  
VALUES(@FId,@FVoiceRoleId,@FStoryBoardId,@FCreateTime) ";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // BeginTransaction needs an open connection, so it is opened explicitly here
                // instead of leaving that to Dapper.
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    // Passing a list makes Dapper run the INSERT once per element and return the
                    // summed affected rows, e.g. 3 relations give 3. Commit runs only after every
                    // insert has returned; an exception leaves the using block without it.
                    result = conn.Execute(sql, relations);
                    tran.Commit();
                }
            }
            return result;
        }


        public void DeleteByStoryBoardIds(List<long> storyboardIds)
        {
            // A null or empty list returns at once, so no DELETE is sent.
            if (storyboardIds == null || storyboardIds.Count == 0) return;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = new StringBuilder();
                var param = new { storyboardIds = storyboardIds };
                // Dapper expands the list into one parameter per storyboard id.
                sb.Append(@"DELETE FROM TVoiceStoryBoardRelation WHERE FStoryBoardId IN @storyboardIds");
                conn.Execute(sb.ToString(), param);
            }
        }
        public List<TVoiceStoryBoardRelation> GetByStoryBoardIds(List<long> storyboardIds)
        {
            var resultlst = new List<TVoiceStoryBoardRelation>();
            // Null or empty input gives an empty list without querying.
            if (storyboardIds == null || storyboardIds.Count == 0) return resultlst;
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = new StringBuilder();
                var param = new { storyboardIds = storyboardIds };
                // Results come oldest first by creation time.
                sb.Append(@"SELECT * FROM TVoiceStoryBoardRelation WHERE FStoryBoardId IN @storyboardIds  ORDER BY FCreateTime");
                resultlst = conn.Query<TVoiceStoryBoardRelation>(sb.ToString(), param).ToList();
            }
            return resultlst;
        }
    }
}
