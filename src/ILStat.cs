/*
 * Per stage-and-category statistics: PB score, attempts, completions and playtime in control
 * frames. They are saved as one tab-separated row under a header row. HeaderRowVersion detects the
 * row layout from the header's field count. FromRowString then dispatches to the parser for that
 * layout, and newer layouts carry more fields. The Record methods update the counters and replace
 * the PB when a better score arrives. Their boolean result tells the caller whether a new PB was
 * set.
 */
using System;

class ILStat
{
    public IL_ID id;
    public ILScore pbScore;
    public int attempts;
    public int completions;
    public int playtimeFrames;

    public static ILStat New(IL_ID _id)
    {
        ILStat stat = new ILStat();
        stat.id = _id;
        stat.pbScore = null;
        stat.attempts = 0;
        stat.completions = 0;
        stat.playtimeFrames = 0;
        return stat;
    }

    public static string NoPBString()
    {
        return StringHelper.GetLocalString("PMOD_014");
    }

    public string ToRowString()
    {
        // The nine fields follow the same order as HeaderRowString; slots 4 and 5 are filled
        // below.
        string[] fields = new string[]
        {
            id.mission.ToString(),
            id.category.ToString(),
            StringHelper.GetLocalMissionName(id.mission),
            StringHelper.GetLocalCategoryName(id.category),
            null, // PB score string
            null, // PB score data
            attempts.ToString(),
            completions.ToString(),
            playtimeFrames.ToString()
        };

        if (pbScore == null)
        {
            // With no PB, both columns get the localized no-PB text. The parsers detect a missing
            // PB by comparing against that same text, so reading depends on NoPBString returning
            // what was written.
            fields[4] = NoPBString();
            fields[5] = NoPBString();
        }
        else
        {
            // Slot 4 holds the readable score, and slot 5 holds the serialized form that the
            // parsers read back.
            fields[4] = pbScore.ToString();
            fields[5] = pbScore.Serialize();
        }
            

        string row = String.Join("\t", fields);
        return row;
    }

    /// <summary>
    /// A header with 6 fields maps to v0_1, 7 fields to v0_2_0 and 9 fields to v0_3_0; any other
    /// count is also treated as v0_3_0, and v0_2_1 is never returned here.
    /// </summary>
    public static PModGameplay.VERSION HeaderRowVersion(string headerRow)
    {
        string[] fields = headerRow.Split('\t');

        PModGameplay.VERSION version;
        switch (fields.Length)
        {
            case 6:
                version = PModGameplay.VERSION.v0_1;
                break;
            case 7:
                version = PModGameplay.VERSION.v0_2_0;
                break;
            case 9:
                version = PModGameplay.VERSION.v0_3_0;
                break;
            default:
                version = PModGameplay.VERSION.v0_3_0;
                break;
        }

        return version;
    }

    public static string HeaderRowString()
    {
        string[] fields =
            new string[]
            {
                "Stage_ID",
                "Category_ID",
                "Stage_Name",
                "Category_Name",
                "PB_Score",
                "PB_ScoreData",
                "Attempts",
                "Completions",
                "Playtime"
            };

        string row = String.Join("\t", fields);
        return row;
    }

    public void RecordEarlyExit(GameTime gameTime)
    {
        attempts++;
        // An early exit counts as an attempt and adds its playtime, but not a completion.
        playtimeFrames += gameTime.katamariControlFrames;
    }

    public bool RecordCompletedAttempt(GameTime gameTime, ILScore score)
    {
        ++attempts;
        playtimeFrames += gameTime.katamariControlFrames;

        ++completions;
        // The score replaces the PB when there is none yet or when the stored PB compares below
        // it; an equal score does not replace it.
        bool isPB = (pbScore == null || pbScore.Compare(score) < 0);
        if (isPB)
        {
            pbScore = score;
            return true;
        }

        return false;
    }

    /// <summary>
    /// v0_2_0 and v0_2_1 rows share one layout.
    /// </summary>
    public static ILStat FromRowString(string row, PModGameplay.VERSION version)
    {
        switch (version)
        {
            case PModGameplay.VERSION.v0_1:
                return ILStat.FromRowStringV01(row);
            case PModGameplay.VERSION.v0_2_0:
                return ILStat.FromRowStringV02(row);
            case PModGameplay.VERSION.v0_2_1:
                return ILStat.FromRowStringV02(row);
            default:
                return ILStat.FromRowStringV03(row);
        }
    }

