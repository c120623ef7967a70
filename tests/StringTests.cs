/*
 * Checks the text forms of StringHelper and IL_ID, at 30 frames a second. The frame-to-text
 * conversions round-trip exactly.
 */
using System;
using Xunit;

public class StringTests
{
    [Fact]
    public void FramesToTextAndBackForEveryFrameCount()
    {
        // The round trip covers every count up to 12 minutes of frames. For example, 1861 frames
        // is 62 s plus 1 frame, which shows as 1:02.03.
        for (int frames = 0; frames < 30 * 60 * 12; frames++)
            Assert.Equal(frames, StringHelper.ConvertStringToFrames(StringHelper.ConvertFramesToString(frames)));

        Assert.Equal("1:02.03", StringHelper.ConvertFramesToString(1861));
        Assert.Throws<FormatException>(() => StringHelper.ConvertStringToFrames("No PB"));
    }

    [Fact]
    public void TextForms()
    {
        // -45 frames is -1.50 s, and 10 frames is 0.333 s, which shows as +0.33.
        Assert.Equal("-1.50", StringHelper.ConvertFramesToDelta(-45));
        Assert.Equal("+0.33", StringHelper.ConvertFramesToDelta(10));
        // 30 × 3661 frames is 3661 s, which is one hour, one minute and one second.
        Assert.Equal("1:01:01", StringHelper.ConvertFramesToPlaytimeString(30 * 3661));
        Assert.Equal("1m23cm4mm", StringHelper.MmToString(1234));
        Assert.Equal("5cm6mm", StringHelper.MmToString(56));
        Assert.Equal("Make a Star 3", StringHelper.GetLocalMissionName(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_04));
        Assert.Equal("Make the Moon", StringHelper.GetLocalMissionName(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_10));
        // A mission with no name falls back to its enum name.
        Assert.Equal("GAMEINFO_MIS_11", StringHelper.GetLocalMissionName(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_11));
    }

    [Fact]
    public void IlIdsFromStringsAndSplitsLines()
    {
        IL_ID id = new IL_ID(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_04, CATEGORY_TAG.NO_BOOST);
        Assert.Equal(id, IL_ID.FromSplitsLine(id.ToSplitsLine()));
        // A line that holds only the mission defaults to ANY, while an unknown category name
        // throws.
        Assert.Equal(CATEGORY_TAG.ANY, IL_ID.FromSplitsLine("GAMEINFO_MIS_04").category);
        Assert.Throws<ArgumentException>(() => IL_ID.FromStrings("GAMEINFO_MIS_04", "FASTEST"));
    }
}
