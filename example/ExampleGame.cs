// Plays the game's part (Katamari Damacy REROLL) with the stand-ins of stubs/: it builds what the
// game's screens hold for the mod and calls the mod's hooks as the game would.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class ExampleGame
{
    GlobalWork gWork = SingletonMonoBehaviour<GlobalWork>.Instance;
    PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;
    ILSplitsManager splitsManager = SingletonMonoBehaviour<ILSplitsManager>.Instance;
    ILStatsManager statsManager = SingletonMonoBehaviour<ILStatsManager>.Instance;

    public StartsMover startsMover;
    public GameObject hud;
    public List<string> deltasShown = new List<string>(); // "IGT delta", each time the HUD delta appears
    string lastDeltaShown = null;

    public ExampleGame(string saveFilePath)
    {
        PModSave save = SingletonMonoBehaviour<PModSave>.Instance;
        save.saveFilePath = saveFilePath;
        save.ReadSaveFile();

        // the overworld's planet screen
        Transform startsScreen = new GameObject("starts_screen").transform;
        startsMover = new GameObject("StartsMover").AddComponent<StartsMover>();
        startsMover._uiCommon._text_title = AddText(startsScreen, "Text_title", new Vector3(-600f, 400f, 0f));
        Transform earchUI = new GameObject("go_earchUI").transform;
        earchUI.SetParent(startsScreen);
        AddText(earchUI, "Text_L1<<", new Vector3(-700f, 300f, 0f));
        Transform moonMode = new GameObject("GO_moonMode").transform;
        moonMode.SetParent(earchUI);
        AddText(moonMode, "Text_sentaku", new Vector3(700f, -500f, 0f));
    }

    static Text AddText(Transform parent, string name, Vector3 position)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        obj.transform.position = position;
        return obj.AddComponent<Text>();
    }

    public void Overworld()
    {
        statsManager.AfterOverworldStarts();
        splitsManager.AfterOverworldStarts(startsMover);
    }

    public void Hover(DefineEnum.GAMEINFO_MIS mission)
    {
        startsMover._earchRotator._selectEarchObject = new EarchObject { missionNo = mission };
        splitsManager.OnEarchObjectEnter(startsMover._earchRotator._selectEarchObject);
    }

    public void Leave()
    {
        splitsManager.OnEarchObjectExit(startsMover._earchRotator._selectEarchObject);
    }

    public void Category()
    {
        SingletonMonoBehaviour<ILCategorySelector>.Instance.RequestCategoryChange();
    }

    // the player picks the mission on the overworld and the level loads, with a new HUD
    public void Start(DefineEnum.GAMEINFO_MIS mission, float clearCm, float startCm)
    {
        splitsManager.OnOverworldMissionSelection(mission);

        hud = new GameObject("HUD");
        gWork.manGame.hudController = hud.AddComponent<HudController>();
        Transform gameTimer = new GameObject("GameTimer").transform;
        gameTimer.SetParent(hud.transform);
        gWork.textTimeTarget[1] = AddText(gameTimer, "Text_time", new Vector3(300f, -1950f, 0f));

        gWork.playMission = mission;
        gWork.f32ClearDiameter = clearCm;
        gWork.katamariDiameter[0] = startCm;
        gWork.u32GameTime = 0;
        gWork.u8SwMainTaskClr = 0;
        gWork.u8SwMainTaskStop = 0;
        gWork.u8SwFreeze = 0;
        gWork.player[0].oujiState[5] = 0;
        gWork.dicCollectedProps[0].Clear();

        gameplay.AfterPhysicsStart();
        splitsManager.AfterPhysicsStart();
    }

    // physics ticks, IGT one frame more at each, the diameter moving evenly to toCm
    public void Roll(int frames, float toCm, bool boost)
    {
        float fromCm = gWork.katamariDiameter[0];
        for (int i = 1; i <= frames; i++)
        {
            gWork.u32GameTime++;
            gWork.katamariDiameter[0] = fromCm + (toCm - fromCm) * i / frames;
            gWork.player[0].oujiState[5] = boost ? 1 : 0;
            gWork.textTimeTarget[1].text = StringHelper.ConvertFramesToString(gWork.u32GameTime);

            gameplay.AfterPhysicsTick();
            splitsManager.AfterPhysicsTick();

            Text delta = DeltaText();
            string shown = (delta == null) ? null : delta.text;
            if (shown != null && shown != lastDeltaShown)
                deltasShown.Add(string.Format("{0} {1}", gWork.textTimeTarget[1].text, shown));
            lastDeltaShown = shown;
        }
    }

    public void Pick(int prop, int count)
    {
        gWork.dicCollectedProps[0][prop] = count;
    }

    public void Clear()
    {
        gWork.u8SwMainTaskClr = 1;
    }

    // the HUD's delta text while it shows, else null
    public Text DeltaText()
    {
        Transform delta = (hud == null) ? null : hud.transform.Find("GameTimer/DeltaText");
        return (delta == null || !delta.gameObject.activeSelf) ? null : delta.gameObject.GetComponent<Text>();
    }

    // the splits table while it shows: its title, then one row a split (split, delta, time), else null
    public List<string> SplitsTable()
    {
        Transform table = startsMover._uiCommon._text_title.transform.parent.Find("splits_table");
        if (table == null || !table.gameObject.activeSelf)
            return null;

        List<string> lines = new List<string> { table.gameObject.GetComponent<Text>().text };
        // each row's texts are made in the order split, time, delta
        for (int i = 0; i + 2 < table.childCount; i += 3)
            lines.Add(string.Join("\t", new string[] { RowText(table, i), RowText(table, i + 2), RowText(table, i + 1) }));
        return lines;
    }

    static string RowText(Transform table, int child)
    {
        return table.GetChild(child).gameObject.GetComponent<Text>().text;
    }
}
