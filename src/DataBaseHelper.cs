/*
 * Creates and updates the per-user SQLite schema from model classes by reflection. A connection
 * string is built from the user's database path, and every query opens its own short-lived
 * connection from it. For each model type with a [Key] property, InitialStaticTable looks the
 * table up in sqlite_master. It then either generates a CREATE TABLE from the public instance
 * properties or, when the table has fewer columns than properties, generates ALTER TABLE ADD
 * COLUMN statements for the missing ones. Property types map to SQLite column types through one
 * shared lookup.
 */
using DramaSnip.Global;
using DramaSnip.Util;
using Dapper;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

using System.Data.SQLite;
using DramaSnip.Model;

namespace DramaSnip.Repository
{

    /// <summary>
    /// 数据库操作
    /// </summary>
    public class DataBaseHelper
    {
        /// <summary>
        /// 获取链接
        /// </summary>
        /// <returns></returns>
        public static SQLiteConnection GetAvaliableConnection(long userid)
        {
            // Each call builds a new, unopened connection that the caller must dispose; Dapper
            // opens a closed connection on demand.
            var accessCode = GetUserDBConnectStr(userid);
            return new SQLiteConnection(accessCode);
        }

        
        public static string GetUserDBConnectStr(long userid)
        {
            var path = string.Empty;
            try { path = GlobalFilePathDefine.GetDramaSnipUserDbPath(userid.ToString(), false); }
            catch (Exception ex) { 
                // If the path lookup throws, the error is logged and a fixed fallback path is
                // used, so the method still returns a connection string.
                path = @"C:\Users\demo_user\AppData\Roaming\DramaSnip\USER_0\dramadata_0.db";
                LogHelper.log.Error(nameof(GetUserDBConnectStr), ex); 
            }



            // Version=3 selects the SQLite 3 file format for System.Data.SQLite.
            return string.Format("Data Source={0};Version=3", path);
        }



        /// <summary>
        /// 初始化
        /// </summary>
        public static void InitialStaticTable(long userid,List<Type> types )
        {
            // Any exception ends the whole run: the remaining types are skipped, the summary
            // counters are not logged, and the error is logged with the connection string and user
            // id.
            try
            {

                //筛选出包含主键的
                var modifyTypes = types.Where(t => t.GetProperties(
                    BindingFlags.Instance | BindingFlags.Public).Any(p => System.Attribute.IsDefined(p, typeof(System.ComponentModel.DataAnnotations.KeyAttribute))))
                    .ToList();
                // updatec counts tables created and addc counts columns added; they only feed the
                // summary log lines after the loop.
                int updatec = 0;
                int addc = 0;
                foreach (var type in modifyTypes)
                {
                    var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
                    if (!properties.Any(p => System.Attribute.IsDefined(p, typeof(System.ComponentModel.DataAnnotations.KeyAttribute))))
                    {
                        continue;
                    }
                    // The class name is used as the table name exactly as written and is
                    // interpolated into SQL, so it must be a valid SQLite identifier.
                    var tableName = type.Name;
                    string  tableNameResult = "";
                  
                    using (SQLiteConnection? conn = GetAvaliableConnection(userid))
                    {
                        string selectSql = " SELECT name FROM sqlite_master WHERE type='table' AND name=@tableName ";

                        // ExecuteScalar gives null when no row matches, and the case-insensitive
                        // comparison below then takes the create branch.
                        tableNameResult = conn.ExecuteScalar<string>(new CommandDefinition(
                                  selectSql, 
                                  new { tableName = tableName }));
                    }

                    //已存在表
                    if (tableName.Equals(tableNameResult, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var tableDefine = new List<SQLiteColumn>();
                        using (SQLiteConnection? conn = GetAvaliableConnection(userid))
                        {
                            string sql = $"PRAGMA table_info({tableName})";
                            tableDefine = conn.Query<SQLiteColumn>(sql).ToList();
                        }

                        // Only a column count below the property count triggers an update, so
                        // removed properties, or equal counts with different names, leave the
                        // table unchanged. Example: 5 properties against 4 columns adds the one
                        // property whose name matches no column, compared case-insensitively.
                        if (tableDefine.Count < properties.Count())
                        {
                            //列有添加   找到添加的列
                            var notExistColumn = properties
                                .Where(tc =>
                                {
                                    var col = tableDefine.Any(c => c.Name.Equals(tc.Name, StringComparison.InvariantCultureIgnoreCase));
                                    return !col;
                                })
                                .ToList();

                            var sql = GetAlterSqlByProperty(notExistColumn, tableName);

                            using (SQLiteConnection? conn = GetAvaliableConnection(userid))
                            {
                                // The ALTER script can hold several statements, one per column added.
                                var result = conn.QueryFirstOrDefault<int>(sql);
                                // addc grows by the number of properties found missing, not by
                                // anything the script returns.
                                addc += notExistColumn.Count;
                            }
                        }

                    }
                    //创建数据表
                    else
                    {
                        // Every public instance property becomes a column, and each [Key] property
                        // is marked PRIMARY KEY.
                        var sql = GetCreateSqlByProperty(properties, tableName);
                        using (SQLiteConnection? conn = GetAvaliableConnection(userid))
                        {
                            var result = conn.QueryFirstOrDefault<int>(sql);
                            updatec++;
                        }
                    }
                }
                if (addc > 0)
                {
                    LogHelper.LogInfo($"检测到表更改，已完成{addc}个列更改");
                }
                if (updatec > 0)
                {
                    LogHelper.LogInfo($"检测到表缺失，已完成{updatec}个表创建");
                }
            }
            catch (Exception ex)
            {
                LogHelper.log.Error("初始化表错误：ConnStr:" + GetUserDBConnectStr(userid) + " UserId:" + userid + ",,error:" + ex.Message, ex);
            }

        }


        /// <summary>
        /// properties is never empty here, because the caller only passes types that have at least
        /// one [Key] property.
        /// </summary>
        private static string GetCreateSqlByProperty(PropertyInfo[] properties,string tableName)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"CREATE TABLE {tableName} (");

