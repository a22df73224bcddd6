/*
 * A single audio player that outlives scene loads, since any later copy destroys its own object in
 * Awake. Play finds a clip in _clips by name and runs it on an idle AudioSource, and Stop halts
 * each source now holding a clip of that name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    public AudioClip[] _clips;
    public List<AudioSource> _sources = new List<AudioSource>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Play(string clipName, bool loop)
    {
        AudioClip clip = null;
        // When several clips share a name, the last one wins.
        foreach (AudioClip c in _clips)
        {
            if (c.name == clipName)
            {
                clip = c;
            }
        }

        if (clip == null)
        {
            Debug.Log("AudioManager: no clip " + clipName);
            return;
        }

        AudioSource source = null;
        // The first idle source is reused, and a new one is added only when all are playing.
        foreach (AudioSource s in _sources)
        {
            if (!s.isPlaying)
            {
                source = s;
                break;
            }
        }

        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            _sources.Add(source);
        }

        source.clip = clip;
        source.loop = loop;
        source.Play();
    }

    public void Stop(string clipName)
    {
        foreach (AudioSource s in _sources)
        {
            if (s.clip != null && s.clip.name == clipName)
            {
                s.Stop();
            }
        }
    }
}
