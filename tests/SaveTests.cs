/*
 * Checks how the stats, PB history and saved splits sections are written to and read back from the
 * save file. Each test works on its own temporary save path. ReadSaveFile replaces the file's
 * lines and reloads every section from them, so anything set up earlier in the test is replaced by
 * what the file holds.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class SaveTests : GameTest
{
    ILStatsManager statsManager = SingletonMonoBehaviour<ILStatsManager>.Instance;
    PBHistoryManager pbHistory = SingletonMonoBehaviour<PBHistoryManager>.Instance;
    ILSavedSplits savedSplits = SingletonMonoBehaviour<ILSavedSplits>.Instance;
    PModSave save = SingletonMonoBehaviour<PModSave>.Instance;

    string[] PBHistoryLines()
    {
        // Empty strings are dropped so that an empty body or a trailing newline counts as no
        // lines.
        return pbHistory.ToSectionBody().Split('\n').Where(l => l.Length > 0).ToArray();
    }

    void ReadSaveFile(params string[] lines)
    {
        File.WriteAllLines(savePath, lines);
        save.ReadSaveFile();
    }

    [Fact]
    public void EndedRunsRecordStatsAndEachNewPBInTheHistory()
    {
        // The runs take 300 + 450 = 750 and 300 + 500 = 800 frames, and playtime adds them to
        // 1550. Only the first run, 750 frames shown as 0:25.00, is a PB, so the history holds one
        // line. The extra Overworld call adds no attempt.
        PlayStar1(300, 450);
        game.Overworld();
        PlayStar1(300, 500);
        ILStat stat = statsManager.GetStat(new IL_ID(STAR_1, CATEGORY_TAG.ANY));
        Assert.Equal(new[] { 2, 2, 1550 }, new[] { stat.attempts, stat.completions, stat.playtimeFrames });
        Assert.Equal("0:25.00", stat.PBString());
        string pbLine = Assert.Single(PBHistoryLines());
        Assert.EndsWith("\tMake a Star 1\tAny%\t0:25.00\tGAMEINFO_MIS_01\tANY\t750", pbLine);

        SetCategory(CATEGORY_TAG.NO_BOOST);
        // A boosted No Boost run counts as an attempt but not as a completion, sets no PB and adds
        // no history line.
        PlayStar1(300, 450, true);
        ILStat dqStat = statsManager.GetStat(new IL_ID(STAR_1, CATEGORY_TAG.NO_BOOST));
        Assert.Equal(new[] { 1, 0 }, new[] { dqStat.attempts, dqStat.completions });
        Assert.False(dqStat.HasPB());
        Assert.Single(PBHistoryLines());
    }

    [Theory]
    [InlineData("Stage_ID\tStage_Name\tPB_Score\tPB_ScoreData\tx\ty", "GAMEINFO_MIS_01\tMake a Star 1\t0:25.00\t750", "0:25.00", 0)]
    [InlineData("Stage_ID\tStage_Name\tPB_Score\tPB_ScoreData\tAttempts\tCompletions\tPlaytime", "GAMEINFO_MIS_01\tMake a Star 1\t0:24.00\t750\t5\t3\t900", "0:24.00", 5)]
    [InlineData(null, "GAMEINFO_MIS_01\tANY\tMake a Star 1\tAny%\t0:25.00\t750\t4\t2\t900", "0:25.00", 4)]
    [InlineData("Stage_ID\tStage_Name\tPB_Score\tPB_ScoreData\tAttempts\tCompletions\tPlaytime", "GAMEINFO_MIS_01\tMake a Star 1\t0:24.00\t75x\t5\t3\t900", "0:24.00", 5)]
    [InlineData(null, "GAMEINFO_MIS_01\tANY\tMake a Star 1\tAny%\t0:25.00\t75x\t4\t2\t900", "0:25.00", 4)]
    public void StatsRowsOfEachVersionAreRead(string header, string row, string pb, int attempts)
    {
        // The first header has unknown trailing columns, so attempts read as 0. The second has no
        // category column, so its row is filed under ANY. A null header means the current one. The
        // rows with "75x" still yield their PB text and attempts. The GAMEINFO_MIS_99 row is
        // skipped, which leaves the header and one row, so the body splits into 2 lines.
        ReadSaveFile("[IL_STATS]", header ?? ILStat.HeaderRowString(), row, "GAMEINFO_MIS_99\tnot a row");

        ILStat stat = statsManager.GetStat(new IL_ID(STAR_1, CATEGORY_TAG.ANY));
        Assert.Equal(pb, stat.PBString());
        Assert.Equal(attempts, stat.attempts);
        Assert.Equal(2, statsManager.ToSectionBody().Split('\n').Length);
    }

    [Fact]
    public void EverySectionIsWrittenAndReadBackAndMissingOnesStartEmpty()
    {
        PlayStar1(300, 450);
        string[] written = File.ReadAllLines(savePath);
        string[] sections = { statsManager.ToSectionBody(), pbHistory.ToSectionBody(), savedSplits.ToSectionBody() };

        save.ReadSaveFile();
        Assert.Equal(sections, new[] { statsManager.ToSectionBody(), pbHistory.ToSectionBody(), savedSplits.ToSectionBody() });
        Assert.Contains("[IL_SPLITS]", written);
        // Splits at 7 cm and 10 cm fall at 300 and 750 frames, which is where the first and last
        // fields of each entry come from.
        Assert.Contains("300,0,300\t750,0,750", written);

        string pbLine = written[Array.IndexOf(written, "[PB_HISTORY]") + 1];
        // The junk line and the valid line with "x" appended are both dropped. The sections this
        // file lacks start empty, so there are no saved splits and the stats body is just its
        // header.
        ReadSaveFile("[PB_HISTORY]", pbLine, "not a PB line", pbLine + "x");
        Assert.Single(PBHistoryLines());
        Assert.Null(savedSplits.GetSavedSplitTimes(new IL_ID(STAR_1, CATEGORY_TAG.ANY)));
        Assert.Equal(ILStat.HeaderRowString(), statsManager.ToSectionBody());

        // With the file missing, every section starts empty.
        File.Delete(savePath);
        save.ReadSaveFile();
        Assert.Empty(PBHistoryLines());
    }
}
