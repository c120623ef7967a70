/*
 * Times a run against an ordered list of split conditions. Init resets the per-run arrays, and
 * AfterPhysicsTick is called once per physics tick. Each tick it checks only the next split's
 * condition; when that condition is met, the current game time is recorded and the split index
 * advances. For splits that have a comparison time, a delta text under the HUD timer is shown for
 * a limited number of ticks. The static InitTextTimeDelta must run before any split fires, because
 * OnSplit and UpdateDeltaText use the shared delta object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

class ILSplitsTimer
{
    private static GlobalWork gWork = SingletonMonoBehaviour<GlobalWork>.Instance;
    private static PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;

    /// <summary>
    /// Counts physics ticks since the delta text was last shown.
    /// </summary>
    private int deltaShownDuration = 0; // reset by OnSplit and incremented by UpdateDeltaText

    public SplitCondition[] splits;
    public GameTime[] comparisonTimes; // if numComparisons < splits.Length, we just won't show deltas past numComparisons
    public int numComparisonTimes;
    public GameTime[] currentTimes;
    /// <summary>
    /// Index of the split being waited for; it equals splits.Length once every split has fired.
    /// </summary>
    public int nextSplitIdx;

    /// <summary>
    /// Static, so every timer instance shares one delta text object.
    /// </summary>
    static GameObject deltaObj;
    static Text textTimeDelta;
    static Vector3 underTimerPosition;
    static Vector3 midscreenPosition;
    static Vector3 underSizePosition;
    private const int MAX_DELTA_FRAMES_SHOWN = 120; // once the split delta is set, it displays for 4 seconds

    public static void InitTextTimeDelta()
    {
        GameObject hudObj = gWork.manGame.hudController.gameObject;
        Transform gameTimer = hudObj.transform.Find("GameTimer");
        Text IGTText = gWork.textTimeTarget[1]; // global work IGT text

        deltaObj = new GameObject("DeltaText");
        // Parented under the HUD's GameTimer so the delta text sits with the timer.
        deltaObj.transform.parent = gameTimer;

        textTimeDelta = deltaObj.AddComponent<Text>();

        gameplay.CopyTextProps(IGTText, textTimeDelta);
        textTimeDelta.alignment = TextAnchor.MiddleRight;

        {
            var shadowComponent = deltaObj.AddComponent<Shadow>();
            shadowComponent.effectColor = new Color(0f, 0f, 0f, 1f);
            shadowComponent.effectDistance = new Vector2(2f, -4f);
        }

        underTimerPosition = new Vector3(320.2f, -1979f, IGTText.transform.position.z);
        midscreenPosition = new Vector3(280f, -2011f, IGTText.transform.position.z);
        underSizePosition = new Vector3(249f, -1982f, IGTText.transform.position.z);

        textTimeDelta.transform.position = underTimerPosition;

        // Starts hidden; it becomes visible only when a split with a comparison time fires.
        deltaObj.SetActive(false);
    }

    public void Init(SplitCondition[] splits, GameTime[] _comparisonTimes)
    {
        this.splits = splits;

        int numSplits = splits.Length;
        // Null entries mark splits not reached yet, which the splits table draws as grey
        // comparison times.
        currentTimes = new GameTime[numSplits];
        for (int i = 0; i < numSplits; i++)
            currentTimes[i] = null;

        // Sized to the split count, so _comparisonTimes must be no longer than splits or CopyTo
        // throws.
        comparisonTimes = new GameTime[numSplits];
        if (_comparisonTimes != null)
        {
            _comparisonTimes.CopyTo(comparisonTimes, 0);
            numComparisonTimes = _comparisonTimes.Length;
        }
        else
        {
            numComparisonTimes = 0;
        }

        nextSplitIdx = 0;
    }

    public void AfterPhysicsTick()
    {
        // The delta countdown keeps running after the last split, so the final delta still hides
        // on time.
        UpdateDeltaText();

        if (IsDone())
            return;

        // Only the next split is tested, so splits fire strictly in order and at most one fires
        // per tick.
        SplitCondition nextSplit = splits[nextSplitIdx];
        if (nextSplit.ConditionMet())
            OnSplit();
    }

    // After the last split has triggered, we're just not recording anymore.
    public bool IsDone()
    {
        return (nextSplitIdx >= splits.Length);
    }

    public ILSplitTimes CurrentSplitTimes()
    {
        if (splits == null)
            return null;
        else
        {
            return new ILSplitTimes(
                gameplay.CurrentILID(),
                splits.Select(s => s.id).ToArray(),
                currentTimes);
        }
    }

    void OnSplit()
    {
        currentTimes[nextSplitIdx] = gameplay.CurrentGameTime();
        ++nextSplitIdx;

        // After the increment, nextSplitIdx is the number of splits done. With 3 comparison times,
        // the 4th split (nextSplitIdx 4) shows no delta.
        if (nextSplitIdx <= numComparisonTimes)
        {
            deltaObj.SetActive(true);
            deltaShownDuration = 0;
            textTimeDelta.text = StringHelper.ConvertFramesToDelta(LastDelta());
        }
    }

    void UpdateDeltaText()
    {
        if (deltaObj.activeSelf)
        {
            deltaShownDuration++;
            // The text stays visible for ticks 1 through 120 and is hidden on the 121st.
            if (deltaShownDuration > MAX_DELTA_FRAMES_SHOWN)
                deltaObj.SetActive(false);
        }
    }

    int LastDelta()
    {
        // Compares the split just recorded with the comparison time at the same index.
        int delta = currentTimes[nextSplitIdx - 1].ControlDelta(comparisonTimes[nextSplitIdx - 1]);
        return delta;
    }
}
