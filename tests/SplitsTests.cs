/*
 * Checks the live HUD delta, which best splits are saved, and the overworld splits table as it is
 * shown, hidden and reloaded on hover, leave, planet change, level start and category change. A
 * first PlayStar1 run saves the splits that later runs are compared against: 300 frames at 7 cm
 * and 750 frames at 10 cm.
 */
using System.Collections.Generic;
using Xunit;

public class SplitsTests : GameTest
{
    ILSavedSplits savedSplits = SingletonMonoBehaviour<ILSavedSplits>.Instance;

    int SavedFinalFrames(DefineEnum.GAMEINFO_MIS mission, CATEGORY_TAG category)
    {
        ILSplitTimes saved = savedSplits.GetSavedSplitTimes(new IL_ID(mission, category));
        return (saved == null) ? -1 : saved.FinalTime().igtFrames;
    }

    [Fact]
    public void SplitDeltaToTheSavedSplitsShowsOnTheHudFor4Seconds()
    {
        // With nothing saved yet, the first run shows no delta.
        PlayStar1(300, 450);
        Assert.Empty(game.deltasShown);

        game.Start(STAR_1, 10f, 5f);
        // Reaching 7 cm at frame 270 against a saved 300 gives -30 frames, shown as -1.00.
        game.Roll(270, 7f, false);
        Assert.Equal("-1.00", game.DeltaText().text);
        // The delta stays up for 120 more ticks, which is 4 s at 30 frames a second, and is gone
        // on the 121st.
        game.Roll(120, 8f, false);
        Assert.NotNull(game.DeltaText());
        game.Roll(1, 8f, false);
        Assert.Null(game.DeltaText());

        game.Roll(100, 10f, false);
        // Reaching 10 cm at frame 270 + 120 + 1 + 100 = 491 shows as 0:16.36. Against 750 that is
        // -259 frames, shown as -8.63.
        Assert.Equal(new[] { "0:09.00 -1.00", "0:16.36 -8.63" }, game.deltasShown);
    }

    [Fact]
    public void BestSplitsAreSavedForCompleteFasterRunsOnly()
    {
        PlayStar1(300, 450);
        // A run of 320 + 460 = 780 frames is slower than 750, so the saved splits stay. The
        // 700-frame run that follows replaces them.
        PlayStar1(320, 460);
        Assert.Equal(750, SavedFinalFrames(STAR_1, CATEGORY_TAG.ANY));
        PlayStar1(300, 400);
        Assert.Equal(700, SavedFinalFrames(STAR_1, CATEGORY_TAG.ANY));

        // a level without splits leaves the last level's times unsaved under its own id
        game.Start(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_11, 100f, 50f);
        // Going back to the overworld without finishing saves nothing under this mission's id.
        game.Overworld();
        Assert.Equal(-1, SavedFinalFrames(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_11, CATEGORY_TAG.ANY));

        SetCategory(CATEGORY_TAG.NO_BOOST);
        PlayStar1(300, 450);
        // The boosted run takes 400 frames and is faster, but it is disqualified, so 750 stays
        // saved.
        PlayStar1(300, 100, true);
        Assert.Equal(750, SavedFinalFrames(STAR_1, CATEGORY_TAG.NO_BOOST));
    }

    [Fact]
    public void SplitsTableShowsSavedThenLastAttemptAndHides()
    {
        PlayStar1(300, 450);
        // When no attempt is being compared, saved times are shown in grey with "--" in the delta
        // column. Here 300 and 750 frames show as 0:10.00 and 0:25.00.
        List<string> saved = new List<string> { "Make a Star 1 - Any%", "7\t<color=grey>--</color>\t<color=grey>0:10.00</color>", "10\t<color=grey>--</color>\t<color=grey>0:25.00</color>" };
        Assert.Equal(saved, game.SplitsTable());

        game.Leave();
        Assert.Null(game.SplitsTable());
        game.Hover(STAR_1);
        Assert.Equal(saved, game.SplitsTable());
        SingletonMonoBehaviour<ILSplitsManager>.Instance.OnOverworldPlanetChange(game.startsMover, default(StartsMover.STAR_KIND));
        Assert.Null(game.SplitsTable());

        PlayStar1(330, 400);
        // Against the saved splits, 330 frames gives +1.00. The 730 frames at 10 cm are 20 frames
        // ahead, which is -0.666 s and shows as -0.66, at 0:24.33.
        Assert.Equal(new List<string> { "Make a Star 1 - Any%", "7\t+1.00\t0:11.00", "10\t-0.66\t0:24.33" }, game.SplitsTable());
        game.Start(STAR_1, 10f, 5f);
        Assert.Null(game.SplitsTable());
    }

    [Fact]
    public void SplitsTableMarksDQAndShowsNoSplitsLines()
    {
        SetCategory(CATEGORY_TAG.NO_BOOST);
        PlayStar1(300, 450);
        // The boosted run matches 7 cm at 300 frames. At 10 cm it takes 700 frames, 50 ahead of
        // 750 (-1.66), and both the time and the title are marked DQ in red.
        PlayStar1(300, 400, true);
        Assert.Equal(
            new List<string> { "Make a Star 1 - No Boost<color=red> (DQ)</color>", "7\t+0.00\t0:10.00", "10\t-1.66\t<color=red>0:23.33 (DQ)</color>" },
            game.SplitsTable());

        game.Hover(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_11);
        // MIS_11 has no splits defined, while MIS_02 has splits defined but none saved, and each
        // case shows its own message row.
        Assert.Equal("No splits for this IL", game.SplitsTable()[1].Trim());
        game.Hover(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_02);
        Assert.Equal("No splits saved yet", game.SplitsTable()[1].Trim());
    }

    [Fact]
    public void CategoryButtonCyclesCategoriesAndReloadsTheShownTable()
    {
        Assert.False(new ILSplitsTable().GetVisibility()); // no table built yet
        PlayStar1(300, 450);
        game.Hover(STAR_1);
        List<CATEGORY_TAG> order = new List<CATEGORY_TAG>();
        List<string> titles = new List<string>();
        // Each press moves to the next category and reloads the table for the hovered star. After
        // five presses the cycle is back at ANY and the saved Any% rows show again.
        for (int i = 0; i < 5; i++)
        {
            game.Category();
            order.Add(gameplay.CurrentCategoryTag());
            titles.Add(game.SplitsTable()[0]);
        }

        Assert.Equal(new[] { CATEGORY_TAG.NO_BOOST, CATEGORY_TAG.MAX_SIZE, CATEGORY_TAG.MAX_OBJECTS, CATEGORY_TAG.MIN_OBJECT_TYPES, CATEGORY_TAG.ANY }, order);
        Assert.Equal("Make a Star 1 - Max Size", titles[1]);
        Assert.Equal(new[] { "Make a Star 1 - Any%", "7\t<color=grey>--</color>\t<color=grey>0:10.00</color>", "10\t<color=grey>--</color>\t<color=grey>0:25.00</color>" }, game.SplitsTable());
    }
}
