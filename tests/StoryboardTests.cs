/*
 * Checks the storyboard item data access against the database set up by DbTest. Each test seeds
 * numbered items for a mission through Add. It then calls repository methods and reads the rows
 * back, either through Rows or GetStoriesByMissionId, to compare numbers, enabled flags, sentence
 * ids and content. Rows are looked up by the Fid of the seeded objects, so every test depends on
 * the batch insert writing Fid back onto those objects. Some tests seed a second mission to show
 * that mission-scoped calls leave its rows alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DramaSnip.Model;
using DramaSnip.Repository;
using Xunit;

namespace DramaSnip.Tests
{
    public class StoryboardTests : DbTest
    {
        /// <summary>
        /// One data access object serves every call in a test, and xUnit creates a new test class
        /// instance for each test.
        /// </summary>
        private readonly TCommentaryItemDataAccess stories = new TCommentaryItemDataAccess();

        // Items numbered 1.. with sentence ids "11", "12", …; the numbers in disabled are stored disabled.
        private List<TCommentaryItem> Add(long missionId, int count, params int[] disabled)
        {
            // For example, n = 3 gives start "00:00:03,000" and end "00:00:03,900", so each item
            // spans 900 ms inside its own second.
            var items = Enumerable.Range(1, count).Select(n => new TCommentaryItem
            {
                FNumber = n, FSourceScentenctId = (10 + n).ToString(), FOriginContent = "text " + n,
                FStartTime = $"00:00:{n:00},000", FEndTime = $"00:00:{n:00},900", FIsEnabled = !disabled.Contains(n),
            }).ToList();
            // The insert must report one row per item; the returned objects are used later for
            // their Fid values.
            Assert.Equal(count, stories.AddBatchStoryboardItem(items, missionId));
            return items;
        }

        /// <summary>
        /// Keys by Fid so tests can compare in the order of the seeded list whatever order the
        /// query returns; ToDictionary throws if a Fid repeats.
        /// </summary>
        private Dictionary<long, (int number, bool enabled, string? scentence)> Rows(long missionId)
        {
            return stories.GetStoriesByMissionId(missionId).ToDictionary(s => s.Fid, s => (s.FNumber, s.FIsEnabled, s.FSourceScentenctId));
        }

        [Fact]
        public void StoryboardItemsAreStoredAndRead()
        {
            // Mission 1 holds items 1 to 4 with item 3 disabled; mission 2's single item must
            // never appear in mission 1 reads.
            var items = Add(1, 4, 3);
            Add(2, 1);

            // No filter argument yields only enabled rows, false only disabled ones, and null all
            // four; results are sorted because read order isn't asserted.
            Assert.Equal(new[] { 1, 2, 4 }, stories.GetStoryboardListByMissionId(1).Select(s => s.FNumber).Order());
            Assert.Equal(new[] { 3 }, stories.GetStoryboardListByMissionId(1, false).Select(s => s.FNumber));
            Assert.Equal(4, stories.GetStoryboardListByMissionId(1, null).Count);
            Assert.Equal(4, stories.GetStoriesByMissionId(1).Count);
            // Bounds 2 and 3 are both included.
            Assert.Equal(new[] { 2, 3 }, stories.GetRangeByNumber(2, 3, 1).Select(s => s.FNumber).Order());
            Assert.Equal("text 2", stories.GetStoryboardByNumber("1", 2)!.FOriginContent);
            // Sentence id "14" is 10 + 4, so the lookup must return item 4 with end time
            // "00:00:04,900".
            var byScentence = stories.GetStoryboardByScenId("1", "14")!;
            Assert.Equal((items[3].Fid, "00:00:04,900"), (byScentence.Fid, byScentence.FEndTime));

            // The timestamp is taken before the newer item is added, so the delete removes the
            // four older rows of mission 1 and keeps only the newer one.
            var since = DateTime.Now;
            var newer = Add(1, 1);
            Assert.Equal(4, stories.DeleteBeforeStoryItemByMissionId(1, since));
            Assert.Equal(newer[0].Fid, Assert.Single(stories.GetStoriesByMissionId(1)).Fid);
            Assert.Equal(1, stories.DeleteStoryItemByMissionId(1));
            // Deleting mission 1 must leave mission 2's item.
            Assert.Single(stories.GetStoriesByMissionId(2));
        }

        [Fact]
        public void NumbersOfEnabledItemsAboveAPlaceMove()
        {
            var items = Add(1, 5, 4);
            Add(2, 5);

            // Item 2 has number 2; enabled items above it move up by one (3→4, 5→6), while
            // disabled item 4 keeps 4, giving two changed rows and 1,2,4,4,6.
            Assert.Equal(2, stories.UpdateBatchStoryItemNumberByMissionId(items[1]));
            var rows = Rows(1);
            Assert.Equal(new[] { 1, 2, 4, 4, 6 }, items.Select(i => rows[i.Fid].number));

            // Reducing by 1 above number 2 changes 4→3 and 6→5 and again skips disabled item 4,
            // restoring 1 to 5.
            Assert.Equal(2, stories.UpdateNumberReduceFromNumber(items[1], 1));
            rows = Rows(1);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, items.Select(i => rows[i.Fid].number));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Rows(2).Values.Select(r => r.number).Order());

            items[3].FNumber = 6;
            // Writes the object's FNumber to the row with its Fid.
            Assert.Equal(1, stories.UpdateBatchStoryItemNumber(new List<TCommentaryItem> { items[3] }));
            Assert.Equal(6, Rows(1)[items[3].Fid].number);
        }

        [Fact]
        public void ItemsAreDisabledAndEnabledAgain()
        {
            var items = Add(1, 5);

            Assert.Equal(2, stories.DisableBatchStoryItem(new List<TCommentaryItem> { items[1], items[2] }));
            // 15 is item 5's sentence id, passed as a number.
            Assert.Equal(1, stories.DisableBatchStoryItemBySenId(new List<long> { 15 }));
            var rows = Rows(1);
            Assert.Equal(new[] { true, false, false, true, false }, items.Select(i => rows[i.Fid].enabled));

            // Expected to report two changed rows when started from item 1's Fid; after the next
            // call every row of mission 1 must be enabled.
            Assert.Equal(2, stories.UpdateStoryEnableRange(items[0].Fid));
            Assert.Equal(1, stories.UpdateStoryboardByScenId("1", "15", 5));
            Assert.All(Rows(1).Values, r => Assert.True(r.enabled));
        }

        [Fact]
        public void MergedItemsAreFoundAndSplitAgain()
        {
            var items = Add(1, 5);
            // Item 1 absorbs item 2: it takes both sentence ids and item 2's end time.
            items[0].FSourceScentenctId = "11,12";
            items[0].FEndTime = items[1].FEndTime;
            stories.UpdateMergedSubtitleId(new List<TCommentaryItem> { items[0] });
            items[1].FIsEnabled = false;
            items[2].FSourceScentenctId = "13,14";
            items[3].FIsEnabled = false;
            // Items 2 to 4 are written with 2 and 4 disabled and item 3 holding "13,14".
            Assert.Equal(3, stories.UpdateBatchStoryItemMergedData(items.GetRange(1, 3)));
            items[4].FSourceScentenctId = "15,16";
            Assert.Equal(1, stories.UpdateStorySplitedContentById(items[4]));

            Assert.Equal("00:00:02,900", stories.GetStoryboardByNumber("1", 1)!.FEndTime);
            // For bounds 1 and 3 the expected numbers are 1 through 4, so here the result reaches
            // one row past the upper number.
            Assert.Equal(new[] { 1, 2, 3, 4 }, stories.GetRangeStories(1, 3, 1).Select(s => s.FNumber).Order());
            // Only the stored string "13,14" matches; the unknown "99" adds nothing.
            Assert.Equal(new[] { 3 }, stories.GetStoryNumberByScentenceId(new List<string> { "13,14", "99" }, 1));

            // After splitting numbers 1 to 4, each of those rows holds one sentence id and is
            // enabled, while item 5 keeps "15,16".
            stories.SplitRangeStories(1, 4, 1);
            var rows = Rows(1);
            Assert.Equal(new[] { "11", "12", "13", "14", "15,16" }, items.Select(i => rows[i.Fid].scentence));
            Assert.All(rows.Values, r => Assert.True(r.enabled));
        }

        [Fact]
        public void ContentIsWrittenToItems()
        {
            var items = Add(1, 3);
            items[0].FPictureDesc = "a street";
            items[0].FVideoFileIds = "7,8";
            items[0].FSourceScentenctId = "21";
            Assert.Equal(1, stories.UpdateBatchStoryItemCommonData(new List<TCommentaryItem> { items[0] }));
            items[1].FPictureDesc = "a car";
            items[1].FPictureDescTranslated = "一辆车";
            Assert.Equal(1, stories.UpdateBatchStoryDesc(new List<TCommentaryItem> { items[1] }));
            // This update writes only the translation, so "ignored" is never stored and the
            // description stays null.
            items[2].FPictureDesc = "ignored";
            items[2].FPictureDescTranslated = "一座桥";
            Assert.Equal(1, stories.UpdateBatchStoryDescTranslated(new List<TCommentaryItem> { items[2] }));
            // Number 2 of mission 1 is item 2, checked through second below.
            Assert.Equal(1, stories.UpdateAIGenerateContentByNumber(2, 1, "by number"));
            Assert.Equal(1, stories.UpdateAIGenerateContentById(items[2].Fid, "by id"));
            // 2.5 seconds is stored as 2500, matching the assertion on FVoiceTimeLength.
            stories.UpdateVoiceTimeLength(items[0].Fid, TimeSpan.FromSeconds(2.5));
            Assert.Equal(1, stories.UpdateVideoIds(new List<StoryboardItemModel> { new StoryboardItemModel { Id = items[1].Fid, VideoIds = "9" } }));

            var stored = stories.GetStoriesByMissionId(1).ToDictionary(s => s.Fid);
            var (first, second, third) = (stored[items[0].Fid], stored[items[1].Fid], stored[items[2].Fid]);
            Assert.Equal(("a street", "7,8", "21", 2500d), (first.FPictureDesc, first.FVideoFileIds, first.FSourceScentenctId, first.FVoiceTimeLength));
            Assert.Equal(("a car", "一辆车", "by number", "9"), (second.FPictureDesc, second.FPictureDescTranslated, second.FAIGenerateContent, second.FVideoFileIds));
            Assert.Equal((null, "一座桥"), (third.FPictureDesc, third.FPictureDescTranslated));
            Assert.Equal("by id", stories.GetGenerateContentById(items[2].Fid));
        }
    }
}
