/*
 * Sends the mod's log messages to Unity's Debug.Log.
 */
using UnityEngine;

static class PModDebug
{
    public static void DebugLog(string message)
    {
        Debug.Log(message);
    }
}
