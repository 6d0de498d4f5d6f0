/*
 * Checks DataBaseHelper's connection and table setup against DbTest's temporary folder. Two nested
 * namespaces each declare a class named TUpgradeProbe, the second with two more properties, so the
 * same table can be set up twice and gain columns. The tests cover the per-user file path and
 * connection string, the fallback when the path lookup throws, which model types become tables,
 * and adding columns to a table that already holds data.
 */
using System.IO;
using System.Linq;
using Dapper;
using DramaSnip.Global;
using DramaSnip.Repository;
using Xunit;

namespace DramaSnip.Tests
{
    namespace OldModel
    {
        public class TUpgradeProbe
        {
            [System.ComponentModel.DataAnnotations.Key]
            public long Fid { get; set; }
        }
    }

    namespace NewModel
    {
        public class TUpgradeProbe
        {
            [System.ComponentModel.DataAnnotations.Key]
            public long Fid { get; set; }
            public string? FName { get; set; }
            public double FLength { get; set; }
        }
    }

    public class DataBaseHelperTests : DbTest
    {
        [Fact]
        public void ConnectionOpensTheUsersOwnFile()
        {
            var path = GlobalFilePathDefine.GetDramaSnipUserDbPath("42", false);
            // ApplicationData resolves under Root because DbTest points XDG_CONFIG_HOME at it,
            // giving Root/DramaSnip/USER_42/dramadata_42.db.
            Assert.Equal(Path.Combine(Root, "DramaSnip", "USER_42", "dramadata_42.db"), path);
            Assert.Equal($"Data Source={path};Version=3", DataBaseHelper.GetUserDBConnectStr(42));

            using (var conn = DataBaseHelper.GetAvaliableConnection(42))
            {
                // Opening the connection creates the file; the folder already exists from the path
                // lookup.
                conn.Open();
            }
            Assert.True(File.Exists(path));
        }

        [Fact]
        public void FailedPathLookupFallsBackToTheFixedPath()
        {
            // A file where the user folder should be makes the lookup throw.
            File.WriteAllText(Path.Combine(Root, "blocker"), "");
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "blocker"));

            // Whatever user is asked for, here 5, a failed lookup is expected to give the fixed
            // user-0 path.
            Assert.Equal(@"Data Source=C:\Users\demo_user\AppData\Roaming\DramaSnip\USER_0\dramadata_0.db;Version=3",
                DataBaseHelper.GetUserDBConnectStr(5));
        }

        [Fact]
        public void InitialStaticTableMakesTablesOfKeyedTypesOnly()
        {
            using var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId);
            var tables = conn.Query<string>("SELECT name FROM sqlite_master WHERE type='table' ORDER BY name").ToList();

            // Only the twelve model classes with a [Key] property get tables;
            // BGMCreationStorageModel, SQLiteColumn, StoryboardItemModel and the enums do not.
            Assert.Equal(new[] { "TAISummaryInfo", "TCommentaryItem", "TCreationDataInfo", "THotCreationDataInfo", "TPluginInfo",
                "TSrtSubtitleInfo", "TSysConfig", "TVideoCutFile", "TVideoFileCreationRelation", "TVideoFileInfo",
                "TVoiceCoverInfo", "TVoiceStoryBoardRelation" }, tables);
            // Columns follow the order in which the properties are declared.
            Assert.Equal(new[] { "Fid", "FMissionId", "FSourceScentenctId", "FNumber", "FOriginContent", "FPictureDesc",
                "FAIGenerateContent", "FPictureDescTranslated", "FVideoFilePath", "FVideoFileIds", "FStartTime", "FEndTime",
                "FIsEnabled", "FVoiceTimeLength", "FCreateTime" },
                conn.Query<string>("SELECT name FROM pragma_table_info('TCommentaryItem')"));
        }

        [Fact]
        public void InitialStaticTableAddsTheMissingColumnsToAnExistingTable()
        {
            DataBaseHelper.InitialStaticTable(GlobalDefine.UserId, new() { typeof(OldModel.TUpgradeProbe) });
            using var conn = DataBaseHelper.GetAvaliableConnection(GlobalDefine.UserId);
            // A row written before the second setup must survive it.
            conn.Execute("INSERT INTO TUpgradeProbe (Fid) VALUES (7)");

            DataBaseHelper.InitialStaticTable(GlobalDefine.UserId, new() { typeof(NewModel.TUpgradeProbe) });

            // Column types follow the property types: long to INTEGER, string to TEXT, double to
            // REAL.
            Assert.Equal(new[] { "Fid:INTEGER", "FName:TEXT", "FLength:REAL" },
                conn.Query<string>("SELECT name || ':' || type FROM pragma_table_info('TUpgradeProbe')"));
            Assert.Equal(7, conn.ExecuteScalar<long>("SELECT Fid FROM TUpgradeProbe"));
        }
    }
}
