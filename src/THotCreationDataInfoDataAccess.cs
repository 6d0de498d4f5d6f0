/*
 * Stores and reads rows of the THotCreationDataInfo table, which holds a work's name, film name
 * and video paths together with a match result and a HotCreationState. Each call opens its own
 * connection for GlobalDefine.UserId and closes it before returning. AddCreationData inserts a row
 * with a generated id and creation time. UpdateCreationMatchContentById and
 * UpdateCreationStateById then change that row by Fid, and GetMatchListContent reads the match
 * result back.
 */
using Dapper;
using DramaSnip.Model;
using DramaSnip.Util;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
 
using DramaSnip.Global;

namespace DramaSnip.Repository
{
	public class THotCreationDataInfoDataAccess
	{
        /// <summary>
        /// Uses the same defaults as the TCreationDataInfo insert: a zero Fid gets a new
        /// SnowflakeId value and an unset FCreateTime gets the current time, both written back into
        /// data. Returns the rows inserted and the Fid used.
        /// </summary>
        public async Task<(int count, long fid)> AddCreationData(THotCreationDataInfo data)
        {
            int count = 0;
            DateTime now = DateTime.Now;
            SnowflakeId snow = new SnowflakeId(2, 8);
            if (data.Fid == 0)
            {
                data.Fid =snow.NextId();
            }
            if (data.FCreateTime == DateTime.MinValue)
            {
                data.FCreateTime = now;
            }
            StringBuilder sb = new StringBuilder();
            // FMatchContent is not part of the insert. UpdateCreationMatchContentById writes it
            // later.
            sb.Append($"INSERT INTO THotCreationDataInfo (Fid, FWorkName, FFilmName,  ")
                .Append($" FHotFilmVideoPath,FOriginVideoPaths,FStateContent,FMissionState,FExtendRemark, FCreateTime) ")
                .Append($" VALUES (@Fid, @FWorkName, @FFilmName,")
                .Append($"  @FHotFilmVideoPath,@FOriginVideoPaths,@FStateContent,@FMissionState ,@FExtendRemark,@FCreateTime)");

            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count = await conn.ExecuteAsync(sb.ToString(), data);
            }

            return (count, data.Fid);
        }
        /// <summary>
        ///  查询所有的数据
        /// </summary>
        /// <returns></returns>
        public async Task<List<THotCreationDataInfo>> GetAllCreationList()
        {
            List<THotCreationDataInfo>?  result = null;
            string strSql = "SELECT * FROM THotCreationDataInfo ORDER BY FCreateTime DESC";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // QueryAsync yields an empty sequence for an empty table, so the result is an
                // empty list rather than null. Otherwise rows come newest first.
                result = (await conn.QueryAsync<THotCreationDataInfo>(strSql)).ToList();
            }
            return result;
        }

        public async Task<bool> CheckNameExists(string name)
        {
            int result = 0;
            string strSql = "SELECT COUNT(1) FROM THotCreationDataInfo WHERE FWorkName=@name";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Counts works with this exact FWorkName. The method returns true when at least
                // one exists.
                result = (await conn.QueryAsync<int>(strSql,new {name})).FirstOrDefault();
            }
            return result>0;
        
        }
        /// <summary>
        /// 根据Id删除数据
        /// </summary>
        /// <param name="missionId"></param>
        /// <returns></returns>
        public int DeleteCreationById(long missionId)
        {
            int result = 0;
            string strSql = "DELETE FROM THotCreationDataInfo WHERE Fid=@id";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // The anonymous member id feeds the @id placeholder. Returns the number of deleted
                // rows.
                result = conn.Execute(strSql,new { id = missionId });
            }
            return result;
        }
        /// <summary>
        /// 更新爆款比对的列表
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="matchContent"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public int UpdateCreationMatchContentById(long missionId, string matchContent,HotCreationState state)
        {
            int result = 0;
            // Match content and state are set in one statement, so both columns change together.
            string strSql = "UPDATE THotCreationDataInfo SET FMatchContent=@matchContent,FMissionState=@state WHERE Fid=@id";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                result = conn.Execute(strSql, new { id = missionId,matchContent,state });
            }
            return result;
        }

        /// <summary>
        /// 获取爆款比对的列表
        /// </summary>
        /// <param name="missionId"></param>
        /// <returns></returns>
        public string GetMatchListContent(long missionId)
        {
            string result = string.Empty;
            string strSql = "SELECT  FMatchContent FROM THotCreationDataInfo WHERE Fid=@id";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // FirstOrDefault yields null when no row has this id.
                result = conn.Query<string>(strSql, new { id = missionId }).FirstOrDefault();
            }
            return result;
        }
        /// <summary>
        /// 更新爆款工程状态
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="missionState"></param>
        /// <returns></returns>
        public int UpdateCreationStateById(long missionId,HotCreationState missionState)
        {
            int result = 0;
            // Changes only the state and leaves FMatchContent as it is.
            string strSql = "UPDATE THotCreationDataInfo SET FMissionState=@state WHERE Fid=@id";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                result = conn.Execute(strSql, new { id = missionId, state=missionState });
            }
            return result;
        }
        /// <summary>
        /// 按照Id获取数据
        /// </summary>
        /// <param name="missionId"></param>
        /// <returns></returns>
        public THotCreationDataInfo? GetCreationById(long missionId)
        {
            THotCreationDataInfo? result = null;
           string strSql = "SELECT  * FROM THotCreationDataInfo WHERE Fid=@id";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Returns the full row, or null when the id is unknown.
                result = conn.Query<THotCreationDataInfo>(strSql, new { id = missionId }).FirstOrDefault();
            }
            return result;
        }
    }
}
