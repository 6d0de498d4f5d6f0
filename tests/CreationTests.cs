/*
 * Checks the project data access classes against the fresh database and user that DbTest sets up
 * for each test. Each test adds projects through AddAsync or AddCreationData, then calls the read,
 * update and delete methods and asserts their results and what a later read shows. Lists are
 * expected newest first, single-row updates and deletes are expected to report 1, and unknown ids
 * read as null.
 */
using System.Linq;
using System.Threading.Tasks;
using DramaSnip.Model;
using DramaSnip.Repository;
using Xunit;

namespace DramaSnip.Tests
{
    public class CreationTests : DbTest
    {
        private readonly TCreationDataInfoDataAccess creations = new TCreationDataInfoDataAccess();

        /// <summary>
        /// Adds a 1080x1920 project whose subtitle path is its name plus .srt, and checks that one
        /// row was written; every later call uses the returned Fid.
        /// </summary>
        private async Task<long> AddAsync(string name, CreationState state = CreationState.CutWaveComplete, string? drawing = null)
        {
            var (count, fid) = await creations.AddCreationData(new TCreationDataInfo
            {
                FWorkName = name, FWidth = 1080, FHeight = 1920, FSrtFilePath = name + ".srt", FMissionState = state, FDrawingSettings = drawing,
            });
            Assert.Equal(1, count);
            return fid;
        }

        [Fact]
        public async Task CreationProjectsAreAddedListedRenamedAndDeleted()
        {
            var first = await AddAsync("first");
            var second = await AddAsync("second");

            // Both lists are expected in reverse order of adding: second, then first.
            Assert.Equal(new[] { second, first }, creations.GetCreationList().Select(c => c.Fid));
            Assert.Equal(new[] { second, first }, creations.GetSimpleCreationList().Select(c => c.Fid));
            // Passing a Fid leaves that project out, so only first remains, carrying its subtitle
            // path.
            var others = creations.GetSimpleCreationList(second);
            Assert.Equal("first.srt", Assert.Single(others).FSrtFilePath);
            Assert.Equal("second", creations.GetCreationNameById(second)!.FWorkName);
            // An id that was never added reads as null rather than throwing.
            Assert.Null(creations.GetCreationNameById(12345));

            Assert.True(creations.CheckExistsMissionName("first"));
            // After the rename, the old name no longer counts as taken.
            creations.UpdateMissionName(first, "renamed");
            Assert.False(creations.CheckExistsMissionName("first"));
            creations.UpdateFrameSize(first, 1920, 1080);
            var renamed = creations.GetCreationById(first)!;
            Assert.Equal(("renamed", 1920, 1080), (renamed.FWorkName, renamed.FWidth, renamed.FHeight));

            // Delete returns the row count, 1 here, and the remaining list holds only second.
            Assert.Equal(1, creations.DeleteCreationById(first));
            Assert.Null(creations.GetCreationById(first));
            Assert.Equal(second, Assert.Single(creations.GetCreationList()).Fid);
        }

        [Fact]
        public async Task AProjectsChoicesAreStored()
        {
            // Three projects: older and newer with drawing settings, the last without any.
            var older = await AddAsync("older", drawing: "{\"style\":\"ink\"}");
            var cid = await AddAsync("newer", drawing: "{\"style\":\"anime\"}");
            await AddAsync("no settings");

            // AIModelType and CommentaryMode declare no members, so values are cast from integers;
            // each update is expected to report one row.
            Assert.Equal(1, creations.UpdateSelectedAIModel(cid, (AIModelType)2));
            Assert.Equal(1, creations.UpdateSelectedCommentaryMode(cid, (CommentaryMode)3));
            Assert.Equal(1, creations.UpdateUploadFileKey(cid, "file-key"));
            creations.UpdateAISummary(cid, "a summary");
            Assert.Equal(1, creations.UpdateBGMInfo(cid, new BGMCreationStorageModel { Id = 4, Name = "calm" },
                new BGMCreationStorageModel { Id = 9, Name = "rain.mp3" }));

            var stored = creations.GetCreationById(cid)!;
            Assert.Equal((AIModelType)2, stored.FAIModelType);
            Assert.Equal((CommentaryMode)3, stored.FCommentaryMode);
            Assert.Equal("a summary", stored.FAICmdSummary);
            // The BGM models are stored as System.Text.Json text, with property names as declared
            // and no spaces.
            Assert.Equal("{\"Id\":4,\"Name\":\"calm\"}", stored.FSelectBGMTypeInfo);
            Assert.Equal("{\"Id\":9,\"Name\":\"rain.mp3\"}", stored.FSelectBGMFileInfo);
            Assert.Equal("file-key", creations.GetFileIdById(cid));
            // A project whose upload key was never set reads as null.
            Assert.Null(creations.GetFileIdById(older));

            Assert.Equal("{\"style\":\"ink\"}", creations.GetDrawingSettingById(older));
            // The last drawing setting comes from newer, not from the later project that has none,
            // so projects with null settings are passed over.
            Assert.Equal("{\"style\":\"anime\"}", creations.GeLastDrawSetting());
        }

