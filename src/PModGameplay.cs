/*
 * Central per-run state for the gameplay layer. It exposes the current mission, category, game
 * time and score trackers. AfterPhysicsStart resets the time, size and object managers and creates
 * a new RunState, and it must run before AfterPhysicsTick, which uses runState. Each tick the time
 * manager updates first, so the size and object trackers read this tick's time. RunState updates
 * last, so those trackers see the completed flag as it stood before this tick's RunState update.
 */
using System.Collections.Generic;
using UnityEngine.UI;

class PModGameplay : SingletonMonoBehaviour<PModGameplay>
{
    private GlobalManager gMan = SingletonMonoBehaviour<GlobalManager>.Instance;
    private GlobalWork gWork = SingletonMonoBehaviour<GlobalWork>.Instance;
    private ILCategorySelector categorySelector = SingletonMonoBehaviour<ILCategorySelector>.Instance;

    /// <summary>
    /// The layout version this build writes, which matches the v0_3_0 default the ILStat parsers
    /// fall back to.
    /// </summary>
    public const VERSION version = VERSION.v0_3_0;
    public enum VERSION { v0_1, v0_2_0, v0_2_1, v0_3_0 };

    // Current state of the run.
    private RunState runState;

    private GameTimeManager gtm = new GameTimeManager();
    private SizeScoreManager ssm = new SizeScoreManager();
    private ObjectsScoreManager osm = new ObjectsScoreManager();

    public bool infiniteRemainingTime = false;

    public DefineEnum.GAMEINFO_MIS CurrentMission()
    {
        return gWork.playMission;
    }

    public CATEGORY_TAG CurrentCategoryTag()
    {
        return categorySelector.category;
    }

    public IL_ID CurrentILID()
    {
        return new IL_ID(CurrentMission(), CurrentCategoryTag());
    }

    public GameTime CurrentGameTime()
    {
        return gtm.CurrentGameTime();
    }

    public RunState CurrentRunState()
    {
        return runState;
    }

    public float CurrentDiameter()
    {
        return gWork.katamariDiameter[0];
    }

    public float CurrentClearDiameter()
    {
        return gWork.f32ClearDiameter;
    }

    public SizeScore CurrentSizeScore()
    {
        return ssm.score;
    }

    public CountScore CurrentMaxObjectsScore()
    {
        return osm.maxCount;
    }

    public CountScore CurrentMinObjectsScore()
    {
        return osm.minCount;
    }

    public CountScore CurrentMaxTypesScore()
    {
        return osm.maxTypes;
    }

    public CountScore CurrentMinTypesScore()
    {
        return osm.minTypes;
    }

    public int AttachedObjCount()
    {
        int count = 0; // all props
        // Sums the values of every entry except key 0. For example, with {0:2, 5:3, 7:0} the
        // result is 3.
        foreach (KeyValuePair<int, int> entry in gWork.dicCollectedProps[0])
        {
            if (entry.Key != 0)
                count += entry.Value;
        }
        return count;
    }

    public int AttachedObjTypes()
    {
        int count = 0; // all props
        // Counts entries with a nonzero value, key 0 included; the same example {0:2, 5:3, 7:0}
        // gives 2.
        foreach (KeyValuePair<int, int> entry in gWork.dicCollectedProps[0])
        {
            if (entry.Value != 0)
                count++;
        }
        return count;
    }

    public bool IsBoosting()
    {
        return (gWork.player[0].oujiState[5] > 0);
    }

    class GameTimeManager
    {
        /// <summary>
        /// Last IGT value seen while in game; a later tick that reads the same value counts as a
        /// paused tick.
        /// </summary>
        int igtFrames = 0;
        int igtCurrentPauseFrames = 0;
        int katamariControlFrames = 0;

        // Resets without causing GameTime changes
        public void Reset()
        {
            igtFrames = 0;
            igtCurrentPauseFrames = 0;
            katamariControlFrames = 0;
        }

        public void OnPhysicsStart()
        {
            Reset();
        }