            foreach (var prop in properties)
            {
                var sqliteType = GetSQLiteType(prop.PropertyType);
                var isKey = System.Attribute.IsDefined(prop, typeof(System.ComponentModel.DataAnnotations.KeyAttribute)) ? " PRIMARY KEY " : "";
                sb.Append($"  {prop.Name} {sqliteType} {isKey} ").AppendLine(",");
            }

            // AppendLine adds a comma plus Environment.NewLine; with the two-character Windows
            // line break, the three removed characters are that final comma and line break.
            // Example: "  Fid INTEGER  PRIMARY KEY  ,\r\n" ends as "  Fid INTEGER  PRIMARY KEY  "
            // before ");" is added.
            sb = sb.Remove(sb.Length - 3, 3); // 移除最后一个逗号和换行符
            sb.Append(");");
            return sb.ToString();
        }

        /// <summary>
        /// Emits one ALTER TABLE ADD COLUMN statement per line, so several missing columns become
        /// one multi-statement script run in a single call.
        /// </summary>
        private static string GetAlterSqlByProperty(List<PropertyInfo> needColumns, string tableName)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var prop in needColumns)
            {
                var sqliteType = GetSQLiteType(prop.PropertyType);
                //类型为键的就不把结尾标记为键了 
                sb.AppendLine($"ALTER TABLE {tableName} ADD COLUMN {prop.Name} {sqliteType} ;");
            }
            return sb.ToString();
        }


        /// <summary>
        /// Matches exact types only: nullable wrappers such as int? or DateTime? are not equal to
        /// their underlying type and fall through to TEXT, while enums map to INTEGER. Example:
        /// bool becomes INTEGER and Guid becomes TEXT.
        /// </summary>
        private static string GetSQLiteType(Type type)
        {
            if (type == typeof(int) || type == typeof(long) || type == typeof(bool))
                return "INTEGER";
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                return "REAL";
            if (type == typeof(string) || type == typeof(Guid))
                return "TEXT";
            if (type == typeof(DateTime))
                return "DATETIME";
            if (type == typeof(byte[]))
                return "BLOB";
            if (type.IsEnum)
                return "INTEGER";  // 枚举通常存储为整数
            return "TEXT"; // 默认为TEXT
        }
    }
}
