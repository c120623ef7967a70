/*
 * Runs the split timer and the splits table for individual levels. ILSplitConditions holds the
 * ordered split conditions per mission and category. ILSavedSplits keeps the best completed split
 * times per IL_ID as a save-file section. ILSplitsManager ties these to game events:
 * AfterPhysicsStart looks up the conditions and the saved comparison and starts the timer,
 * AfterPhysicsTick advances it, and AfterOverworldStarts takes the attempt, records it if it is
 * complete and not disqualified, and shows it. The remaining handlers hide the table or reload it
 * for another mission or category.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class ILSplitConditions : SingletonMonoBehaviour<ILSplitConditions>
{
    /// <summary>
    /// Ascending size thresholds for the ten missions, each becoming one SizeSplit; a mission
    /// absent here has no splits.
    /// </summary>
    public readonly Dictionary<DefineEnum.GAMEINFO_MIS, int[]> SWIRL_SIZES =
            new Dictionary<DefineEnum.GAMEINFO_MIS, int[]>
            {
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_01 , new int[] { 7, 10 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_02 , new int[] { 7, 10, 15, 20 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_04 , new int[] { 15, 20, 30, 50 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_03 , new int[] { 10, 15, 20, 30, 50, 75, 100 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_05 , new int[] { 20, 30, 45, 70, 100, 150 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_06 , new int[] { 75, 100, 150, 200, 300 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_07 , new int[] { 75, 100, 150, 200, 300, 450, 600 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_08 , new int[] { 15, 20, 30, 45, 70, 100, 150, 230, 340, 500, 770, 1200 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_09 , new int[] { 100, 150, 200, 300, 500, 750, 1200, 1800, 3000 } },
                { DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_10 , new int[] { 150, 200, 300, 500, 750, 1200, 1800, 3000, 4500, 6000, 8000, 13500, 20000, 30000 } },
            };

    private Dictionary<IL_ID, SplitCondition[]> splits;

    /// <summary>
    /// Only ANY and NO_BOOST get entries, and both keys share one conditions array. For any other
    /// category GetSplitConditions returns null, so the manager never starts the timer.
    /// </summary>
    public ILSplitConditions() {
        splits = new Dictionary<IL_ID, SplitCondition[]>();

        foreach (var pair in SWIRL_SIZES) {
            var conditions = SWIRL_SIZES[pair.Key].Select(size => new SizeSplit(size)).ToArray();
            splits.Add(new IL_ID(pair.Key, CATEGORY_TAG.ANY), conditions);
            splits.Add(new IL_ID(pair.Key, CATEGORY_TAG.NO_BOOST), conditions);
        }
    }

    public bool SplitsExist(IL_ID id) {
        return splits.ContainsKey(id);
    }

    public SplitCondition[] GetSplitConditions(IL_ID id) {
        return SplitsExist(id) ? splits[id] : null;
    }
}

class ILSavedSplits : SingletonMonoBehaviour<ILSavedSplits>, PModSave.SaveFileSectionManager
{
    static PModSave save = SingletonMonoBehaviour<PModSave>.Instance;
    /// <summary>
    /// Null until InitNewSection or ParseSectionBody runs; the other methods assume one of them was
    /// called first.
    /// </summary>
    private List<ILSplitTimes> splits;

    private void WriteSaveFile() {
        save.WriteSaveFile();
    }

    public void InitNewSection() {
        splits = new List<ILSplitTimes>();
    }

    /// <summary>
    /// Entries are joined with single newlines; ParseSectionBody reads them back as blocks of
    /// ILSplitTimes.LINES lines.
    /// </summary>
    public string ToSectionBody() {
        string[] toBeJoined = splits.Select(s => s.ToString()).ToArray();
        return string.Join("\n", toBeJoined);
    }

    public void ParseSectionBody(string[] lines) {
        splits = new List<ILSplitTimes>();
        // Reused buffer: each block is copied into this same array before FromLines is called.
        string[] section = new string[ILSplitTimes.LINES];

        // skip linebreaks
        int i = 0;
        while (i < lines.Length && lines[i].Length == 0) {
            i++;
        }

        // if not at the end
        while (i < lines.Length) {
            // A block must be exactly LINES lines with no blank line inside it; blank lines are
            // skipped only between blocks.
            for (int j = 0; j < ILSplitTimes.LINES; j++) {
                section[j] = lines[i + j];
            }
            ILSplitTimes split = ILSplitTimes.FromLines(section);
            // A block that FromLines cannot turn into splits is dropped without stopping the
            // parse.
            if (split != null) {
                splits.Add(split);
            }
            i += ILSplitTimes.LINES;

            // back to skipping linebreaks
            while (i < lines.Length && lines[i].Length == 0) {
                i++;
            }
        }
    }

    /// <summary>
    /// Keeps one entry per id. A new id is appended; an existing entry is replaced only when the
    /// new final time has strictly fewer frames (5399 replaces 5400, a tie keeps the old). The save
    /// file is written only when something changed.
    /// </summary>
    public void RecordSplitTimes(ILSplitTimes newSplits) {
        int i = splits.FindIndex(s => s.id.Equals(newSplits.id));

        bool savedNew = false;
        if (i == -1) {
            splits.Add(newSplits);
            savedNew = true;
        } else {
            ILSplitTimes oldSplits = splits[i];
            if (oldSplits.FinalTime().igtFrames > newSplits.FinalTime().igtFrames) {
                splits[i] = newSplits;
                savedNew = true;
            }
        }

        if (savedNew) {
            WriteSaveFile();
        }
    }

    /// <summary>
    /// Returns the first entry whose id equals the argument, or null.
    /// </summary>
    public ILSplitTimes GetSavedSplitTimes(IL_ID id) {
        int i = splits.FindIndex(s => s.id.Equals(id));
        return i == -1 ? null : splits[i];
    }
}

class ILSplitsManager : SingletonMonoBehaviour<ILSplitsManager>
{
    static PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;
    static ILSplitConditions splitConditions = SingletonMonoBehaviour<ILSplitConditions>.Instance;
    private ILSavedSplits savedSplits = SingletonMonoBehaviour<ILSavedSplits>.Instance;

    private ILSplitsTimer timer = new ILSplitsTimer();
    private ILSplitsTable table = new ILSplitsTable();

    /// <summary>
    /// Last attempt and the saved splits it was compared with, kept so LoadSplits can show them
    /// again later.
    /// </summary>
    private ILSplitTimes lastAttempt = null;
    private ILSplitTimes lastSavedComparison = null;

    /// <summary>
    /// running means the timer was initialised for the current run; done means OnDone has already
    /// fired for it.
    /// </summary>
    private bool running = false;
    private bool done = false;

    public void AfterPhysicsStart() {
        // at start, disable timer for safety
        running = false;
        done = false;

        // don't start timer if current IL not eligible for splitter
        IL_ID id = gameplay.CurrentILID();
        SplitCondition[] conditions = splitConditions.GetSplitConditions(id);
        if (conditions == null) {
            return;
        }

        ILSplitTimes saved = savedSplits.GetSavedSplitTimes(id);
        // With no saved run, the timer gets an empty comparison array.
        GameTime[] times = saved == null ? new GameTime[0] : saved.times;

        running = true;
        done = false;
        ILSplitsTimer.InitTextTimeDelta();
        timer.Init(conditions, times);
    }

    public void AfterPhysicsTick() {
        if (running) {
            timer.AfterPhysicsTick();
            // done latches, so OnDone runs once per run even while IsDone stays true.
            if (!done && timer.IsDone()) {
                OnDone();
            }
        }
    }

    public void OnDone() {
        done = true;
    }

    public void AfterOverworldStarts(StartsMover startsMover) {
        table.AfterOverworldStarts(startsMover);

        IL_ID id = gameplay.CurrentILID();
        RunState state = gameplay.CurrentRunState();

        ILSplitTimes saved = savedSplits.GetSavedSplitTimes(id);
        // Only a run whose timer AfterPhysicsStart started produces current splits.
        ILSplitTimes current = running ? timer.CurrentSplitTimes() : null;

        if (current != null) {
            // save time for this run
            lastAttempt = current;
            lastSavedComparison = saved;

            // reflect DQ
            if (state.dq) {
                // Copies the disqualification time onto the attempt, which lastAttempt also refers
                // to.
                current.dqTime = state.dqTime;
            }

            // done
            if (current.IsComplete()) {
                // not disqualified
                if (!state.dq) {
                    // Recording may still keep the old entry when it is faster or equal.
                    savedSplits.RecordSplitTimes(current);
                }

                // no comparison, use itself
                if (saved == null) {
                    // Nothing to compare with, so the attempt is shown as the saved row with no
                    // current row. Both lastSavedComparison and lastAttempt end up null, so later
                    // LoadSplits calls fall back to savedSplits.
                    saved = current;
                    current = null;
                    lastSavedComparison = current;
                    lastAttempt = null;
                }
            }

            // Runs for every attempt with current splits, complete or not.
            table.LoadSplits(id, current, saved);
        }
    }

    public void OnOverworldPlanetChange(StartsMover startsMover, StartsMover.STAR_KIND starKind) {
        if (table == null) return;
        table.SetVisibility(false);
    }

    public void OnEarchObjectEnter(EarchObject earchObject) {
        // Uses the current category together with the mission of the entered object.
        IL_ID id = gameplay.CurrentILID();
        id.mission = earchObject.missionNo;
        LoadSplits(id);
    }

    public void OnEarchObjectExit(EarchObject earchObject) {
        if (table == null) return;
        table.SetVisibility(false);
    }

    public void OnOverworldMissionSelection(DefineEnum.GAMEINFO_MIS mission) {
        if (table == null) return;
        table.SetVisibility(false);
    }

    public void OnRequestCategoryChange() {
        if (table == null) return;
        IL_ID id = table.LoadedILID();
        // Acts only while the table is visible and has an IL loaded; it keeps that mission and
        // switches to the category now selected.
        if (table.GetVisibility() && id != null) {
            IL_ID newId = new IL_ID(id.mission, gameplay.CurrentCategoryTag());
            LoadSplits(newId);
        }
    }

    private void LoadSplits(IL_ID id) {
        if (table == null) return;
        ILSplitTimes currentTimes = null;
        ILSplitTimes savedTimes = null;
        // The remembered attempt is shown only when its id equals the requested one. Otherwise
        // only the saved splits are shown, and they may be null.
        if (lastAttempt == null || !id.Equals(lastAttempt.id)) {
            currentTimes = null;
            savedTimes = savedSplits.GetSavedSplitTimes(id);
        } else {
            currentTimes = lastAttempt;
            savedTimes = lastSavedComparison;
        }

        table.LoadSplits(id, currentTimes, savedTimes);
        table.SetVisibility(true);
    }
}
