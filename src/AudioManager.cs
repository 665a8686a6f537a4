/*
 * Plays sound effects and music through a single AudioManager object, created on first use and
 * kept across scene loads. Effects share a pool of AudioSources that are reused once they finish;
 * each music path keeps its own source.
 */
using System.Collections.Generic;
using GameUtils;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    static AudioManager m_Instance;

    public static AudioManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                var go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<AudioManager>();
            }
            return m_Instance;
        }
    }

    List<AudioSource> m_Effects = new List<AudioSource>();
    Dictionary<string, AudioSource> m_Musics = new Dictionary<string, AudioSource>();

    void Awake()
    {
        // The stored "audio" setting is an int, so the master volume is either fully on or off; it
        // defaults to on.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
    }

    public AudioSource PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        var clip = Resources.Load<AudioClip>(path);
        // A delayed effect has no source yet, so the call returns null; StopAll cancels pending
        // delays by stopping coroutines.
        if (delay > 0)
        {
            StartCoroutine(Util.DelayCall(delay, () => Play(clip, volume)));
            return null;
        }
        return Play(clip, volume);
    }

    public AudioSource PlaySoundEffect(AudioClip clip)
    {
        return Play(clip, 1f);
    }

    AudioSource Play(AudioClip clip, float volume)
    {
        // Any idle source is reused and a new one is added only when all are playing, so a
        // returned source may later play another clip.
        var source = m_Effects.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            m_Effects.Add(source);
        }
        source.clip = clip;
        source.volume = volume;
        source.loop = false;
        source.Play();
        return source;
    }

    public void PlayMusic(string path, float volume = 1f, bool loop = true)
    {
        AudioSource source;
        // Replaying a path reuses its source, restarting it with the new clip, volume and loop
        // setting.
        if (!m_Musics.TryGetValue(path, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            m_Musics[path] = source;
        }
        source.clip = Resources.Load<AudioClip>(path);
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (m_Musics.TryGetValue(path, out source))
            source.Stop();
    }

    public void StopAll(bool stopMusic)
    {
        StopAllCoroutines();
        foreach (var source in m_Effects)
            source.Stop();
        if (stopMusic)
        {
            foreach (var source in m_Musics.Values)
                source.Stop();
        }
    }
}
