/*
 * Sources are found by a linear scan of their objects' names, and the first match wins; an unknown
 * name logs a warning and plays or fades nothing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the game's sounds, each an audio source known by its object's name.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public AudioSource[] sources;
    public AudioSource pauseMusic;

    void Awake()
    {
        Instance = this;
    }

    public void Play(string name)
    {
        AudioSource source = GetSource(name);
        if (source != null)
        {
            source.Play();
        }
    }

    public void PlayPauseMusic()
    {
        pauseMusic.Play();
    }

    public void StopPauseMusic()
    {
        pauseMusic.Stop();
    }

    public void FadeOut(string name, float seconds)
    {
        AudioSource source = GetSource(name);
        if (source != null)
        {
            StartCoroutine(FadeOutVolume(source, seconds));
        }
    }

    private IEnumerator FadeOutVolume(AudioSource source, float seconds)
    {
        float startVolume = source.volume;
        float elapsed = 0;
        // A duration of zero or less skips the loop and stops the sound at once.
        while (elapsed < seconds)
        {
            yield return null;
            elapsed += Time.deltaTime;
            // For a 2 second fade, the volume at 0.5 s is 75% of the start; Max keeps it from
            // going below zero when the last frame overshoots.
            source.volume = startVolume * Mathf.Max(0, 1 - elapsed / seconds);
        }
        source.Stop();
        // The next Play starts at the volume the scene gave it.
        source.volume = startVolume;
    }

    private AudioSource GetSource(string name)
    {
        for (int i = 0; i < sources.Length; i++)
        {
            if (sources[i].gameObject.name == name)
            {
                return sources[i];
            }
        }
        Debug.LogWarning("No sound named " + name);
        return null;
    }
}
