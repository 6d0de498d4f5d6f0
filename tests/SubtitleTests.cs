/*
 * Checks the subtitle sentence data access: batch insert under a mission id, lookups by sentence
 * id, and deletion by mission. It also covers removal of sentences whose creation record was
 * deleted and of sentences older than a timestamp. Sentences builds numbered lines that each fall
 * within their own second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DramaSnip.Model;
using DramaSnip.Repository;
using Xunit;

namespace DramaSnip.Tests
{
    public class SubtitleTests : DbTest
    {
        private readonly TSrtSubtitleInfoDataAccess subtitles = new TSrtSubtitleInfoDataAccess();

        private static List<TSrtSubtitleInfo> Sentences(int count, int type = 0)
        {
            return Enumerable.Range(1, count).Select(n => new TSrtSubtitleInfo
            {
                FNumber = n, FSentence = "line " + n, FTimeStart = $"00:00:{n:00},000", FTimeEnd = $"00:00:{n:00},900", FType = type,
            }).ToList();
        }

        [Fact]
        public void ABatchOfSentencesIsStoredAndReadBack()
        {
            // 300 rows must keep distinct ids and come back in insert order.
            var batch = Sentences(300);
            Assert.Equal(300, subtitles.AddBatchNewScentence(batch, 5));
            // A type 1 sentence on the same mission isn't returned by GetByMissionId below, which
            // yields exactly the 300 type 0 rows, but DeleteByMissionId later counts it (301).
            Assert.Equal(1, subtitles.AddBatchNewScentence(Sentences(1, type: 1), 5));

            var stored = subtitles.GetByMissionId(5);
            Assert.Equal(300, stored.Select(s => s.Fid).Distinct().Count());
            Assert.Equal(batch.Select(s => s.Fid), stored.Select(s => s.Fid));
            Assert.Equal(5, stored[0].FAttachId);
            Assert.Equal("line 2", subtitles.GetScentenceById(batch[1].Fid)!.FSentence);
            // With 1 as the second argument, this type 0 sentence is not found.
            Assert.Null(subtitles.GetScentenceById(batch[1].Fid, 1));
            Assert.Equal("00:00:03,900", subtitles.GetScentenceEndTimeById(batch[2].Fid));
            Assert.Equal(new[] { "line 4", "line 9" },
                subtitles.GetSimpleContentByIds(new List<long> { batch[8].Fid, batch[3].Fid }).Select(s => s.FSentence).Order());

            Assert.Equal(301, subtitles.DeleteByMissionId(5));
            Assert.Empty(subtitles.GetByMissionId(5));
        }

        [Fact]
        public async Task OnlySentencesOfDeletedProjectsOrOlderBatchesAreRemoved()
        {
            var creations = new TCreationDataInfoDataAccess();
            // The second tuple element is used as the mission id for sentences.
            var (_, living) = await creations.AddCreationData(new TCreationDataInfo { FWorkName = "living" });
            var (_, deleted) = await creations.AddCreationData(new TCreationDataInfo { FWorkName = "deleted" });
            subtitles.AddBatchNewScentence(Sentences(2), living);
            subtitles.AddBatchNewScentence(Sentences(3), deleted);
            // Deleting the creation orphans its three sentences, and the cleanup must remove
            // exactly those.
            creations.DeleteCreationById(deleted);

            Assert.Equal(3, subtitles.DeleteUnusedSubtitleData());
            Assert.Equal(2, subtitles.GetByMissionId(living).Count);

            // Only the two sentences added before this timestamp are removed; the newer one
            // remains.
            var since = DateTime.Now;
            var newer = Sentences(1);
            subtitles.AddBatchNewScentence(newer, living);
            Assert.Equal(2, subtitles.DeleteBeforeSubtitleByMissionId(living, since));
            Assert.Equal(newer[0].Fid, Assert.Single(subtitles.GetByMissionId(living)).Fid);
        }
    }
}
