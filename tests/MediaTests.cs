/*
 * Checks the media and voice data access classes on a fresh database per test. Video files get a
 * sort number within their project, video slices are filed under a mission, videos and voice roles
 * are bound to storyboards, and cloned voices are added, edited and removed. Several asserts sort
 * with Order() because those tests do not check the read order.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using DramaSnip.Model;
using DramaSnip.Repository;
using Xunit;

namespace DramaSnip.Tests
{
    public class MediaTests : DbTest
    {
        [Fact]
        public void VideoFilesAreNumberedWithinTheirProject()
        {
            var videos = new TVideoFileInfoDataAccess();
            // FCreationid values need no matching project row here.
            var first = videos.AddNewVideoFileInfo(new TVideoFileInfo { FCreationid = 1, FOriginFilePath = "a.mp4", FVideoTimeLength = 12.5 });
            var second = videos.AddNewVideoFileInfo(new TVideoFileInfo { FCreationid = 1, FOriginFilePath = "b.mp4" });
            var elsewhere = videos.AddNewVideoFileInfo(new TVideoFileInfo { FCreationid = 2, FOriginFilePath = "c.mp4" });

            // Numbers count within each project: 1 and 2 in project 1, then 1 again in project 2.
            Assert.Equal(new[] { 1, 2, 1 }, new[] { first.FSotrNumber, second.FSotrNumber, elsewhere.FSotrNumber });
            // Adding with a Fid already in the table is expected to raise SQLiteException, so the
            // Fid on the object is used as the row key.
            Assert.Throws<SQLiteException>(() => videos.AddNewVideoFileInfo(new TVideoFileInfo { Fid = second.Fid, FCreationid = 1 }));
            // GetByMissionId lists files in adding order, while GetAllVideoFiles lists them newest
            // first across projects.
            Assert.Equal(new[] { first.Fid, second.Fid }, videos.GetByMissionId(1).Select(v => v.Fid));
            Assert.Equal(new[] { elsewhere.Fid, second.Fid, first.Fid }, videos.GetAllVideoFiles().Select(v => v.Fid));

            videos.UpdateFilePathById(first.Fid, "moved.mp4");
            Assert.Equal(1, videos.UpdateSubtitleFilePathById(first.Fid, "a.srt"));
            // An unknown id changes no row and returns 0.
            Assert.Equal(0, videos.UpdateSubtitleFilePathById(999, "none.srt"));
            var stored = videos.GetById(first.Fid);
            // Path updates leave the length and the sort number as they were.
            Assert.Equal(("moved.mp4", "a.srt", 12.5, 1), (stored.FOriginFilePath, stored.FSubtitleFilePath, stored.FVideoTimeLength, stored.FSotrNumber));

            videos.DeleteByFid(first.Fid);
            Assert.Null(videos.GetById(first.Fid));
            // After file 1 is deleted only file 2 remains in project 1, yet the next number is 3,
            // not 2, so numbering does not count the rows.
            Assert.Equal(3, videos.AddNewVideoFileInfo(new TVideoFileInfo { FCreationid = 1 }).FSotrNumber);
        }

        [Fact]
        public void VideoCutsAreStoredUnderTheirMission()
        {
            var cuts = new TVideoCutFileDataAccess();
            // With a mission id given, every slice is filed under 7, including the one that
            // carried 99.
            cuts.InsertBatch(new List<TVideoCutFile>
            {
                new TVideoCutFile { FFilePath = "cut1.mp4", FStartTime = "00:00:01,000", FEndTime = "00:00:02,000" },
                new TVideoCutFile { FFilePath = "cut2.mp4", FMissionId = 99 },
            }, 7);
            // Without a mission id, each slice keeps its own FMissionId.
            cuts.InsertBatch(new List<TVideoCutFile> { new TVideoCutFile { FFilePath = "own.mp4", FMissionId = 8 } });

            var stored = cuts.GetVideoCutsByMissionId(7);
            Assert.Equal(new[] { "cut1.mp4", "cut2.mp4" }, stored.Select(c => c.FFilePath).Order());
            Assert.Equal("00:00:02,000", stored.Single(c => c.FFilePath == "cut1.mp4").FEndTime);
            Assert.Equal("own.mp4", Assert.Single(cuts.GetVideoCutsByMissionId(8)).FFilePath);

            // Deleting by mission returns the number of rows removed and leaves mission 8 alone.
            Assert.Equal(2, cuts.DeleteVideoCutByMissionId(7));
            Assert.Empty(cuts.GetVideoCutsByMissionId(7));
            Assert.Single(cuts.GetVideoCutsByMissionId(8));
        }

        [Fact]
        public void AVideoIsBoundToOneStoryboard()
        {
            var relations = new TVideoFileCreationRelationDataAccess();
            // Binding video 10 to storyboard 2 moves it off storyboard 1 instead of adding a
            // second row.
            relations.AddOrUpdate(new TVideoFileCreationRelation { FCreationId = 1, FVideoId = 10 });
            relations.AddOrUpdate(new TVideoFileCreationRelation { FCreationId = 2, FVideoId = 10 });
            Assert.Equal(2, relations.AddBatch(new List<TVideoFileCreationRelation>
            {
                new TVideoFileCreationRelation { FCreationId = 3, FVideoId = 11 },
                new TVideoFileCreationRelation { FCreationId = 3, FVideoId = 12 },
            }));

            // Storyboard 1 lost its only video to the rebinding.
            Assert.Empty(relations.GetByStoryboardIds(new List<long> { 1 }));
            Assert.Equal(new long[] { 10, 11, 12 }, relations.GetByStoryboardIds(new List<long> { 1, 2, 3 }).Select(r => r.FVideoId).Order());

            // Deleting storyboard 3 removes both of its bindings, leaving video 10 on storyboard
            // 2.
            relations.DeleteByStoryboardIds(new List<long> { 3 });
            Assert.Equal(10, Assert.Single(relations.GetByStoryboardIds(new List<long> { 2, 3 })).FVideoId);
        }

        [Fact]
        public void VoiceCoversAreStoredAndEdited()
        {
            var covers = new TVoiceCoverInfoDataAccess();
            var first = new TVoiceCoverInfo { FCharacterName = "narrator", FOriginAudioPath = "n.wav", FAuditionText = "hello" };
            var second = new TVoiceCoverInfo { FCharacterName = "hero", FOriginAudioPath = "h.wav" };
            // Each add reports one row and fills Fid on the passed object, which the later calls
            // rely on.
            Assert.Equal(1, covers.AddNewVoiceCoverInfo(first));
            Assert.Equal(1, covers.AddNewVoiceCoverInfo(second));

            // The list comes newest first.
            Assert.Equal(new[] { "hero", "narrator" }, covers.GetAllVoiceCover().Select(c => c.FCharacterName));
            covers.UpdateAuditionTextBy(second.Fid, "try this line");
            // GetByIds returns the edited row with its new audition text.
            Assert.Equal("try this line", Assert.Single(covers.GetByIds(new List<long> { second.Fid })).FAuditionText);

            covers.DeleteByFid(first.Fid);
            Assert.Equal(second.Fid, Assert.Single(covers.GetAllVoiceCover()).Fid);
        }

        [Fact]
        public void AStoryboardHasOneVoiceRole()
        {
            var roles = new TVoiceStoryBoardRelationDataAccess();
            roles.AddOrUpdate(new TVoiceStoryBoardRelation { FVoiceRoleId = 5, FStoryBoardId = 1 });
            // A second role for storyboard 1 replaces role 5, the reverse of video bindings, which
            // are unique per video.
            roles.AddOrUpdate(new TVoiceStoryBoardRelation { FVoiceRoleId = 6, FStoryBoardId = 1 });
            Assert.Equal(2, roles.AddBatch(new List<TVoiceStoryBoardRelation>
            {
                new TVoiceStoryBoardRelation { FVoiceRoleId = 7, FStoryBoardId = 2 },
                new TVoiceStoryBoardRelation { FVoiceRoleId = 8, FStoryBoardId = 3 },
            }));

            // Three storyboards with one role each: 6, 7 and 8.
            Assert.Equal(new long[] { 6, 7, 8 }, roles.GetByStoryBoardIds(new List<long> { 1, 2, 3 }).Select(r => r.FVoiceRoleId).Order());

            // Deleting storyboards 1 and 2 leaves only role 8.
            roles.DeleteByStoryBoardIds(new List<long> { 1, 2 });
            Assert.Equal(8, Assert.Single(roles.GetByStoryBoardIds(new List<long> { 1, 2, 3 })).FVoiceRoleId);
        }
    }
}
