/*
 * Keeps per-IL statistics as one save-file section. When the overworld starts after a run, it
 * records that run into the IL's stat and into the PB history, then writes the save. The save
 * calls InitNewSection or ParseSectionBody on read, which must happen before GetStat or
 * AfterOverworldStarts, since they use stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;

class ILStatsManager : SingletonMonoBehaviour<ILStatsManager>, PModSave.SaveFileSectionManager
{
    static PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;
    static PModSave save = SingletonMonoBehaviour<PModSave>.Instance;
    static PBHistoryManager pbHistory = SingletonMonoBehaviour<PBHistoryManager>.Instance;

    private List<ILStat> stats;
    private RunState recordedRun = null;

    public void InitNewSection()
    {
        stats = new List<ILStat>();
    }

    public void ParseSectionBody(string[] bodyLines)
    {
        stats = new List<ILStat>();
        // Blank lines are dropped; the first remaining row is the header, and its version decides
        // how every later row is read.
        string[] rows = bodyLines.Where(l => l.Length > 0).ToArray();
        if (rows.Length == 0)
            return;

        PModGameplay.VERSION version = ILStat.HeaderRowVersion(rows[0]);
        foreach (string row in rows.Skip(1))
        {
            try
            {
                // A bad row is logged and skipped, so one corrupt row loses only its own stat.
                stats.Add(ILStat.FromRowString(row, version));
            }
            catch (Exception e)
            {
                PModDebug.DebugLog(String.Format("error parsing ILStat \"{0}\":\n\n{1}\n", row, e.ToString()));
            }
        }
    }

    public string ToSectionBody()
    {
        // The header row goes first because ParseSectionBody takes its first non-blank row as the
        // version header.
        IEnumerable<string> rows = new string[] { ILStat.HeaderRowString() }.Concat(stats.Select(s => s.ToRowString()));
        return String.Join("\n", rows.ToArray());
    }

    public ILStat GetStat(IL_ID id)
    {
        // An IL seen for the first time gets a new stat, appended so the next save writes it.
        ILStat stat = stats.Find(s => s.id.Equals(id));
        if (stat == null)
        {
            stat = ILStat.New(id);
            stats.Add(stat);
        }
        return stat;
    }

    // records the run that just ended, once
    public void AfterOverworldStarts()
    {
        RunState state = gameplay.CurrentRunState();
        // The reference check makes a second overworld start for the same run record nothing, and
        // with no run yet (null) nothing is recorded.
        if (state == null || state == recordedRun)
            return;
        recordedRun = state;

        IL_ID id = gameplay.CurrentILID();
        ILStat stat = GetStat(id);
        GameTime time = gameplay.CurrentGameTime();

        // Only a completed run that was not disqualified is scored; a disqualified run counts as
        // an early exit even if completed.
        if (state.completed && !state.dq)
        {
            ILScore score = ILCategory.GetCategoryInstance(id.category).GetScore();
            // The PB history gets the score only when the stat reports a new best.
            if (stat.RecordCompletedAttempt(time, score))
                pbHistory.RecordPB(id, score);
        }
        else
            stat.RecordEarlyExit(time);

        // The whole save file is rewritten after each recorded run.
        save.WriteSaveFile();
    }
}
