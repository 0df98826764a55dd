/*
 * Plays sounds that Resources.Load finds by path, on AudioSource components added to one object
 * that Instance creates on first use and keeps across scene loads. Effects share a pool of
 * sources, and each music path keeps a source of its own. A path that loads nothing logs a warning
 * and plays nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by resource path: effects, which may overlap, and musics (narration,
/// loops), which can be stopped by their path. It lives across scenes.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_Instance;

    /// <summary>
    /// Holds one source per path for the object's whole life, so playing a path again restarts that
    /// same source instead of adding a second one.
    /// </summary>
    private Dictionary<string, AudioSource> m_Musics = new Dictionary<string, AudioSource>();
    /// <summary>
    /// Grows only when every source in it is busy, and no source is ever removed.
    /// </summary>
    private List<AudioSource> m_Effects = new List<AudioSource>();

    public static AudioManager Instance
    {
        get
        {
            // Only this getter sets m_Instance, so an AudioManager that is not made here is never
            // returned.
            if (m_Instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<AudioManager>();
            }
            return m_Instance;
        }
    }

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        AudioClip clip = Load(path);
        if (clip == null)
        {
            return;
        }
        if (delay > 0)
        {
            StartCoroutine(PlayEffectLater(clip, volume, delay));
        }
        else
        {
            PlayEffect(clip, volume);
        }
    }

    /// <summary>
    /// With stopOthers the musics that play now stop first; without it the new one plays along.
    /// </summary>
    public void PlayMusic(string path, float volume = 1f, bool loop = false, bool stopOthers = true)
    {
        AudioClip clip = Load(path);
        if (clip == null)
        {
            return;
        }
        // This also stops the source for this path, which is fine because it is played again
        // below.
        if (stopOthers)
        {
            foreach (AudioSource music in m_Musics.Values)
            {
                music.Stop();
            }
        }
        AudioSource source;
        if (!m_Musics.TryGetValue(path, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            m_Musics[path] = source;
        }
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (m_Musics.TryGetValue(path, out source))
        {
            source.Stop();
        }
    }

    private AudioClip Load(string path)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.LogWarning("AudioManager: no sound at " + path);
        }
        return clip;
    }

    private IEnumerator PlayEffectLater(AudioClip clip, float volume, float delay)
    {
        // The delay runs in scaled game time on this object's coroutine.
        yield return new WaitForSeconds(delay);
        PlayEffect(clip, volume);
    }

    private void PlayEffect(AudioClip clip, float volume)
    {
        // For example, with three sources where the second has finished, the second is reused and
        // nothing is added.
        AudioSource source = m_Effects.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            m_Effects.Add(source);
        }
        source.clip = clip;
        source.volume = volume;
        source.loop = false;
        source.Play();
    }
}