        [Fact]
        public async Task ProjectStatesAreCountedAndMoved()
        {
            // Start: waiting and cut in CutWaveComplete, failed in RedrawInternalError, done in
            // MatchBgmComplete.
            var waiting = await AddAsync("waiting");
            await AddAsync("failed", CreationState.RedrawInternalError);
            await AddAsync("done", CreationState.MatchBgmComplete);
            await AddAsync("cut");

            Assert.Equal(1, creations.UpdateMissionState(waiting, CreationState.WaitingRedraw, "queued"));
            Assert.Equal("queued", creations.GetCreationById(waiting)!.FStateContent);
            // After waiting moves to WaitingRedraw, both counts are 2.
            Assert.Equal(2, creations.GetWorkingCount());
            Assert.Equal(2, creations.GetUnCompleteCount());

            // Moving every WaitingRedraw project to CutWaveComplete takes one off each count; cut
            // stays uncounted throughout, so WaitingRedraw counts and CutWaveComplete does not.
            creations.UpdateUnCompleteState(CreationState.WaitingRedraw, CreationState.CutWaveComplete);
            Assert.Equal(CreationState.CutWaveComplete, creations.GetCreationById(waiting)!.FMissionState);
            Assert.Equal(1, creations.GetWorkingCount());
            Assert.Equal(1, creations.GetUnCompleteCount());
        }

        [Fact]
        public async Task TrendingVideoComparisonsAreStoredAndMatched()
        {
            var hot = new THotCreationDataInfoDataAccess();
            // The second comparison has only a name, enough to check ordering and the name lookup.
            var (count, fid) = await hot.AddCreationData(new THotCreationDataInfo { FWorkName = "compare", FFilmName = "film", FHotFilmVideoPath = "hot.mp4", FOriginVideoPaths = "a.mp4;b.mp4" });
            var (_, other) = await hot.AddCreationData(new THotCreationDataInfo { FWorkName = "other" });

            Assert.Equal(1, count);
            // GetAllCreationList and CheckNameExists are async, unlike the single-row calls; the
            // list comes newest first.
            Assert.Equal(new[] { other, fid }, (await hot.GetAllCreationList()).Select(h => h.Fid));
            Assert.True(await hot.CheckNameExists("compare"));
            Assert.False(await hot.CheckNameExists("missing"));

            Assert.Equal(1, hot.UpdateCreationStateById(fid, (HotCreationState)1));
            Assert.Equal((HotCreationState)1, hot.GetCreationById(fid)!.FMissionState);
            // Writing the match content also sets the state, here to 2, and leaves the stored
            // source video paths as they were.
            Assert.Equal(1, hot.UpdateCreationMatchContentById(fid, "[1,2]", (HotCreationState)2));
            Assert.Equal("[1,2]", hot.GetMatchListContent(fid));
            var stored = hot.GetCreationById(fid)!;
            Assert.Equal(("a.mp4;b.mp4", (HotCreationState)2), (stored.FOriginVideoPaths, stored.FMissionState));

            Assert.Equal(1, hot.DeleteCreationById(fid));
            Assert.Null(hot.GetCreationById(fid));
        }
    }
}
