/*
 * Plays Resources clips through one GameObject kept across scene loads, adding an AudioSource for
 * each path on first use and reusing it later; PlaySound does nothing while sound is off, and
 * StopSound only stops a source already made.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sound clips kept in Resources, one AudioSource per clip path, unless sound is switched off.
/// </summary>
public class SoundManager
{
    private static GameObject holder;
    private static Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();

    public static void PlaySound(string _path)
    {
        if (!SettingHelper.SOUND.ENABLE)
            return;

        if (holder == null)
        {
            holder = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(holder);
            // A destroyed holder compares equal to null in Unity and its sources went with it, so
            // the stale cache is emptied.
            sources.Clear();
        }

        AudioSource source;
        if (!sources.TryGetValue(_path, out source))
        {
            source = holder.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(_path);
            sources[_path] = source;
        }
        // A second call for the same path restarts that clip on its source rather than layering
        // another copy.
        source.Play();
    }

    public static void StopSound(string _path)
    {
        AudioSource source;
        if (holder != null && sources.TryGetValue(_path, out source))
            source.Stop();
    }
}
