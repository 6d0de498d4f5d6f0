/*
 * Adds one project, reads it back, stores two subtitle sentences under the project's Fid, turns
 * each sentence into an enabled storyboard item that keeps its number, text and times, prints each
 * step and finally prints the database file path. The data access classes open the database of
 * GlobalDefine.UserId, so the user must be set and the tables made before any of them is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DramaSnip.Global;
using DramaSnip.Model;
using DramaSnip.Repository;

// What a caller does first: pick the user and make the tables from the model classes.
GlobalDefine.UserId = 1;
// Takes every type in the model namespace, enums and key-less classes included; the tests show
// that only classes with a [Key] property become tables.
var modelTypes = typeof(TCreationDataInfo).Assembly.GetTypes().Where(t => t.Namespace == "DramaSnip.Model").ToList();
DataBaseHelper.InitialStaticTable(GlobalDefine.UserId, modelTypes);

var creations = new TCreationDataInfoDataAccess();
// The time in the name makes each run's project name differ.
var (_, missionId) = await creations.AddCreationData(new TCreationDataInfo { FWorkName = "Example " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), FWidth = 1080, FHeight = 1920 });
var project = creations.GetCreationById(missionId)!;
Console.WriteLine($"Project {project.Fid}: {project.FWorkName} ({project.FWidth}x{project.FHeight})");

var sentences = new List<TSrtSubtitleInfo>
{
    new TSrtSubtitleInfo { FNumber = 1, FSentence = "Where were you last night?", FTimeStart = "00:00:01,000", FTimeEnd = "00:00:03,000" },
    new TSrtSubtitleInfo { FNumber = 2, FSentence = "At the station, waiting for you.", FTimeStart = "00:00:03,500", FTimeEnd = "00:00:06,000" },
};
var subtitles = new TSrtSubtitleInfoDataAccess();
subtitles.AddBatchNewScentence(sentences, missionId);
foreach (var s in subtitles.GetByMissionId(missionId))
    Console.WriteLine($"Sentence {s.FNumber} [{s.FTimeStart} --> {s.FTimeEnd}]: {s.FSentence}");

var stories = new TCommentaryItemDataAccess();
// FSourceScentenctId is text, so the sentence's Fid is stored as a string.
stories.AddBatchStoryboardItem(sentences.Select(s => new TCommentaryItem
{
    FSourceScentenctId = s.Fid.ToString(), FNumber = s.FNumber, FOriginContent = s.FSentence,
    FStartTime = s.FTimeStart, FEndTime = s.FTimeEnd, FIsEnabled = true,
}).ToList(), missionId);
foreach (var item in stories.GetStoryboardListByMissionId(missionId))
    Console.WriteLine($"Storyboard item {item.FNumber} (sentence {item.FSourceScentenctId}): {item.FOriginContent}");

Console.WriteLine("Database file: " + GlobalFilePathDefine.GetDramaSnipUserDbPath(GlobalDefine.UserId.ToString(), false));
