using System;
using System.IO;
using Xunit;

// the mod's singletons are static
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game through the example's ExampleGame, with a save file of its own.
public abstract class GameTest : IDisposable
{
    internal const DefineEnum.GAMEINFO_MIS STAR_1 = DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_01;

    /// <summary>
    /// A temp file with a Guid name gives every test its own save, so tests cannot read each
    /// other's files. Dispose deletes it.
    /// </summary>
    internal string savePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
    internal ExampleGame game;
    internal PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;

    protected GameTest()
    {
        game = new ExampleGame(savePath);
        // The singletons are static and live on across tests, so each test resets the category to
        // ANY.
        SetCategory(CATEGORY_TAG.ANY);
    }

    public void Dispose()
    {
        File.Delete(savePath);
    }

    internal static void SetCategory(CATEGORY_TAG category)
    {
        SingletonMonoBehaviour<ILCategorySelector>.Instance.category = category;
    }

    // Make a Star 1 (splits at 7 and 10 cm, clear at 10 cm) from 5 cm, then back to the overworld
    internal void PlayStar1(int framesTo7, int framesTo10, bool boostTo10 = false)
    {
        game.Start(STAR_1, 10f, 5f);
        game.Roll(framesTo7, 7f, false);
        game.Roll(framesTo10, 10f, boostTo10);
        game.Clear();
        game.Roll(1, 10f, false);
        game.Overworld();
    }
}
