// Stand-in for the Wwise sound engine, which can't be had here: it plays nothing, and prints each event
// posted with the name of the object it is posted on.
using UnityEngine;

public static class AkSoundEngine
{
    public static void PostEvent(string eventName, GameObject gameObject)
    {
        Debug.Log("AkSoundEngine: " + eventName + " on " + gameObject?.name);
    }
}
