/*
 * Holds one IL's split ids and their times, and converts them to and from three text lines: the IL
 * id, the tab-separated split ids and the tab-separated times.
 */
using System;
using System.Linq;

class ILSplitTimes
{
    public const int LINES = 3; // IL id, split ids, times

    public IL_ID id;
    public string[] splitIds;
    public GameTime[] times;
    public GameTime dqTime = null;

    public ILSplitTimes(IL_ID id, string[] splitIds, GameTime[] times)
    {
        this.id = id;
        this.splitIds = splitIds;
        this.times = times;
    }

    public bool IsComplete()
    {
        // A null time marks a split not yet reached, so the run is complete only once every split
        // has a time.
        return times.All(t => t != null);
    }

    public GameTime FinalTime()
    {
        // The last split's time is the run's final time; an empty times array throws here.
        return times[times.Length - 1];
    }

    public override string ToString()
    {
        return String.Join("\n", new string[]
        {
            id.ToSplitsLine(),
            String.Join("\t", splitIds),
            String.Join("\t", times.Select(t => t.ToString()).ToArray())
        });
    }

    public static ILSplitTimes FromLines(string[] lines)
    {
        try
        {
            // Any failure, including fewer than three lines or a bad time, is logged and gives
            // null, so callers must check for null.
            return new ILSplitTimes(
                IL_ID.FromSplitsLine(lines[0]),
                lines[1].Split('\t'),
                lines[2].Split('\t').Select(t => GameTime.Parse(t)).ToArray());
        }
        catch (Exception e)
        {
            PModDebug.DebugLog(String.Format("error parsing ILSplitTimes \"{0}\":\n\n{1}\n", String.Join("\n", lines), e.ToString()));
            return null;
        }
    }
}
