// Stand-in for the phone's haptics plug-in (IOSNative): prints and counts each request.
using UnityEngine;

public enum HapticFeedbackTypes
{
    LIGHT
}

public static class IOSNative
{
    public static int requests;

    public static void StartHapticFeedback(HapticFeedbackTypes type)
    {
        requests++;
        Host.Print("[haptic] " + type);
    }
}
