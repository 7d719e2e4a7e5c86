/*
 * Plays named clips from Resources/Sounds through one AudioSource created on first use, so a new
 * sound cuts off the one before it. mute only blocks new plays, and after DestroyAllSounds the
 * next Play builds a fresh source.
 */
using UnityEngine;

public static class VSound
{
    public static bool mute;
    static AudioSource source;

    public static void Play(string name)
    {
        if (mute) return;
        if (!source) source = new GameObject("VSound").AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>("Sounds/" + name);
        source.Play();
    }

    public static void Tap()
    {
        Play("tap");
    }

    public static void StopAllSounds()
    {
        if (source) source.Stop();
    }

    public static void DestroyAllSounds()
    {
        if (source) Object.Destroy(source.gameObject);
        source = null;
    }
}
