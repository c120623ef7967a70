/*
 * Drives the mod's gameplay tracking through ExampleGame and checks timing, disqualification,
 * completion and per-category scores, then checks ILScore parsing, comparison and summing on their
 * own. Each game test sets the category first, then calls Start, then Roll, because Start resets
 * the game state that the run is measured from.
 */
using System.Globalization;
using Xunit;

public class GameplayTests : GameTest
{
    [Fact]
    public void LevelTimeCountsIgtStallsAndControlUntilClear()
    {
        // Roll(30) adds one IGT frame per tick. The three direct AfterPhysicsTick calls that
        // follow tick without adding any, so IGT stays at 30 while control time reaches 30 + 3 =
        // 33.
        game.Start(STAR_1, 10f, 5f);
        game.Roll(30, 6f, false);
        for (int i = 0; i < 3; i++) // IGT stalls in game
            gameplay.AfterPhysicsTick();
        GameTime stalled = gameplay.CurrentGameTime();
        Assert.Equal(new[] { 30, 3, 33 }, new[] { stalled.igtFrames, stalled.igtCurrentPauseFrames, stalled.katamariControlFrames });

        // One normal tick moves IGT to 31 and resets the stall count to 0. After Clear, the ten
        // ticks leave IGT at 31 and control time at 34, so neither counts past the clear.
        game.Roll(1, 6f, false);
        game.Clear();
        game.Roll(10, 7f, false);
        GameTime cleared = gameplay.CurrentGameTime();
        Assert.Equal(new[] { 31, 0, 34 }, new[] { cleared.igtFrames, cleared.igtCurrentPauseFrames, cleared.katamariControlFrames });
    }

    [Fact]
    public void NoBoostIsDisqualifiedAtTheFirstBoostWithItsTime()
    {
        SetCategory(CATEGORY_TAG.NO_BOOST);
        game.Start(STAR_1, 10f, 5f);
        game.Roll(10, 6f, false);
        Assert.False(gameplay.CurrentRunState().dq);

        // The first boosted tick is IGT frame 11 (10 earlier frames plus 1), so that frame is kept
        // as dqTime. The run still reaches the 10 cm goal, so completed stays true alongside dq.
        game.Roll(2, 7f, true);
        game.Roll(5, 10f, false);
        RunState state = gameplay.CurrentRunState();
        Assert.True(state.dq);
        Assert.Equal(11, state.dqTime.igtFrames);
        Assert.True(state.completed);
    }

    [Theory]
    [InlineData(CATEGORY_TAG.ANY, true)]
    [InlineData(CATEGORY_TAG.MIN_OBJECT_TYPES, false)]
    public void CompletedAtTheClearDiameterAndOnlyMinObjectTypesLosesIt(CATEGORY_TAG category, bool completedBelowGoal)
    {
        SetCategory(category);
        game.Start(STAR_1, 10f, 5f);
        game.Roll(10, 9.9f, false);
        Assert.False(gameplay.CurrentRunState().completed);

        game.Roll(1, 10f, false);
        Assert.True(gameplay.CurrentRunState().completed);

        // Shrinking back under the goal keeps completed under ANY but clears it under
        // MIN_OBJECT_TYPES.
        game.Roll(1, 9.9f, false);
        Assert.Equal(completedBelowGoal, gameplay.CurrentRunState().completed);
    }

    [Theory]
    [InlineData(CATEGORY_TAG.ANY, "0:05.00")]
    [InlineData(CATEGORY_TAG.MAX_SIZE, "20cm0mm (0:05.00)")]
    [InlineData(CATEGORY_TAG.MAX_OBJECTS, "7 (0:03.36)")]
    [InlineData(CATEGORY_TAG.MIN_OBJECT_TYPES, "2 (0:03.36)")]
    public void RunIsScoredByItsCategory(CATEGORY_TAG category, string score)
    {
        SetCategory(category);
        // IGT reaches 150 frames, which is 0:05.00 at 30 frames a second, when the katamari
        // reaches 20 cm. The picks happen after frame 100, so their counts are first seen at IGT
        // 101, which is 3.366 s and shows as 0:03.36. Pick 1 holds 3 and pick 2 holds 4, which
        // gives 7 objects and 2 types.
        game.Start(DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_02, 15f, 7f);
        game.Roll(100, 15f, false);
        game.Pick(1, 3);
        game.Pick(2, 4);
        game.Roll(50, 20f, false);

        Assert.Equal(score, ILCategory.GetCategoryInstance(category).GetScore().ToString());
    }

    [Theory]
    [InlineData(SCORE_TAG.TIME, "600", "690")]
    [InlineData(SCORE_TAG.SIZE, "12.5,100,90", "12.3,50,40")]
    [InlineData(SCORE_TAG.SIZE, "12.5,100,80", "12.5,100,90")]
    [InlineData(SCORE_TAG.MAX_COUNT, "7,100", "6,50")]
    [InlineData(SCORE_TAG.MAX_COUNT, "7,90", "7,100")]
    [InlineData(SCORE_TAG.MIN_COUNT, "2,100", "3,50")]
    public void ScoresCompareAndReadBackTheirSaveForm(SCORE_TAG tag, string better, string worse)
    {
        // Under de-DE the decimal separator is a comma, yet "12.5" must still parse and serialize
        // with a dot.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        ILScore betterScore = ILScore.Parse(tag, better);
        ILScore worseScore = ILScore.Parse(tag, worse);

        // A lower TIME wins. SIZE ranks on the first field, and on a tie of the first two it ranks
        // a lower third field higher. MAX_COUNT ranks a higher count first and a lower second
        // field on a tie, while MIN_COUNT ranks a lower count first.
        Assert.True(betterScore.Compare(worseScore) > 0);
        Assert.True(worseScore.Compare(betterScore) < 0);
        Assert.Equal(0, ILScore.Parse(tag, betterScore.Serialize()).Compare(betterScore));
        Assert.Equal(better, betterScore.Serialize());
    }

    [Fact]
    public void ScoresSumAndTextThatIsNoScoreIsNull()
    {
        ILScore sum = ILScore.Sum(new ILScore[] { new TimeScore(45), new TimeScore(70) });
        Assert.Equal("0:03.00", sum.ToString());
        // The counts 3 and 4 add up to 7.
        Assert.Equal("7 (0:03.00)", ILScore.Sum(new ILScore[] { new CountScore(3, 40, true), new CountScore(4, 50, true) }).ToString());

        // Text that is not a number, and a SIZE with one field instead of three, both parse to
        // null.
        Assert.Null(ILScore.Parse(SCORE_TAG.TIME, "No PB"));
        Assert.Null(ILScore.Parse(SCORE_TAG.SIZE, "12.5"));
    }
}
