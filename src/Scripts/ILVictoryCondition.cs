/*
 * Defines the individual-level categories and the score types they produce. Each category is a
 * single shared instance in a static registry keyed by CATEGORY_TAG. A category decides which
 * missions it covers, which SCORE_TAG its score uses, whether the current run still qualifies
 * (CheckValidity) and whether the goal is met (CheckCompleted). It builds its ILScore from the
 * live PModGameplay singleton. The ILScore subclasses share one contract: Compare is positive when
 * this score is better, Add combines two scores of the same kind, and Serialize and Parse turn a
 * score into text and back, with the tag choosing the parser.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

abstract class ILCategory
{
    /// <summary>
    /// Instance fields are read from the singletons when each category is constructed; for the
    /// registered instances that happens once, during static initialization of CATEGORY_INSTANCES.
    /// </summary>
    protected GlobalWork gWork = SingletonMonoBehaviour<GlobalWork>.Instance;
    protected PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;

    /// <summary>
    /// One shared instance per tag, and every lookup helper below returns these same objects, so
    /// any state put on a category is shared by every caller.
    /// </summary>
    private static Dictionary<CATEGORY_TAG /* category tag */, ILCategory /* category instance */> CATEGORY_INSTANCES =
        new Dictionary<CATEGORY_TAG, ILCategory>
        {
            { CATEGORY_TAG.ANY, new ILCategoryAny() },
            { CATEGORY_TAG.NO_BOOST, new ILCategoryNoBoost() },
            { CATEGORY_TAG.MAX_SIZE, new ILCategoryMaxSize() },
            { CATEGORY_TAG.MAX_OBJECTS, new ILCategoryMaxObjects() },
            { CATEGORY_TAG.MIN_OBJECT_TYPES, new ILCategoryMinObjectTypes() },
        };
    /// <summary>
    /// Missions in a fixed order, with GAMEINFO_MIS_04 listed before GAMEINFO_MIS_03.
    /// </summary>
    public static DefineEnum.GAMEINFO_MIS[] allMissions = new DefineEnum.GAMEINFO_MIS[]
    {
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_01,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_02,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_04,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_03,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_05,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_06,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_07,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_08,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_09,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_10,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_11,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_12,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_14,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_15,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_16,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_17,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_18,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_19,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_21,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_22,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_23,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_24
    };
    /// <summary>
    /// The first ten entries of allMissions, in the same order. Every category shown returns this
    /// array from GetRelevantMissions, so callers get the shared array itself, not a copy.
    /// </summary>
    public static DefineEnum.GAMEINFO_MIS[] rtaMissions = new DefineEnum.GAMEINFO_MIS[]
    {
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_01,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_02,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_04,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_03,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_05,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_06,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_07,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_08,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_09,
        DefineEnum.GAMEINFO_MIS.GAMEINFO_MIS_10
    };

    /// <summary>
    /// Cycle order for GetNextCategoryTag; a tag registered in CATEGORY_INSTANCES but missing here
    /// is never reached by cycling.
    /// </summary>
    public static CATEGORY_TAG[] CATEGORY_ORDER =
        new CATEGORY_TAG[] {
            CATEGORY_TAG.ANY,
            CATEGORY_TAG.NO_BOOST,
            CATEGORY_TAG.MAX_SIZE,
            CATEGORY_TAG.MAX_OBJECTS,
            CATEGORY_TAG.MIN_OBJECT_TYPES,
        };

    public abstract CATEGORY_TAG GetCategoryTag();
    public abstract SCORE_TAG GetScoreTag();
    public abstract string GetNameStringID();

    public abstract ILScore GetScore();
    public abstract DefineEnum.GAMEINFO_MIS[] GetRelevantMissions();

    /// <summary>
    /// Returns null for a tag missing from the registry instead of throwing; GetCategoryMissions
    /// below does the same.
    /// </summary>
    public static ILCategory GetCategoryInstance(CATEGORY_TAG categoryTag) {
        return CATEGORY_INSTANCES.ContainsKey(categoryTag)
            ? CATEGORY_INSTANCES[categoryTag]
            : null;
    }

    public static DefineEnum.GAMEINFO_MIS[] GetCategoryMissions(CATEGORY_TAG categoryTag) {
        return CATEGORY_INSTANCES.ContainsKey(categoryTag)
            ? CATEGORY_INSTANCES[categoryTag].GetRelevantMissions()
            : null;
    }

    public static CATEGORY_TAG GetNextCategoryTag(CATEGORY_TAG categoryTag) {
        // Steps one position forward and wraps to the first entry. For example, NO_BOOST gives
        // MAX_SIZE and MIN_OBJECT_TYPES wraps to ANY. A tag not in CATEGORY_ORDER has index -1 and
        // also yields ANY.
        int categoryPos = Array.FindIndex(CATEGORY_ORDER, (tag) => tag == categoryTag);
        return (categoryPos < 0 || categoryPos == CATEGORY_ORDER.Length - 1)
            ? CATEGORY_ORDER[0]
            : CATEGORY_ORDER[categoryPos + 1];
    }

    /// <summary>
    /// Unlike the lookups above, this uses the indexer directly, so an unregistered tag throws
    /// KeyNotFoundException.
    /// </summary>
    public static SCORE_TAG GetCategoryScoreTag(CATEGORY_TAG category) {
        return CATEGORY_INSTANCES[category].GetScoreTag();
    }

    /// <summary>
    /// By default every run qualifies; subclasses override this to reject a run while some
    /// condition holds.
    /// </summary>
    public virtual bool CheckValidity() {
        return true;
    }

    /// <summary>
    /// Completion means the current diameter has reached the mission's clear diameter; an exactly
    /// equal diameter counts.
    /// </summary>
    public virtual bool CheckCompleted() {
        return gameplay.CurrentDiameter() >= gameplay.CurrentClearDiameter();
    }

    /// <summary>
    /// Defaults to false; ILCategoryMinObjectTypes is the only category shown that returns true.
    /// </summary>
    public virtual bool ReEnforceCompletion() {
        return false;
    }
}

