// Stand-in for the device haptics plug-in (HapticPlugin): playing a feedback prints its type.
using System;

public static class HapticPlugin
{
    public enum Type { LIGHT, WARNING, WARNING_SMALL, STRONG_BOUNCE, SelectionChange, Error, Kill, KillFail, PerfectShot }

    public static void PrepareAndPlay(Type type) => Console.WriteLine("[Haptic] " + type);
}
