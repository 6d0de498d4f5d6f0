/*
 * Reads and writes rows of the TCreationDataInfo table in the per-user SQLite database. Each
 * method builds a SQL string, opens a connection from DataBaseHelper for GlobalDefine.UserId, runs
 * the statement through Dapper and disposes the connection before returning, so calls share no
 * connection or state. AddCreationData creates a row with its id and creation time filled in. The
 * update methods then change one or two columns of that row by its Fid. Listing queries sort
 * newest first by FCreateTime, and the count methods group rows by their CreationState value.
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
	public class TCreationDataInfoDataAccess
	{
        /// <summary>
        /// Inserts one work and returns the affected row count together with the Fid it was stored
        /// under. The Fid and FCreateTime defaults are written back into data, so the caller's
        /// object carries them afterwards.
        /// </summary>
        public async Task<(int count, long fid)> AddCreationData(TCreationDataInfo data)
        {
            int count = 0;
            DateTime now = DateTime.Now;
            // A new SnowflakeId generator is built on every call and is used only when the caller
            // left Fid at 0. A nonzero Fid is stored as given.
            SnowflakeId snow = new SnowflakeId(2, 8);
            if (data.Fid == 0)
            {
                data.Fid =snow.NextId();
            }
            // DateTime.MinValue is the default of an unset DateTime property, so an untouched
            // FCreateTime becomes the current local time.
            if (data.FCreateTime == DateTime.MinValue)
            {
                data.FCreateTime = now;
            }
            StringBuilder sb = new StringBuilder();
            // Columns not listed here, such as FUploadFileKey and the BGM fields, are left for the
            // later update methods to fill.
            sb.Append($"INSERT INTO TCreationDataInfo (Fid, FWorkName, FWidth, FHeight, FSrtFilePath, FAIModelType, FCommentaryMode, FMissionState, FStateContent,FExtendRemark, FDrawingSettings, FCreateTime) ")
                .Append(" VALUES (@Fid, @FWorkName, @FWidth, @FHeight, @FSrtFilePath ,@FAIModelType ,@FCommentaryMode ,@FMissionState ,@FStateContent,@FExtendRemark,@FDrawingSettings,@FCreateTime)");

            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Dapper binds each @name placeholder to the property of data with the same name.
                count = await conn.ExecuteAsync(sb.ToString(), data);
            }

            // Example: data with Fid 0 gets a generated id, and a successful insert returns (1,
            // that id).
            return (count,data.Fid);
        }

        /// <summary>
        /// Returns every row with all columns, newest FCreateTime first. An empty table yields an
        /// empty list.
        /// </summary>
        public List<TCreationDataInfo> GetCreationList()
        {
            List<TCreationDataInfo> dataInfos = new List<TCreationDataInfo>();
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT *  FROM TCreationDataInfo ");
            sb.Append(" ORDER BY FCreateTime DESC ");
            using (SQLiteConnection conn =DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                dataInfos = conn.Query<TCreationDataInfo>(sb.ToString()).ToList();
            }

            return dataInfos;
        }

        /// <summary>
        /// A lighter listing that loads only id, name, size, subtitle path and creation time,
        /// leaving the other properties at their defaults.
        /// </summary>
        public List<TCreationDataInfo> GetSimpleCreationList(long exceptId=0)
        {
            List<TCreationDataInfo> dataInfos = new List<TCreationDataInfo>();
            StringBuilder sb = new StringBuilder();
            sb.Append($"SELECT Fid, FWorkName, FWidth, FHeight, FSrtFilePath, FCreateTime ")
                .Append(" FROM TCreationDataInfo ");
            // The filter is added only for a positive exceptId. With the default 0 every row is
            // returned, while exceptId 42 returns all rows except the one with Fid 42.
            if (exceptId > 0)
            {
                sb.Append($" WHERE Fid <> @exceptId " );
            }
            sb.Append(" ORDER BY FCreateTime DESC ");
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                dataInfos = conn.Query<TCreationDataInfo>(sb.ToString(), new { exceptId }).ToList();
            }

            return dataInfos;
        }

        /// <summary>
        /// Loads the full row for one Fid, or null when no row has that id.
        /// </summary>
        public TCreationDataInfo? GetCreationById( long Id)
        {
            TCreationDataInfo? result = null;
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT *  FROM TCreationDataInfo ");
            sb.Append($" WHERE Fid=@Id ");
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                result = conn.QueryFirstOrDefault<TCreationDataInfo>(sb.ToString(), new { Id });
            }

            return result;
        }
        /// <summary>
        /// Returns the FUploadFileKey stored by UpdateUploadFileKey for this work.
        /// QueryFirstOrDefault gives null when the row is missing or the column holds NULL.
        /// </summary>
        public string GetFileIdById(long Id)
        {
            string? result = string.Empty;
            string strSql = "SELECT FUploadFileKey FROM TCreationDataInfo WHERE Fid=@Id ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                result = conn.QueryFirstOrDefault<string>(strSql.ToString(), new { Id });
            }

            return result;
        }

        /// <summary>
        /// Only Fid and FWorkName are selected, so the returned object has just those two
        /// properties filled. Returns null when the id is unknown.
        /// </summary>
        public TCreationDataInfo? GetCreationNameById(long Id)
        {
            TCreationDataInfo? result = null;
            StringBuilder sb = new StringBuilder();
            sb.Append($"SELECT Fid,FWorkName ")
                .Append(" FROM TCreationDataInfo ");
            sb.Append($" WHERE Fid=@Id ");
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                result = conn.QueryFirstOrDefault<TCreationDataInfo>(sb.ToString(), new { Id });
            }

            return result;
        }

        /// <summary>
        /// Returns the raw FDrawingSettings text of one work, or null if the row is missing or the
        /// column holds NULL.
        /// </summary>
        public string? GetDrawingSettingById(long Id)
        {
            string? result = null;
            StringBuilder sb = new StringBuilder();
            sb.Append($"SELECT  FDrawingSettings")
                .Append(" FROM TCreationDataInfo ");
            sb.Append($" WHERE Fid=@Id ");
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                result = conn.QueryFirstOrDefault<string>(sb.ToString(), new { Id });
            }

            return result;
        }

         // 按Id删除
         public int DeleteCreationById(long Id)
         {
             int result = 0;
             // Returns the number of deleted rows, which is 0 when no row has this Fid.
             string strSql = "DELETE FROM TCreationDataInfo WHERE Fid=@Id ";
             using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
             {
                 result = conn.Execute(strSql, new { Id });
             }

             return result;
         }

        /// <summary>
        /// 校验作品是否重名
        /// </summary>
        /// <param name="workName"></param>
        /// <returns></returns>
        public bool CheckExistsMissionName(string workName)
        {
            int count = 0;
            StringBuilder sb = new StringBuilder();
            // Counts rows whose FWorkName equals workName. Any count above zero means the name is
            // already used.
            sb.Append("SELECT COUNT(1) FROM TCreationDataInfo WHERE FWorkName=@workName ");
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count += conn.QueryFirstOrDefault<int>(sb.ToString(), new { workName });
            }
            return count > 0;
        }


        /// <summary>
        /// 更新作品选中的AI模型
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int UpdateSelectedAIModel(long cid, AIModelType type)
        {
            int count = 0;
            // Dapper sends an enum parameter as its underlying integer, so FAIModelType holds the
            // numeric value of AIModelType. Returns the rows updated, or 0 for an unknown cid.
            string strSql = "UPDATE TCreationDataInfo SET FAIModelType=@type WHERE Fid=@cid ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count += conn.Execute(strSql.ToString(), new { cid, type });
            }
            return count;
        }

        /// <summary>
        /// 更新作品选中的解说模式
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public int UpdateSelectedCommentaryMode(long cid, CommentaryMode mode)
        {
            int count = 0;
            // Follows the same pattern as UpdateSelectedAIModel, storing the CommentaryMode number
            // in FCommentaryMode.
            string strSql = "UPDATE TCreationDataInfo SET FCommentaryMode=@mode WHERE Fid=@cid ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count += conn.Execute(strSql.ToString(), new { cid, mode });
            }
            return count;
        }



        /// <summary>
        /// 更新工程状态
        /// </summary>
        /// <param name="fid"></param>
        /// <param name="state"></param>
        /// <param name="stateContent"></param>
        /// <returns></returns>
        public int  UpdateMissionState(long fid, CreationState state,string stateContent)
        {
            int count = 0;
            StringBuilder sb = new StringBuilder();
            // The state and its descriptive text are written in one statement, so both columns
            // change together for this row.
            sb.Append("UPDATE TCreationDataInfo SET ")
                .Append($" FMissionState=@state,FStateContent=@stateContent WHERE Fid=@fid ");
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count += conn.Execute(sb.ToString(), new { fid, state,stateContent });
            }
            return count;
        }


        /// <summary>
        /// 更新上传文件的key
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public int UpdateUploadFileKey(long cid, string fileId)
        {
            int count = 0;
            StringBuilder sb = new StringBuilder();
            // Stores the key that GetFileIdById later reads back.
            sb.Append("UPDATE TCreationDataInfo SET ")
                .Append($" FUploadFileKey=@fileId WHERE Fid=@cid ");
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count += conn.Execute(sb.ToString(), new { cid, fileId});
            }
            return count;
        }


        /// <summary>
        /// 读取最后的重绘设置
        /// </summary>
        /// <returns></returns>
        public string GeLastDrawSetting()
        {
            string result = "";
            // Picks the newest row whose FDrawingSettings is non-null and longer than one
            // character, so empty or one-character settings are skipped. QueryFirstOrDefault takes
            // only the first row and returns null when no row qualifies.
            string strSql = "SELECT FDrawingSettings FROM TCreationDataInfo WHERE FDrawingSettings IS NOT NULL AND LENGTH(FDrawingSettings) > 1 ORDER BY FCreateTime DESC ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {

              result= conn.QueryFirstOrDefault<string>(strSql);
            }
            return result;
        }

        /// <summary>
        /// 更新作品名称
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="missionName"></param>
        public void UpdateMissionName(long missionId, string missionName)
        {
            string result = "";
            // Renames one work by Fid. The statement itself does not check whether another work
            // already uses missionName.
            string strSql = "UPDATE TCreationDataInfo SET FWorkName=@missionName WHERE Fid=@missionId ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {

                result +=conn.Execute(strSql, new { missionId ,missionName}).ToString();
            }
        }
        /// <summary>
        /// 更新摘要
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="summary"></param>
        public void UpdateAISummary(long missionId, string summary)
        {
            string result = "";
            // Writes the summary text into FAICmdSummary, a column that AddCreationData does not
            // set.
            string strSql = "UPDATE TCreationDataInfo SET FAICmdSummary=@summary WHERE Fid=@missionId ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {

                result += conn.Execute(strSql, new { missionId, summary }).ToString();
            }
        }
        /// <summary>
        /// 更新画面尺寸
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void UpdateFrameSize(long missionId, int width,int height)
        {
            string result = "";
            // Width and height are updated together in one statement for the given work.
            string strSql = "UPDATE TCreationDataInfo SET FWidth=@width ,FHeight=@height  WHERE Fid=@missionId ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {

                result += conn.Execute(strSql, new { missionId, width,height }).ToString();
            }
        }


        /// <summary>
        /// 获取数量
        /// </summary>
        /// <returns></returns>
        public int GetUnCompleteCount()
        {
            int count = 0;
            // The enum values are cast to int and placed directly into the SQL text. The count
            // therefore covers every row whose state is neither CutWaveComplete nor
            // MatchBgmComplete, for example rows in WaitingRedraw.
            string strSql = $"SELECT COUNT(1) FROM TCreationDataInfo WHERE FMissionState <> {(int)CreationState.CutWaveComplete} AND FMissionState <>  {(int)CreationState.MatchBgmComplete} ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count =  conn.QueryFirstOrDefault<int>(strSql);
            }
            return count;
        }
        /// <summary>
        /// 全部状态未完成情况
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="toState"></param>
        public void UpdateUnCompleteState( CreationState fromState, CreationState toState)
        {
            string result = "";
            // Moves every row currently in fromState to toState in one statement, whatever its
            // Fid, with both enum values written into the SQL as integers. Example: if three rows
            // are in fromState, all three switch, and rows in other states are untouched.
            string strSql = $"UPDATE TCreationDataInfo SET FMissionState={(int)toState} WHERE FMissionState={(int)fromState} ";
            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                result += conn.Execute(strSql).ToString();
            }
        }

        /// <summary>
        /// 更新背景音乐信息
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="typeInfo"></param>
        /// <param name="bgmInfo"></param>
        /// <returns></returns>
        public int UpdateBGMInfo(long cid, BGMCreationStorageModel typeInfo, BGMCreationStorageModel bgmInfo)
        {
            int count = 0;
            // Both models are serialized with ToJson and stored as text: the type info goes in
            // FSelectBGMTypeInfo and the chosen file in FSelectBGMFileInfo.
            string strSql = "UPDATE TCreationDataInfo SET FSelectBGMTypeInfo=@bgmtype,FSelectBGMFileInfo=@bgm WHERE Fid=@cid ";

            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count += conn.Execute(strSql.ToString(), new {
                    bgmtype=typeInfo.ToJson(),
                    bgm=bgmInfo.ToJson(),
                    cid
                });
            }
            return count;
        }

        /// <summary>
        /// Counts rows in state WaitingRedraw or RedrawInternalError. Rows in any other state are
        /// not counted.
        /// </summary>
        public int GetWorkingCount()
        {
            int count = 0;
            string strSql = $"SELECT COUNT(1) FROM TCreationDataInfo WHERE FMissionState={(int)CreationState.WaitingRedraw} OR FMissionState={(int)CreationState.RedrawInternalError} ";

            using (SQLiteConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                count = conn.QueryFirstOrDefault<int>(strSql);
            }
            return count;
        }
    }
}
