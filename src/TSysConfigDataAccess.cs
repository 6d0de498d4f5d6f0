/*
 * Keeps key/value settings in the TSysConfig table, with the value column named FVlaue.
 * AddOrSetValue counts the rows for a key and then takes one of three paths: it inserts a new row,
 * updates the existing one, or only logs a warning when the key occurs more than once. Its lock
 * makes this check-then-write sequence run one call at a time per instance of the class. The other
 * methods read one value or all rows, delete rows whose value is NULL, and run VACUUM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using DramaSnip.Global;
using DramaSnip.Model;
using DramaSnip.Util;

namespace DramaSnip.Repository
{
    /// <summary>
    /// 系统配置
    /// </summary>
    public class TSysConfigDataAccess
    {
        /// <summary>
        /// 添加或者编辑系统配置项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddOrSetValue(string key, string value)
        {
            // The lock object belongs to this instance, so calls on two different instances do not
            // wait for each other.
            lock (ConfigKeyLock)
            {
                var count = GetValueCount(key);
                if (count == 0)
                {
                    using var conn =
                        DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId);
                    var config = new TSysConfig();
                    var snow = new SnowflakeId(2, 8);
                    config.FId = snow.NextId();
                    config.FKey = key;
                    config.FVlaue = value;
                    config.FCreateTime = DateTime.Now;
                    var sb =
                        $"INSERT INTO TSysConfig(FId, FKey, FVlaue, FCreateTime) VALUES(@FId,@FKey,@FVlaue,@FCreateTime) ";
                    var value1 = conn.Execute(sb, config);
                }
                else if (count > 1)
                {
                    // With duplicate keys nothing is written; the new value is dropped and only
                    // the warning remains.
                    LogHelper.Warn("此处存在重复Key:" + key + "  ");
                }
                else
                {
                    // Exactly one row exists on this path, so the update changes just that row.
                    SetValue(key, value);
                }
            }
        }
        private object ConfigKeyLock { get; set; } = new object();


        public int GetValueCount(string key)
        {
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = $"SELECT COUNT(1) FROM TSysConfig WHERE FKey=@key ";

                // COUNT always yields one row, so the result is the number of rows with this key,
                // 0 when the key is absent.
                return conn.QueryFirstOrDefault<int>(sb, new { key });
            }
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetValue(string key)
        {
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = "SELECT * FROM TSysConfig WHERE FKey=@key";

                var value = conn.QueryFirstOrDefault<TSysConfig>(sb, new { key });

                // Returns the first matching row's value, which is null both when the key is
                // missing and when its stored value is NULL.
                if (value != null) return value.FVlaue;
            }

            return null;
        }

        /// <summary>
        /// 更改当前系统配置项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public string SetValue(string key, string value)
        {
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Changes every row with this key; when the key is absent nothing is written and
                // no row is added.
                var sb = $"UPDATE TSysConfig SET FVlaue=@value WHERE FKey=@key";
                conn.Execute(sb, new { key, value });
            }

            // The return value is always the empty string and carries no outcome.
            return string.Empty;
        }

        /// <summary>
        /// 获取所有配置项
        /// </summary>
        /// <returns></returns>
        public List<TSysConfig> GetAll()
        {
            var configList = new List<TSysConfig>();
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = $"SELECT * FROM TSysConfig";

                var value = conn.Query<TSysConfig>(sb, new { });

                // Returns the rows when any exist, otherwise the empty list created above, so
                // callers never get null.
                if (value != null && value.Count() > 0) return value.ToList();
            }

            return configList;
        }

        /// <summary>
        /// 删除无效数据
        /// </summary>
        public void DeleteNullData()
        {
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                // Removes keys whose value is NULL, which GetValue would otherwise report the same
                // way as a missing key.
                var sb = $"DELETE FROM TSysConfig WHERE FVlaue is NULL";

                conn.Execute(sb, new { });
            }
        }

        public void Vacuum()
        {
            using (var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId))
            {
                var sb = $" VACUUM;  ";

                conn.Execute(sb, new { });
            }
        }
    }
}
