/*
 * Stores the video files mounted under a creation in TVideoFileInfo, with FCreationid as the owner
 * and FSotrNumber as the mount order within it. Adding a video reads the current highest order
 * number for its creation, stores the new file one above it, and returns the id and that number.
 * Other methods list the videos of one creation or all videos, fetch or delete one by Fid, and
 * change its stored video or subtitle path.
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
    /// 视频文件基本数据存储
    /// </summary>
    public class TVideoFileInfoDataAccess
    {
        /// <summary>
        /// 添加新的视频数据
        /// </summary>
        /// <param name="videoFileInfo"></param>
        /// <returns></returns>
        public (long Fid,int FSotrNumber) AddNewVideoFileInfo(TVideoFileInfo videoFileInfo)
        {
            string hql =
            @"INSERT INTO TVideoFileInfo 
(Fid,FCreationid, FSotrNumber, FOriginFilePath, FVideoTimeLength, FSubtitleFilePath, FCreateTime)
VALUES(@Fid,@FCreationid, @FSotrNumber, @FOriginFilePath, @FVideoTimeLength, @FSubtitleFilePath, @FCreateTime) ";
            // Only a zero Fid is replaced, so a caller-supplied id is inserted as given.
            if (videoFileInfo.Fid == 0)
            {
                SnowflakeId snow = new SnowflakeId(2, 8);
                videoFileInfo.Fid = snow.NextId();
            }

            // An unset creation time is filled with the current time; a time set by the caller is
            // kept.
            if (videoFileInfo.FCreateTime == DateTime.MinValue) videoFileInfo.FCreateTime = DateTime.Now;

            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                //首先获取当前数据库中视频挂载的最大值，然后+1赋值
                var sql = $"SELECT FSotrNumber FROM TVideoFileInfo WHERE FCreationid=@cid order by FSotrNumber DESC";
                // Errors are written to the console and thrown on to the caller.
                try
                {
                    // Sorted descending, the first row holds the highest number; with no videos
                    // yet, QueryFirstOrDefault<int> gives 0.
                    var order = conn.QueryFirstOrDefault<int>(sql, new { cid = videoFileInfo.FCreationid });
                    // Any order number set by the caller is overwritten: with existing numbers 1,
                    // 2 and 3 the new video gets 4, and the first video of a creation gets 1.
                    videoFileInfo.FSotrNumber = order + 1;
                    conn.Execute(hql, videoFileInfo);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }
            // Returns the id and order number that were actually written, which may differ from
            // what the caller passed in.
            return (videoFileInfo.Fid, videoFileInfo.FSotrNumber);
        }

        /// <summary>
        /// 获取任务下的所有挂载视频
        /// </summary>
        /// <param name="cid"></param>
        /// <returns></returns>
        public List<TVideoFileInfo> GetByMissionId(long cid)
        {
            List<TVideoFileInfo> list = new List<TVideoFileInfo>();
            // Sorted by creation time, oldest first, rather than by FSotrNumber.
            string hql = "SELECT * FROM TVideoFileInfo WHERE FCreationid=@cid ORDER BY FCreateTime ASC";
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                list = conn.Query<TVideoFileInfo>(hql, new { cid = cid }).ToList();
            }

            return list;
        }

        /// <summary>
        /// 获取全部的视频信息
        /// </summary>
        /// <returns></returns>
        public List<TVideoFileInfo> GetAllVideoFiles()
        {
            List<TVideoFileInfo> list = new List<TVideoFileInfo>();
            // Returns the videos of every creation together, newest first.
            string hql = "SELECT * FROM TVideoFileInfo ORDER BY FCreateTime DESC";
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                list = conn.Query<TVideoFileInfo>(hql).ToList();
            }

            return list;
        }

        /// <summary>
        /// 根据Fid删除
        /// </summary>
        /// <param name="id"></param>
        public void DeleteByFid(long id)
        {
            string hql = "DELETE FROM TVideoFileInfo WHERE Fid=@id";
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // A missing id deletes nothing and raises no error.
                conn.Execute(hql, new { id = id });
            }
        }

        /// <summary>
        /// 根据Id查询
        /// </summary>
        /// <param name="id"></param>
        public TVideoFileInfo GetById(long id)
        {
            TVideoFileInfo result = null;
            string hql = "SELECT * FROM TVideoFileInfo WHERE Fid=@id";
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Returns null when no row has this id; QuerySingleOrDefault throws if more than
                // one row does.
                result = conn.QuerySingleOrDefault<TVideoFileInfo>(hql, new { id = id });
            }

            return result;
        }

        /// <summary>
        /// 根据id修改视频文件路径
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newFilePath"></param>
        public void UpdateFilePathById(long id, string newFilePath)
        {
            string hql = "UPDATE TVideoFileInfo SET FOriginFilePath=@newFilePath WHERE Fid=@id";
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Only the stored path changes; nothing here touches the file on disk.
                conn.Execute(hql, new { newFilePath = newFilePath, id = id });
            }
        }

        public int UpdateSubtitleFilePathById(long id, string newFilePath)
        {
            var result = 0;
            string hql = "UPDATE TVideoFileInfo SET FSubtitleFilePath=@newFilePath WHERE Fid=@id";
            using (IDbConnection conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Returns the number of updated rows, 0 when the id does not exist.
                result=conn.Execute(hql, new { newFilePath = newFilePath, id = id });
            }

            return result;
        }
    }
}
