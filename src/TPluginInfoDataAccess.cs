/*
 * Lists plugin records and saves them keyed by FPluginId. AddOrUpdatePluginInfo first checks
 * whether a row with the same FPluginId exists. It then either updates that row's descriptive
 * columns or inserts a full row with a generated id and timestamps.
 */
using Dapper;
using DramaSnip.Model;
using DramaSnip.Util;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using DramaSnip.Global;

namespace DramaSnip.Repository
{ /// <summary>
  /// 插件数据访问
  /// </summary>
	public class TPluginInfoDataAccess
    {
        public List<TPluginInfo> GetPluginList(string fid = "")
        {
            using SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId);

            string strSql = " SELECT * FROM TPluginInfo  ";
            // With a non-blank fid, only the matching row is returned, unsorted. Otherwise all
            // rows come back ordered by FUpdateTime ascending, then FCreateTime descending.
            if (!string.IsNullOrWhiteSpace(fid))
            {
                strSql += "WHERE Fid=@fid ";
            }
            else
            {
                strSql+=" ORDER BY FUpdateTime,FCreateTime DESC";
            }
              var cmd = new CommandDefinition(strSql, new { fid });

            return   conn.Query<TPluginInfo>(cmd).ToList();
        }
        /// <summary>
        /// 新增或编辑插件数据
        /// </summary>
        public void AddOrUpdatePluginInfo(TPluginInfo plug)
        { 
            using SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId);
            string strSql = "SELECT 1 FROM TPluginInfo WHERE FPluginId=@FPluginId ";
            // SELECT 1 yields 1 for an existing plugin, and QueryFirstOrDefault gives 0 when there
            // is none, which chooses the branch below.
            var hasVal=conn.QueryFirstOrDefault<int>(strSql, new { plug.FPluginId });
            string execSql = string.Empty;

            if (hasVal > 0)
            {
                // Updating leaves the stored row's Fid, FUpdateTime and FCreateTime unchanged.
                execSql = @"UPDATE TPluginInfo SET 
                        FPluginName=@FPluginName,FileDirectory=@FileDirectory,FileName=@FileName,
                        FIconUrl=@FIconUrl,FVersion=@FVersion,FDescription=@FDescription
                        WHERE FPluginId=@FPluginId ";
            }
            else
            {
                execSql = @" INSERT INTO TPluginInfo
                    (Fid, FPluginId, FPluginName, FileName, FileDirectory, FIconUrl, FVersion, FDescription, FUpdateTime, FCreateTime)
                    VALUES(@Fid, @FPluginId, @FPluginName, @FileName, @FileDirectory, @FIconUrl, @FVersion, @FDescription, @FUpdateTime, @FCreateTime) ";
            }
            // These defaults are filled after the statement is chosen and only the insert uses
            // them, though they are written into plug in both cases.
            if (plug.Fid == 0)
            {
                SnowflakeId snow = new SnowflakeId(2, 8);
                plug.Fid = snow.NextId();
            }
            var now = DateTime.Now;
            if (plug.FUpdateTime==DateTime.MinValue)
            {
                plug.FUpdateTime = now;
            }
            if (plug.FCreateTime == DateTime.MinValue)
            {
                plug.FCreateTime = now;
            }
            // Runs the chosen insert or update, binding its placeholders to plug's properties by
            // name.
            conn.ExecuteScalar<int>(execSql , plug);

        
        }
    }
}
