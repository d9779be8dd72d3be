/*
 * Holds a mute flag read once from the saved settings and mirrors it as listener volume 0 or 1;
 * Mute toggles it.
 */
using UnityEngine;

public static class SoundManager
{
    private static bool muted = AppState.Instance.settings.mute;

    static SoundManager()
    {
        AudioListener.volume = muted ? 0f : 1f;
    }

    public static void Mute()
    {
        muted = !muted;
        AudioListener.volume = muted ? 0f : 1f;
    }

    public static bool IsMuted()
    {
        return muted;
    }
}
