/*
 * Reads and writes TVoiceCoverInfo rows in the current user's SQLite database through Dapper, with
 * each method opening and disposing its own connection for GlobalDefine.UserId. Inserts fill in a
 * generated id and a creation time when the caller leaves them at their defaults, and write both
 * back into the passed object.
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
    public class TVoiceCoverInfoDataAccess
    {


        public int AddNewVoiceCoverInfo(TVoiceCoverInfo voiceCover)
        {

            int result = 0;
            string sql = @"INSERT INTO TVoiceCoverInfo 
(Fid, FCharacterName, FOriginAudioPath, FAuditionText, FAuditionVoiceFilePath, FCreatime)
VALUES(@Fid, @FCharacterName, @FOriginAudioPath, @FAuditionText, @FAuditionVoiceFilePath, @FCreatime) ";

            // A zero Fid is replaced by a new SnowflakeId value, so afterwards the caller's object
            // carries the id that was stored.
            if (voiceCover.Fid == 0)
            {
                var idwork = new SnowflakeId(2, 8);
                voiceCover.Fid = idwork.NextId();
            }
            // DateTime.MinValue is the default of an unset DateTime, so it is read as no time
            // given and replaced by local Now.
            if (voiceCover.FCreatime == DateTime.MinValue)
            {
                voiceCover.FCreatime = DateTime.Now;
            }
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Dapper binds each @-named parameter from the object property of the same name;
                // the result is the affected row count, 1 when the insert succeeds.
                result = conn.Execute(sql, voiceCover);
            }

            return result;

        }
        public List<TVoiceCoverInfo> GetAllVoiceCover()
        {
            var resultlst = new List<TVoiceCoverInfo>();
            // Newest covers come first.
            string sql = @"SELECT * FROM TVoiceCoverInfo ORDER BY FCreatime DESC";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                resultlst = conn.Query<TVoiceCoverInfo>(sql).ToList();
            }
            return resultlst;
        }

        public void DeleteByFid(long id)
        {
            string sql = @"DELETE FROM TVoiceCoverInfo WHERE Fid=@id";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Execute(sql,new { id = id });
            }
        }

        public List<TVoiceCoverInfo> GetByIds(List<long> ids)
        {
            var resultlst = new List<TVoiceCoverInfo>();
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = new StringBuilder();
                var param = new { ids = ids };
                // Dapper expands IN @ids into one parameter per list element; unlike
                // GetAllVoiceCover, results come oldest first.
                sb.Append(@"SELECT * FROM TVoiceCoverInfo WHERE Fid IN @ids  ORDER BY FCreatime");
                resultlst = conn.Query<TVoiceCoverInfo>(sb.ToString(), param).ToList();
            }
            return resultlst;
        }
        public void UpdateAuditionTextBy(long id,string auditionText )
        {
            // An unknown id updates no row and raises no error.
            string sql = @"UPDATE TVoiceCoverInfo SET FAuditionText=@auditionText WHERE Fid=@id";
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                conn.Execute(sql, new { id=id,auditionText=auditionText});
            }
        }
    }
}
