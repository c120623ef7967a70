/*
 * Keeps a log of PB events as one section of the save file. PModSave fills it through
 * InitNewSection or ParseSectionBody and reads it back through ToSectionBody, one tab-separated
 * line per entry. RecordPB appends an entry stamped with the current time and immediately rewrites
 * the whole save file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class PBHistoryManager : SingletonMonoBehaviour<PBHistoryManager>, PModSave.SaveFileSectionManager
{
    static PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;
    static PModSave save = SingletonMonoBehaviour<PModSave>.Instance;

    class PBHistoryEntry
    {
        IL_ID id;
        ILScore score;
        DateTimeOffset date;

        public PBHistoryEntry(IL_ID id, ILScore score, DateTimeOffset date)
        {
            this.id = id;
            this.score = score;
            this.date = date;
        }

        public override string ToString()
        {
            // Seven fields: the date, localized names and readable score for people, then enum
            // names and the serialized score that FromString reads back.
            string str = String.Join(
                "\t",
                new string[]
                {
                    date.ToString(),
                    StringHelper.GetLocalMissionName(id.mission),
                    StringHelper.GetLocalCategoryName(id.category),
                    score.ToString(),
                    id.mission.ToString(),
                    id.category.ToString(),
                    score.Serialize()
                });
            return str;
        }

        public static PBHistoryEntry FromString(string str)
        {
            try
            {
                string[] fields = str.Split('\t');
                IL_ID id = IL_ID.FromStrings(fields[4], fields[5]);
                // Only fields 0, 4, 5 and 6 are read. An unreadable score is turned into an
                // exception so the line is rejected.
                return new PBHistoryEntry(id, ILScore.Parse(id.GetScoreTag(), fields[6]) ?? throw new FormatException("unreadable score"), DateTimeOffset.Parse(fields[0]));
            }
            catch (Exception e)
            {
                // A bad line is logged and yields null; ParseSectionBody skips it, so it is gone
                // after the next save.
                PModDebug.DebugLog(String.Format("error parsing PBHistoryEntry \"{0}\":\n\n{1}\n", str, e.ToString()));
                return null;
            }
        }
    }

    /// <summary>
    /// Null until InitNewSection or ParseSectionBody runs, so RecordPB needs one of them first.
    /// </summary>
    List<PBHistoryEntry> history;

    void WriteSaveFile()
    {
        save.WriteSaveFile();
    }

    public void InitNewSection()
    {
        history = new List<PBHistoryEntry>();
    }

    public void ParseSectionBody(string[] bodyLines)
    {
        history = new List<PBHistoryEntry>();
        foreach (string line in bodyLines)
        {
            if (line.Length > 0)
            {
                PBHistoryEntry entry = PBHistoryEntry.FromString(line);
                if (entry != null)
                    history.Add(entry);
            }
        }
    }

    public string ToSectionBody()
    {
        string body = String.Join("\n", history.Select(e => e.ToString()).ToArray());
        return body;
    }

    public void RecordPB(IL_ID id, ILScore score)
    {
        // DateTimeOffset.Now stamps local time together with its UTC offset.
        history.Add(new PBHistoryEntry(id, score, DateTimeOffset.Now));
        WriteSaveFile();
    }
}