        public void AfterPhysicsTick()
        {
            GlobalWork gWork = SingletonMonoBehaviour<GlobalWork>.Instance;

            int gameTimeFrames = gWork.u32GameTime;

            // GAME TIME INCREMENTS AFTER AN ANIMATION CLEARS - BUT WHEN IT STARTS, IT'S ALREADY 1 FRAME!
            bool frameInGame = (gWork.u8SwMainTaskClr == 0) &&
                                (gWork.u8SwMainTaskStop == 0) &&
                                (gameTimeFrames > 0) &&
                                (gWork.u8SwFreeze == 0);

            if (frameInGame)
            {
                // Control frames count every in-game tick, whether or not IGT advanced.
                katamariControlFrames++;

                // Quick pause cheese - look for IGT frame delta each tick
                if (gameTimeFrames == igtFrames) // pausing behind a building doesn't stop IGT (or katamari diameter)
                    igtCurrentPauseFrames++;
                else
                {
                    // Consecutive paused ticks are counted, and the count resets when IGT moves;
                    // IGT reads of 100, 100, 100, 101 give pause counts 1, 2, then 0 with
                    // igtFrames at 101.
                    igtCurrentPauseFrames = 0;
                    igtFrames = gameTimeFrames;
                }
            }
        }

        public GameTime CurrentGameTime()
        {
            // Returns a new snapshot, so later ticks do not change a GameTime already handed out.
            GameTime time = new GameTime(igtFrames, igtCurrentPauseFrames, katamariControlFrames);
            return time;
        }
    }

    public class SizeScoreManager
    {
        PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;

        public SizeScore score = null;

        public void OnPhysicsStart()
        {
            // Starts from the diameter at physics start, with both other values at 0.
            score = new SizeScore(gameplay.CurrentDiameter(), 0, 0);
        }

        public void AfterPhysicsTick()
        {
            bool runFinished = gameplay.CurrentRunState().completed;

            // Once the run is completed, every tick feeds the current diameter and IGT into the
            // score.
            if (runFinished)
                score.Update(gameplay.CurrentDiameter(), gameplay.CurrentGameTime().igtFrames);
        }
    }

    public class ObjectsScoreManager
    {
        public CountScore maxCount;
        public CountScore minCount;
        public CountScore maxTypes;
        public CountScore minTypes;

        PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;

        public void OnPhysicsStart()
        {
            maxCount = null;
            minCount = null;
            maxTypes = null;
            minTypes = null;
        }

        public void AfterPhysicsTick()
        {
            bool runFinished = gameplay.CurrentRunState().completed;

            if (runFinished)
            {
                int igtFrames = gameplay.CurrentGameTime().igtFrames;
                int objs = gameplay.AttachedObjCount();
                int types = gameplay.AttachedObjTypes();

                // All four scores stay null until the first completed tick creates them; later
                // ticks update them.
                if (maxCount == null)
                {
                    maxCount = new CountScore(objs, igtFrames, true);
                    minCount = new CountScore(objs, igtFrames, false);
                    maxTypes = new CountScore(types, igtFrames, true);
                    minTypes = new CountScore(types, igtFrames, false);
                }
                else
                {
                    maxCount.Update(objs, igtFrames);
                    minCount.Update(objs, igtFrames);
                    maxTypes.Update(types, igtFrames);
                    minTypes.Update(types, igtFrames);
                }
            }
        }
    }

    public void CopyTextProps(Text source, Text target)
    {
        // Position and scale are copied too, so callers set their own position afterwards.
        target.transform.position = source.transform.position;
        target.transform.localScale = source.transform.localScale;

        target.horizontalOverflow = source.horizontalOverflow;
        target.alignment = source.alignment;
        target.font = source.font;
        target.fontSize = source.fontSize;
        target.fontStyle = source.fontStyle;
    }

    public void AfterPhysicsStart()
    {
        gtm.OnPhysicsStart();
        ssm.OnPhysicsStart();
        osm.OnPhysicsStart();
        runState = new RunState(categorySelector.category);
    }

    public void AfterPhysicsTick()
    {
        gtm.AfterPhysicsTick();
        ssm.AfterPhysicsTick();
        osm.AfterPhysicsTick();
        runState.AfterPhysicsTick();
    }
}
