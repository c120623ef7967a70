/*
 * Identifies one stage and category pair. Equals and GetHashCode give value equality, so two
 * instances with the same mission and category match as dictionary keys. FromStrings parses the
 * enum member names written by ToSplitsLine and ILStat rows, with ANY as the category when none is
 * given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IL_ID
{
    public DefineEnum.GAMEINFO_MIS mission;
    public CATEGORY_TAG category;

    public IL_ID(DefineEnum.GAMEINFO_MIS mission, CATEGORY_TAG category)
    {
        this.mission = mission;
        this.category = category;
    }

    public SCORE_TAG GetScoreTag()
    {
        return ILCategory.GetCategoryScoreTag(category);
    }

    public override bool Equals(object other)
    {
        if (other == null) return false;
        if (GetType() != other.GetType()) return false;
        IL_ID otherID = (IL_ID)other;
        return ((mission == otherID.mission) && (category == otherID.category));
    }

    public override int GetHashCode()
    {
        // For example, mission 3 and category 2 hash to 302; equal IDs always produce equal
        // hashes.
        return (100 * (int)mission) + (int)category;
    }

    public static IL_ID FromSplitsLine(string line)
    {
        string[] fields = line.Split('\t');
        // A line with a single field is read with the ANY category.
        IL_ID id = (fields.Length != 1)
                    ? IL_ID.FromStrings(fields[0], fields[1])
                    : IL_ID.FromStrings(fields[0], CATEGORY_TAG.ANY.ToString());
        return id;
    }

    public static IL_ID FromStrings(string missionStr)
    {
        IL_ID id = IL_ID.FromStrings(missionStr, CATEGORY_TAG.ANY.ToString());
        return id;
    }

    public static IL_ID FromStrings(string missionStr, string categoryStr)
    {
        // Enum.Parse throws an ArgumentException for a name that is not an enum member, so a bad
        // line fails here.
        var planetInfo = (DefineEnum.GAMEINFO_MIS)Enum.Parse(typeof(DefineEnum.GAMEINFO_MIS), missionStr);
        var categoryInfo = (CATEGORY_TAG)Enum.Parse(typeof(CATEGORY_TAG), categoryStr);
        IL_ID id = new IL_ID(planetInfo, categoryInfo);
        return id;
    }

    public string ToSplitsLine()
    {
        // Produces the two-field form that FromSplitsLine reads back.
        string str = String.Format("{0}\t{1}", mission.ToString(), category.ToString());
        return str;
    }
}
