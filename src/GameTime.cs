/*
 * Holds one moment of a run as three frame counts: in-game time, current pause frames and frames
 * under katamari control. It is stored as a comma-separated triple, and comparisons and deltas use
 * only the control frames.
 */
using System;

class GameTime
{
    public int igtFrames;
    public int igtCurrentPauseFrames;
    public int katamariControlFrames;

    public GameTime(int igtFrames, int igtCurrentPauseFrames, int katamariControlFrames)
    {
        this.igtFrames = igtFrames;
        this.igtCurrentPauseFrames = igtCurrentPauseFrames;
        this.katamariControlFrames = katamariControlFrames;
    }

    public string IGTString()
    {
        return StringHelper.ConvertFramesToString(igtFrames);
    }

    // positive = this run is behind the other
    public int ControlDelta(GameTime other)
    {
        // For example, 100 control frames here against 90 in the other run gives +10.
        return katamariControlFrames - other.katamariControlFrames;
    }

    public bool IsBefore(GameTime other)
    {
        return katamariControlFrames < other.katamariControlFrames;
    }

    public override string ToString()
    {
        return String.Format("{0},{1},{2}", igtFrames, igtCurrentPauseFrames, katamariControlFrames);
    }

    public static GameTime Parse(string str)
    {
        string[] toks = str.Split(',');
        // This is the inverse of ToString: "900,0,850" gives 900, 0 and 850, and fewer than three
        // fields throws.
        return new GameTime(int.Parse(toks[0]), int.Parse(toks[1]), int.Parse(toks[2]));
    }
}
