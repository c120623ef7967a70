// Stand-in for Katamari Damacy REROLL's own classes: plain state, only the members that src/ and the example call.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    // Made on first use; Instance holds the object before its constructor runs.
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
                ConstructorInfo constructor = typeof(T).GetConstructor(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                constructor.Invoke(instance, null);
            }
            return instance;
        }
    }
}

public class GlobalManager : SingletonMonoBehaviour<GlobalManager>
{
}

public class GlobalWork : SingletonMonoBehaviour<GlobalWork>
{
    public DefineEnum.GAMEINFO_MIS playMission;
    public float[] katamariDiameter = new float[1]; // cm, [0] is the player's
    public float f32ClearDiameter; // cm
    public Dictionary<int, int>[] dicCollectedProps = new Dictionary<int, int>[] { new Dictionary<int, int>() };
    public PlayerWork[] player = new PlayerWork[] { new PlayerWork() };
    public int u32GameTime; // IGT frames
    public byte u8SwMainTaskClr;
    public byte u8SwMainTaskStop;
    public byte u8SwFreeze;
    public GameManager manGame = new GameManager();
    public Text[] textTimeTarget = new Text[2]; // [1] the IGT text
}

public class PlayerWork
{
    public int[] oujiState = new int[6]; // [5] > 0 while boosting
}

public class GameManager
{
    public HudController hudController;
}

public class HudController : MonoBehaviour
{
}

public class DefineEnum
{
    public enum GAMEINFO_MIS
    {
        GAMEINFO_MIS_01, GAMEINFO_MIS_02, GAMEINFO_MIS_03, GAMEINFO_MIS_04, GAMEINFO_MIS_05, GAMEINFO_MIS_06,
        GAMEINFO_MIS_07, GAMEINFO_MIS_08, GAMEINFO_MIS_09, GAMEINFO_MIS_10, GAMEINFO_MIS_11, GAMEINFO_MIS_12,
        GAMEINFO_MIS_14, GAMEINFO_MIS_15, GAMEINFO_MIS_16, GAMEINFO_MIS_17, GAMEINFO_MIS_18, GAMEINFO_MIS_19,
        GAMEINFO_MIS_21, GAMEINFO_MIS_22, GAMEINFO_MIS_23, GAMEINFO_MIS_24
    }
}

public class StartsMover : MonoBehaviour
{
    public enum STAR_KIND { }

    public EarchRotator _earchRotator = new EarchRotator();
    public StartsUICommon _uiCommon = new StartsUICommon();
}

public class EarchRotator
{
    public EarchObject _selectEarchObject;
}

public class StartsUICommon
{
    public Text _text_title;
}

public class EarchObject : MonoBehaviour
{
    public DefineEnum.GAMEINFO_MIS missionNo;
}
