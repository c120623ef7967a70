/*
 * Converts frame counts at 30 per second into time, delta and playtime strings and back, formats
 * sizes given in mm, and looks up the mod's fixed display strings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

static class StringHelper
{
    private const int FPS = 30;

    private static Dictionary<string, string> LOCAL_STRINGS =
        new Dictionary<string, string>
        {
            { "PMOD_002", "clears" },
            { "PMOD_003", "attempts" },
            { "PMOD_004", "played" },
            { "PMOD_007", "No splits saved yet" },
            { "PMOD_008", "No splits for this IL" },
            { "PMOD_009", "Any%" },
            { "PMOD_010", "No Boost" },
            { "PMOD_011", "DQ" },
            { "PMOD_014", "No PB" },
            { "PMOD_015", "Max Size" },
            { "PMOD_016", "Max Objects" },
            { "PMOD_017", "Min Object Types" },
        };

    public static string GetLocalString(string id)
    {
        // An id missing from the table throws KeyNotFoundException.
        return LOCAL_STRINGS[id];
    }

    public static string GetLocalMissionName(DefineEnum.GAMEINFO_MIS mission)
    {
        // rtaMissions is Make a Star 1-9 and Make the Moon, in the game's order
        int missionPos = Array.IndexOf(ILCategory.rtaMissions, mission);
        // A mission outside rtaMissions falls back to its enum name.
        if (missionPos < 0)
            return mission.ToString();
        // Positions 0 to 8 give Make a Star 1 to 9, and position 9 gives Make the Moon.
        return (missionPos < 9) ? "Make a Star " + (missionPos + 1) : "Make the Moon";
    }

    public static string GetLocalCategoryName(CATEGORY_TAG category)
    {
        return GetLocalString(ILCategory.GetCategoryInstance(category).GetNameStringID());
    }

    public static string GetLocalILIDName(IL_ID id)
    {
        return String.Format("{0} - {1}", GetLocalMissionName(id.mission), GetLocalCategoryName(id.category));
    }

    // m:ss.cc
    public static string ConvertFramesToString(int frames)
    {
        int seconds = frames / FPS;
        // For example, 1845 frames is 61 seconds and 15 leftover frames, giving "1:01.50".
        return String.Format("{0}:{1:00}.{2:00}", seconds / 60, seconds % 60, Centiseconds(frames));
    }

    public static int ConvertStringToFrames(string str)
    {
        Match match = Regex.Match(str, @"^(\d+):(\d\d)\.(\d\d)$");
        if (!match.Success)
            throw new FormatException(String.Format("not a time: \"{0}\"", str));

        int seconds = int.Parse(match.Groups[1].Value) * 60 + int.Parse(match.Groups[2].Value);
        int centiseconds = int.Parse(match.Groups[3].Value);
        // Rounding up picks the smallest frame count whose centiseconds equal the text's:
        // "0:00.50" gives (1500+99)/100 = 15 frames, and 15 frames shows as .50 again, so frames
        // survive a round trip.
        return seconds * FPS + (centiseconds * FPS + 99) / 100; // inverse of Centiseconds
    }

    // + behind, - ahead
    public static string ConvertFramesToDelta(int frames)
    {
        int absFrames = Math.Abs(frames);
        // The sign comes from frames and the digits from its absolute value, so -45 gives "-1.50"
        // and 0 gives "+0.00".
        return String.Format("{0}{1}.{2:00}", (frames < 0) ? "-" : "+", absFrames / FPS, Centiseconds(absFrames));
    }

    // h:mm:ss
    public static string ConvertFramesToPlaytimeString(int frames)
    {
        int seconds = frames / FPS;
        // For example, 108000 frames is 3600 seconds, giving "1:00:00".
        return String.Format("{0}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    public static string MmToString(int mm)
    {
        string cmString = String.Format("{0}cm{1}mm", mm / 10 % 100, mm % 10);
        // For example, 12345 mm gives "34cm5mm" as the cm part, and since it is at least 1000,
        // "12m34cm5mm".
        return (mm >= 1000) ? String.Format("{0}m{1}", mm / 1000, cmString) : cmString;
    }

    public static string AddColor(string color, string text)
    {
        // Wraps the text in a rich-text color tag.
        return String.Format("<color={0}>{1}</color>", color, text);
    }

    private static int Centiseconds(int frames)
    {
        // Truncates, so 7 frames gives 700/30 = 23 centiseconds.
        return (frames % FPS) * 100 / FPS;
    }
}