    /// <summary>
    /// Layout: 0 mission, 1 category, 4 readable PB, 5 PB data, 6 to 8 counters; the localized
    /// names in fields 2 and 3 are ignored.
    /// </summary>
    public static ILStat FromRowStringV03(string row)
    {
        ILStat stat = new ILStat();
        string noPBStr = ILStat.NoPBString();
        string[] fields = row.Split('\t');

        stat.id = IL_ID.FromStrings(fields[0], fields[1]);
        SCORE_TAG tag = stat.id.GetScoreTag();
        stat.attempts = int.Parse(fields[6]);
        stat.completions = int.Parse(fields[7]);
        stat.playtimeFrames = int.Parse(fields[8]);

        stat.pbScore =
            (fields[5] == noPBStr) ? null : ILScore.Parse(tag, fields[5]);

        // For time categories, the readable string is parsed back into frames and wins when it
        // disagrees with the data field, so an edited time string takes effect.
        bool scoreStrIsTime = (fields[4] != noPBStr) && (tag == SCORE_TAG.TIME);
        if (scoreStrIsTime)
        {
            // If the time string cannot be parsed, the exception is swallowed and the score from
            // the data field is kept.
            try
            {
                int timeFrames = StringHelper.ConvertStringToFrames(fields[4]);
                TimeScore timeScore = new TimeScore(timeFrames);
                if (stat.pbScore == null || timeScore.Compare(stat.pbScore) != 0) // if stats disagree, use score string not score data
                    stat.pbScore = timeScore;
            }
            catch
            {
            }
        }

        return stat;
    }

    /// <summary>
    /// Layout: 0 mission only (category ANY), 2 readable PB, 3 PB data, 4 to 6 counters. Unlike the
    /// v0.3 parser, a bad time string throws here.
    /// </summary>
    public static ILStat FromRowStringV02(string row)
    {
        ILStat stat = new ILStat();
        string noPBStr = ILStat.NoPBString();
        string[] fields = row.Split('\t');

        stat.id = IL_ID.FromStrings(fields[0]);
        SCORE_TAG tag = stat.id.GetScoreTag();
        stat.pbScore = (fields[3] == noPBStr) ? null : ILScore.Parse(tag, fields[3]);
        stat.attempts = int.Parse(fields[4]);
        stat.completions = int.Parse(fields[5]);
        stat.playtimeFrames = int.Parse(fields[6]);

        bool scoreStrIsTime = (fields[2] != noPBStr) && (tag == SCORE_TAG.TIME);
        if (scoreStrIsTime)
        {
            int timeFrames = StringHelper.ConvertStringToFrames(fields[2]);
            TimeScore timeScore = new TimeScore(timeFrames);
            if (stat.pbScore == null || timeScore.Compare(stat.pbScore) != 0) // if stats disagree, use score string not score data
                stat.pbScore = timeScore;
        }

        return stat;
    }

    /// <summary>
    /// Same first four fields as the v0.2 layout; this layout has no counters, so they start at
    /// zero.
    /// </summary>
    public static ILStat FromRowStringV01(string row)
    {
        ILStat stat = new ILStat();
        string noPBStr = ILStat.NoPBString();
        string[] fields = row.Split('\t');

        stat.id = IL_ID.FromStrings(fields[0]);
        SCORE_TAG tag = stat.id.GetScoreTag();
        stat.pbScore = (fields[3] == noPBStr) ? null : ILScore.Parse(tag, fields[3]);
        stat.attempts = 0;
        stat.completions = 0;
        stat.playtimeFrames = 0;

        bool scoreStrIsTime = (fields[2] != noPBStr) && (tag == SCORE_TAG.TIME);
        if (scoreStrIsTime)
        {
            int timeFrames = StringHelper.ConvertStringToFrames(fields[2]);
            TimeScore timeScore = new TimeScore(timeFrames);
            if (stat.pbScore == null || timeScore.Compare(stat.pbScore) != 0) // if stats disagree, use score string not score data
                stat.pbScore = timeScore;
        }

        return stat;
    }

    /// <summary>
    /// Builds three lines: the PB, completions out of attempts, and playtime.
    /// </summary>
    public string EarthDetailString()
    {
        string attemptsWord = StringHelper.GetLocalString("PMOD_002");
        string completionsSep = StringHelper.GetLocalString("PMOD_003");
        string playtime = StringHelper.GetLocalString("PMOD_004");

        string str =
            String.Join("\n", new string[]
            {
                String.Format("PB = {0}", PBString()),
                String.Format("{0} {1} / {2} {3}", completions, attemptsWord, attempts, completionsSep),
                String.Format("{0} {1}", PlaytimeString(), playtime)
            });

        return str;
    }

    public bool HasPB()
    {
        return pbScore != null;
    }

    public bool IsPB(ILScore score)
    {
        // Callers must check HasPB first, since a null pbScore throws; scores with different tags
        // never count as a PB.
        return (pbScore.tag == score.tag) && (pbScore.Compare(score) < 0);
    }

    public string PBString()
    {
        string str = (pbScore == null) ? ILStat.NoPBString() : pbScore.ToString();
        return str;
    }

    public string PlaytimeString()
    {
        string str = StringHelper.ConvertFramesToPlaytimeString(playtimeFrames);
        return str;
    }
}