/// <summary>
/// Shared base for categories scored by elapsed in-game frames, read at the moment GetScore is
/// called.
/// </summary>
abstract class TimedGoalsizeCategory : ILCategory
{
    public override SCORE_TAG GetScoreTag() {
        return SCORE_TAG.TIME;
    }

    public override ILScore GetScore() {
        return new TimeScore(gameplay.CurrentGameTime().igtFrames);
    }

    public override DefineEnum.GAMEINFO_MIS[] GetRelevantMissions() {
        return rtaMissions;
    }
}

class ILCategoryAny : TimedGoalsizeCategory
{
    public override CATEGORY_TAG GetCategoryTag() {
        return CATEGORY_TAG.ANY;
    }

    public override string GetNameStringID() {
        return "PMOD_009";
    }
}

class ILCategoryNoBoost : TimedGoalsizeCategory
{
    public override CATEGORY_TAG GetCategoryTag() {
        return CATEGORY_TAG.NO_BOOST;
    }

    public override string GetNameStringID() {
        return "PMOD_010";
    }

    /// <summary>
    /// Reflects only the instant of the call: the run is valid while gameplay reports no boosting.
    /// </summary>
    public override bool CheckValidity() {
        return !gameplay.IsBoosting();
    }
}

class ILCategoryMaxSize : ILCategory
{
    public override CATEGORY_TAG GetCategoryTag() {
        return CATEGORY_TAG.MAX_SIZE;
    }

    public override SCORE_TAG GetScoreTag() {
        return SCORE_TAG.SIZE;
    }

    public override string GetNameStringID() {
        return "PMOD_015";
    }

    public override ILScore GetScore() {
        return gameplay.CurrentSizeScore();
    }

    public override DefineEnum.GAMEINFO_MIS[] GetRelevantMissions() {
        return rtaMissions;
    }
}

class ILCategoryMaxObjects : ILCategory
{
    public override CATEGORY_TAG GetCategoryTag() {
        return CATEGORY_TAG.MAX_OBJECTS;
    }

    public override SCORE_TAG GetScoreTag() {
        return SCORE_TAG.MAX_COUNT;
    }

    public override string GetNameStringID() {
        return "PMOD_016";
    }

    public override ILScore GetScore() {
        return gameplay.CurrentMaxObjectsScore();
    }

    public override DefineEnum.GAMEINFO_MIS[] GetRelevantMissions() {
        return rtaMissions;
    }
}

class ILCategoryMinObjectTypes : ILCategory
{
    public override CATEGORY_TAG GetCategoryTag() {
        return CATEGORY_TAG.MIN_OBJECT_TYPES;
    }

    public override SCORE_TAG GetScoreTag() {
        return SCORE_TAG.MIN_COUNT;
    }

    public override string GetNameStringID() {
        return "PMOD_017";
    }

    public override ILScore GetScore() {
        return gameplay.CurrentMinTypesScore();
    }

    public override bool ReEnforceCompletion() {
        return true;
    }

