/*
 * Checks the settings data access classes: AI summary history, plugin records and key-value system
 * settings. Each class is expected to keep one row per key, skipping or replacing a repeat instead
 * of adding another row.
 */
using System.Linq;
using System.Threading.Tasks;
using DramaSnip.Model;
using DramaSnip.Repository;
using Xunit;

namespace DramaSnip.Tests
{
    public class SettingsTests : DbTest
    {
        [Fact]
        public async Task SummaryHistorySkipsKnownTextsAndKeepsTheNewestFive()
        {
            var summaries = new TAISummaryInfoDataAccess();
            foreach (var text in new[] { "s1", "s2", "s3", "s4", "s5" })
            {
                Assert.Equal(1, await summaries.AddSummaryInfoAsync(new TAISummaryInfo { FSummary = text }));
            }
            // A text that is already stored is skipped and reports 0 rows.
            Assert.Equal(0, await summaries.AddSummaryInfoAsync(new TAISummaryInfo { FSummary = "s1" }));
            Assert.Equal(5, (await summaries.GetAllSummariesAsync()).Count);

            // A sixth distinct text pushes out the oldest, s1, leaving five listed newest first.
            Assert.Equal(1, await summaries.AddSummaryInfoAsync(new TAISummaryInfo { FSummary = "s6" }));
            Assert.Equal(new[] { "s6", "s5", "s4", "s3", "s2" }, (await summaries.GetAllSummariesAsync()).Select(s => s.FSummary));
        }

        [Fact]
        public void PluginsAreAddedThenUpdatedByPluginId()
        {
            var plugins = new TPluginInfoDataAccess();
            var voice = new TPluginInfo { FPluginId = "voice", FPluginName = "Voice", FVersion = "1.0" };
            // The call fills voice.Fid, which is used below to look the plugin up.
            plugins.AddOrUpdatePluginInfo(voice);
            plugins.AddOrUpdatePluginInfo(new TPluginInfo { FPluginId = "music", FPluginName = "Music" });
            // Same FPluginId, so this replaces the name, version and file of the first row.
            plugins.AddOrUpdatePluginInfo(new TPluginInfo { FPluginId = "voice", FPluginName = "Voice 2", FVersion = "2.0", FileName = "voice.dll" });

            Assert.Equal(2, plugins.GetPluginList().Count);
            var stored = Assert.Single(plugins.GetPluginList(voice.Fid.ToString()));
            Assert.Equal(("Voice 2", "2.0", "voice.dll"), (stored.FPluginName, stored.FVersion, stored.FileName));
        }

        [Fact]
        public void SystemSettingsAreAddedSetReadAndCleaned()
        {
            var config = new TSysConfigDataAccess();
            config.AddOrSetValue("theme", "dark");
            config.AddOrSetValue("theme", "light");
            // A null value is still stored as a row, which DeleteNullData removes later.
            config.AddOrSetValue("empty", null!);

            Assert.Equal(1, config.GetValueCount("theme"));
            Assert.Equal("light", config.GetValue("theme"));
            // SetValue on an existing key is expected to return an empty string, and the new value
            // is read back.
            Assert.Equal(string.Empty, config.SetValue("theme", "blue"));
            Assert.Equal("blue", config.GetValue("theme"));
            // An unknown key reads as null.
            Assert.Null(config.GetValue("missing"));
            Assert.Equal(new[] { "empty", "theme" }, config.GetAll().Select(c => c.FKey).OrderBy(k => k));

            config.DeleteNullData();
            // Vacuum runs after the delete and keeps the data: only theme remains.
            config.Vacuum();
            Assert.Equal("theme", Assert.Single(config.GetAll()).FKey);
        }
    }
}
