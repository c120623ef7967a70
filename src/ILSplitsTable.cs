/*
 * Builds and redraws a splits table on the stage-select screen. LoadSplits turns a comparison set
 * (oldTimes) and an optional current run (newTimes) into three string columns. CreateTableEntries
 * then throws away any previous table object and rebuilds it through InitTableObject, which
 * measures its layout from existing UI elements next to the planet title text. Nothing is drawn
 * until AfterOverworldStarts has supplied a StartsMover. Before that, LoadSplits only stores the
 * times and ShowNoSplits returns at once. LoadedILID reports which stage and category the table
 * refers to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class ILSplitsTable
{
    static PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;
    static ILSplitConditions splitConditions = SingletonMonoBehaviour<ILSplitConditions>.Instance;

    // Need oldTimes to get level IDs (and lengths of runs) when showing blank splits.
    ILSplitTimes oldTimes = null;
    /// <summary>
    /// Times from the run just played; an entry is null for a split that was not reached.
    /// </summary>
    ILSplitTimes newTimes = null;

    /// <summary>
    /// Stays null until AfterOverworldStarts, and every drawing path checks it first because
    /// InitTableObject reads UI through it.
    /// </summary>
    StartsMover startsMover = null;
    Text _planetNameText;
    GameObject tableObj = null;
    Text titleText;

    /// <summary>
    /// These layout values are recomputed on each InitTableObject from current UI positions, so
    /// they are only valid after a table has been built.
    /// </summary>
    Vector3 TITLE_POS;
    Vector3 TABLE_START_POS;
    float ROW_HEIGHT;
    Dictionary<TABLE_COLUMN, float> COL_XPOS;

    enum TABLE_COLUMN
    {
        SPLIT_ID,
        DELTA,
        TIME
    }

    public void AfterOverworldStarts(StartsMover startsMover)
    {
        this.startsMover = startsMover;
    }

    public void ShowNoSplits(IL_ID id, bool canSplitsExist)
    {
        if (startsMover == null)
            return;

        // Shows a one-row table with the message in the ID column and blank time and delta
        // columns.
        string[] noEntries = new string[] { StringHelper.GetLocalString(canSplitsExist ? "PMOD_007" : "PMOD_008") };
        string[] emptyArray = new string[] { "" };
        CreateTableEntries(noEntries, emptyArray, emptyArray);

        // The title is set after CreateTableEntries because the rebuild creates a new titleText
        // whose text starts empty.
        titleText.text = StringHelper.GetLocalILIDName(id);
    }

    public void LoadSplits(IL_ID id, ILSplitTimes newTimes, ILSplitTimes oldTimes)
    {
        // Both time sets are stored before the startsMover check, so LoadedILID can report them
        // even when the table cannot be drawn yet.
        this.newTimes = newTimes;
        this.oldTimes = oldTimes;

        if (startsMover == null)
            return;

        if (!splitConditions.SplitsExist(id))
            ShowNoSplits(id, false);
        else if (oldTimes == null)
            ShowNoSplits(id, true);
        else
        {
            // The row count comes from oldTimes, and newTimes.times is indexed with the same i, so
            // both arrays are expected to line up split for split.
            int numSplits = oldTimes.splitIds.Length;

            string[] ids = new string[numSplits];
            string[] times = new string[numSplits];
            string[] deltas = new string[numSplits];

            for (int i = 0; i < numSplits; i++)
            {
                ids[i] = oldTimes.splitIds[i];

                // A split the new run reached shows its time and its control-frame delta against
                // the comparison time at the same index.
                if (newTimes != null && newTimes.times[i] != null)
                {
                    GameTime newGameTime = newTimes.times[i];
                    times[i] = newGameTime.IGTString();
                    deltas[i] = StringHelper.ConvertFramesToDelta(newGameTime.ControlDelta(oldTimes.times[i]));

                    // When the run has a DQ time earlier than this split's time, the time is shown
                    // in red with a "(DQ)" suffix.
                    if (newTimes.dqTime != null && newTimes.dqTime.IsBefore(newGameTime))
                        times[i] = StringHelper.AddColor("red", string.Format("{0} (DQ)", times[i]));
                }
                else
                {
                    // A split not reached by the new run shows the comparison time in grey, with
                    // "--" as its delta.
                    times[i] = StringHelper.AddColor("grey", oldTimes.times[i].IGTString());
                    deltas[i] = StringHelper.AddColor("grey", "--");
                }
            }

            CreateTableEntries(ids, times, deltas);

            titleText.text = StringHelper.GetLocalILIDName(oldTimes.id);
            // The title gets a red, parenthesised localized marker whenever the new run carries a
            // DQ time.
            if (newTimes != null && newTimes.dqTime != null)
                titleText.text += StringHelper.AddColor("red", string.Format(" ({0})", StringHelper.GetLocalString("PMOD_011")));
        }
    }

    /// <summary>
    /// Tries oldTimes first, then newTimes, then the planet currently selected on the stage screen
    /// combined with the current category; returns null if none of these is available.
    /// </summary>
    public IL_ID LoadedILID()
    {
        if (oldTimes != null)
            return oldTimes.id;
        else if (newTimes != null)
            return newTimes.id;
        else if (startsMover != null)
        {
            EarchObject planet = startsMover._earchRotator._selectEarchObject;
            if (planet != null)
                return new IL_ID(planet.missionNo, gameplay.CurrentCategoryTag());
        }
        return null;
    }

    public bool GetVisibility()
    {
        return tableObj != null && tableObj.activeSelf;
    }

    public void SetVisibility(bool visibility)
    {
        if (tableObj != null)
            tableObj.SetActive(visibility);
    }

    /// <summary>
    /// Requires startsMover to be set. Creates the table object as a sibling under the same parent
    /// as the planet title text.
    /// </summary>
    void InitTableObject()
    {
        _planetNameText = startsMover._uiCommon._text_title;
        Transform startsScreenTransform = _planetNameText.gameObject.transform.parent;

        tableObj = new GameObject("splits_table");
        tableObj.transform.SetParent(startsScreenTransform);

        titleText = tableObj.AddComponent<Text>();
        gameplay.CopyTextProps(_planetNameText, titleText);
        titleText.alignment = TextAnchor.MiddleLeft;

        // The title's x comes from a left-side label, and its y and z come from the planet title.
        TITLE_POS = new Vector3(
            startsScreenTransform.Find("go_earchUI/Text_L1<<").transform.position.x,
            _planetNameText.transform.position.y,
            _planetNameText.transform.position.z);
        titleText.transform.position = TITLE_POS;

        Vector3 rightEdge = startsScreenTransform.Find("go_earchUI/GO_moonMode/Text_sentaku").transform.position;

        float topY = TITLE_POS.y;
        float leftX = TITLE_POS.x;
        float rightX = rightEdge.x;
        float bottomY = rightEdge.y;
        // Pulls the right edge in to 88% of the width; for example, leftX 100 and rightX 600 give
        // 100 + 500 * 0.88 = 540.
        rightX = leftX + (rightX - leftX) * 0.88f;

        // For example, topY 900 and bottomY 600 give a row height of 10.
        ROW_HEIGHT = (topY - bottomY) / 30; // split into 30 rows
        // The table's start sits one row below the title.
        TABLE_START_POS = new Vector3(TITLE_POS.x, TITLE_POS.y - ROW_HEIGHT, TITLE_POS.z);

        // The ID column sits at leftX, while DELTA and TIME add one third and two thirds of rightX
        // to leftX; with leftX 100 and rightX 540 they land at 280 and 460.
        COL_XPOS =
            new Dictionary<TABLE_COLUMN, float>()
            {
                {TABLE_COLUMN.SPLIT_ID, leftX},
                {TABLE_COLUMN.DELTA, leftX + (rightX * 1f/3f)},
                {TABLE_COLUMN.TIME, leftX + (rightX * 2f/3f)}
            };

        titleText.text = "";
    }

    Vector3 EntryTextPosition(TABLE_COLUMN col, int row)
    {
        // Row 0 is placed one row below TABLE_START_POS, which puts it two rows below the title.
        Vector3 v = new Vector3(COL_XPOS[col], TABLE_START_POS.y - (row + 1) * ROW_HEIGHT, TABLE_START_POS.z);
        return v;
    }

    GameObject CreateEntryText(TABLE_COLUMN col, int row, string value)
    {
        GameObject newTimeObj = new GameObject();
        newTimeObj.transform.SetParent(tableObj.transform);

        Text newTimeText = newTimeObj.AddComponent<Text>();
        // Copies font and scale from the title; the copied position is then replaced, and the font
        // size is fixed at 25.
        gameplay.CopyTextProps(titleText, newTimeText);
        newTimeText.transform.position = EntryTextPosition(col, row);
        newTimeText.fontSize = 25;

        newTimeText.text = value;

        return newTimeObj;
    }

    void CreateTableEntries(string[] ids, string[] times, string[] deltas)
    {
        int numEntries = ids.Length;

        // The previous table is destroyed on every rebuild so rows from an earlier load do not
        // pile up.
        if (tableObj != null)
            UnityEngine.Object.Destroy(tableObj);

        InitTableObject();

        for (int i = 0; i < numEntries; i++)
        {
            CreateEntryText(TABLE_COLUMN.SPLIT_ID, i, ids[i]);
            CreateEntryText(TABLE_COLUMN.TIME, i, times[i]);
            // When deltas is null the delta column is left out entirely.
            if (deltas != null)
                CreateEntryText(TABLE_COLUMN.DELTA, i, deltas[i]);
        }
    }
}