    public override DefineEnum.GAMEINFO_MIS[] GetRelevantMissions() {
        return rtaMissions;
    }
}

public abstract class ILScore
{
    public SCORE_TAG tag;
    /// <summary>
    /// Returns a positive value when this score is better than other, negative when worse and zero
    /// on a tie. Each subclass throws ArgumentException when other has a different tag.
    /// </summary>
    public abstract int Compare(ILScore other);
    public abstract ILScore Add(ILScore other);
    public abstract override string ToString();
    public abstract string ToPrimaryString();
    public abstract string Serialize();

    protected ILScore()
    {
    }

    /// <summary>
    /// Picks the parser by tag. Malformed text, including too few comma-separated fields, is
    /// caught, logged and returned as null, as is an unhandled tag.
    /// </summary>
    public static ILScore Parse(SCORE_TAG tag, string str) {
        try {
            switch (tag) {
                case SCORE_TAG.TIME:
                    return TimeScore.Parse(str);
                case SCORE_TAG.SIZE:
                    return SizeScore.Parse(str);
                case SCORE_TAG.MIN_COUNT:
                    return CountScore.Parse(str, false);
                case SCORE_TAG.MAX_COUNT:
                    return CountScore.Parse(str, true);
                default:
                    return null;
            }
        } catch (Exception e) {
            PModDebug.DebugLog("ILScore parse error:\n" + e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Folds the scores left to right with Add. An empty sequence gives null, and a one-item
    /// sequence returns that item itself.
    /// </summary>
    public static ILScore Sum(IEnumerable<ILScore> scores) {
        ILScore result = null;
        foreach (var score in scores) {
            if (result == null) {
                result = score;
            } else {
                result = result.Add(score);
            }
        }
        return result;
    }
}

public class TimeScore : ILScore
{
    /// <summary>
    /// Raw in-game frame count, kept exact for Compare, ToString and Serialize; it is rounded down
    /// only in Add and ToPrimaryString.
    /// </summary>
    int igtFrames;

    public TimeScore(int igtFrames)
    {
        tag = SCORE_TAG.TIME;
        this.igtFrames = igtFrames;
    }

    public override int Compare(ILScore other) {
        if (other.tag != SCORE_TAG.TIME) {
            throw new ArgumentException("comparing TimeScore to non-TimeScore");
        }
        // Fewer frames gives a positive result: this 1800 against other 1830 gives 30.
        TimeScore otherTime = other as TimeScore;
        // smaller = better
        return otherTime.igtFrames - igtFrames;
    }

    /// <summary>
    /// Adds the truncated counts, so each operand loses its remainder first: 95 and 70 frames
    /// become 90 + 60 = 150. A non-TimeScore argument yields null.
    /// </summary>
    public override ILScore Add(ILScore other) {
        var otherTime = other as TimeScore;
        return otherTime == null
            ? null
            : new TimeScore(TruncatedFrames() + otherTime.TruncatedFrames());
    }

    public override string ToString() {
        return StringHelper.ConvertFramesToString(igtFrames);
    }

    public override string ToPrimaryString() {
        // trim centiseconds
        string full = StringHelper.ConvertFramesToString(TruncatedFrames());
        // Drops the last three characters of the formatted string, so the formatter's output needs
        // at least three characters.
        string trimmed = full.Substring(0, full.Length - 3);
        return trimmed;
    }

    public override string Serialize() {
        return igtFrames.ToString();
    }

    public static TimeScore Parse(string str) {
        return new TimeScore(int.Parse(str));
    }

    /// <summary>
    /// Rounds down to a multiple of 30 frames: 95 becomes 95 - 5 = 90.
    /// </summary>
    private int TruncatedFrames() {
        return igtFrames - igtFrames % 30;
    }
}

public class SizeScore : ILScore
{
    /// <summary>
    /// Best size reached; its whole-mm value is (int)(cm * 10), used by Compare and the display
    /// strings.
    /// </summary>
    float cm;
    int frames;
    /// <summary>
    /// Frame at which the whole-mm value last went up; Compare uses it to break ties.
    /// </summary>
    int lastMmFrames;

    public SizeScore(float cm, int frames, int lastMmFrames)
    {
        tag = SCORE_TAG.SIZE;
        this.cm = cm;
        this.frames = frames;
        this.lastMmFrames = lastMmFrames;
    }

    /// <summary>
    /// Ignores any size that is not larger. Going from 1.25 (12 mm) to 1.28 updates cm and frames
    /// but keeps lastMmFrames; a later 1.34 (13 mm) also moves lastMmFrames.
    /// </summary>
    public void Update(float nextCm, int nextFrames) {
        if (nextCm > cm) {
            int nextMm = (int)(nextCm * 10.0f);
            int currentMm = (int)(cm * 10.0f);
            cm = nextCm;
            frames = nextFrames;
            if (nextMm > currentMm) {
                lastMmFrames = nextFrames;
            }
        }
    }

    public override int Compare(ILScore other) {
        if (other.tag != SCORE_TAG.SIZE) {
            throw new ArgumentException("comparing SizeScore to non-SizeScore");
        }
        SizeScore otherSize = other as SizeScore;
        // Sizes are compared at whole-mm precision, so 1.25 and 1.28 tie. The score that reached
        // that mm at the smaller lastMmFrames then wins.
        int mm = (int)(cm * 10.0f);
        int otherMm = (int)(otherSize.cm * 10.0f);
        // larger = better
        return mm != otherMm
            ? mm - otherMm
            : otherSize.lastMmFrames - lastMmFrames;
    }

    /// <summary>
    /// Component-wise sum of all three fields, so the summed lastMmFrames is a total of frame
    /// counts rather than one moment in a run.
    /// </summary>
    public override ILScore Add(ILScore other) {
        var otherSize = other as SizeScore;
        return otherSize == null
            ? null
            : new SizeScore(
                    cm + otherSize.cm,
                    frames + otherSize.frames,
                    lastMmFrames + otherSize.lastMmFrames
                );
    }

    public override string ToString() {
        string sizeString = StringHelper.MmToString((int)(cm * 10.0f));
        string timeString = StringHelper.ConvertFramesToString(lastMmFrames);
        return string.Format("{0} ({1})", sizeString, timeString);
    }

    public override string ToPrimaryString() {
        return StringHelper.MmToString((int)(cm * 10.0f));
    }

    public override string Serialize() {
        // InvariantCulture keeps the decimal separator a period so it cannot clash with the comma
        // field separator; Parse reads the float the same way.
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", cm, frames, lastMmFrames);
    }

    public static SizeScore Parse(string str) {
        string[] toks = str.Split(',');
        return new SizeScore(
            float.Parse(toks[0], CultureInfo.InvariantCulture),
            int.Parse(toks[1]),
            int.Parse(toks[2])
        );
    }
}

public class CountScore : ILScore
{
    /// <summary>
    /// True keeps the highest count and tags the score MAX_COUNT; false keeps the lowest and tags
    /// it MIN_COUNT.
    /// </summary>
    bool increasing;
    int count;
    int frames;

    public CountScore(int count, int frames, bool increasing)
    {
        tag = increasing ? SCORE_TAG.MAX_COUNT : SCORE_TAG.MIN_COUNT;
        this.count = count;
        this.frames = frames;
        this.increasing = increasing;
    }

    /// <summary>
    /// Accepts only strict improvements in the chosen direction; frames records when that count was
    /// reached.
    /// </summary>
    public void Update(int nextCount, int nextFrames) {
        if ((increasing && nextCount > count)
            || (!increasing && nextCount < count)) {
            count = nextCount;
            frames = nextFrames;
        }
    }

    public override int Compare(ILScore other) {
        if (other.tag != tag) {
            throw new ArgumentException("comparing CountScore to non-CountScore");
        }
        // The sign flips for the decreasing kind, so a lower count comes out positive: decreasing,
        // 3 against 5 gives -1 * -2 = 2. Equal counts favour the smaller frames.
        CountScore otherCount = other as CountScore;
        // larger = better
        return count != otherCount.count
            ? (increasing ? 1 : -1) * (count - otherCount.count)
            : otherCount.frames - frames;
    }

    public override ILScore Add(ILScore other) {
        var otherCount = other as CountScore;
        return otherCount == null
            ? null
            : new CountScore(count + otherCount.count, frames + otherCount.frames, increasing);
    }

    public override string ToString() {
        string timeString = StringHelper.ConvertFramesToString(frames);
        return string.Format("{0} ({1})", count, timeString);
    }

    public override string ToPrimaryString() {
        return count.ToString();
    }

    /// <summary>
    /// The direction is not written out; Parse takes it from its caller, and ILScore.Parse derives
    /// it from the tag.
    /// </summary>
    public override string Serialize() {
        return string.Format("{0},{1}", count, frames);
    }

    public static CountScore Parse(string str, bool increasing) {
        string[] toks = str.Split(',');
        return new CountScore(int.Parse(toks[0]), int.Parse(toks[1]), increasing);
    }
}
