/*
 * Plays sound effects on one shared AudioSource and looping music on one AudioSource per
 * SOUND_KIND, each added to this object on first use; clips load from Resources/Sound by key. The
 * saved settings are checked only when playback starts, so turning one off does not stop a sound
 * already playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the named clips: sound effects when SE is on, looping BGM when BGM is on.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    public enum SOUND_KIND
    {
        BGM_00,
    }

    private AudioSource m_SESource;
    private readonly Dictionary<SOUND_KIND, AudioSource> m_BGMSources = new Dictionary<SOUND_KIND, AudioSource>();

    public void PlaySE(string key)
    {
        if (!SaveData.SystemSaveData.SEEnabled) { return; }
        // A new effect replaces the clip of one still playing, so effects cut each other off.
        if (m_SESource == null) { m_SESource = gameObject.AddComponent<AudioSource>(); }
        m_SESource.clip = LoadClip(key);
        m_SESource.Play();
    }

    public void PlayBGM(string key, float volume, SOUND_KIND kind)
    {
        if (!SaveData.SystemSaveData.BGEnabled) { return; }
        AudioSource source = GetBGMSource(kind);
        source.clip = LoadClip(key);
        source.volume = volume;
        source.loop = true;
        source.Play();
    }

    /// <summary>The BGM fades out over fadeTime seconds, if it is the one playing.</summary>
    public void StopBGM(string key, float fadeTime, SOUND_KIND kind)
    {
        AudioSource source = GetBGMSource(kind);
        // A source that has never played is not playing, so its empty clip is never read.
        if (source.isPlaying && source.clip.name == key)
        {
            StartCoroutine(FadeOut(source, fadeTime));
        }
    }

    public void StopAll()
    {
        foreach (var source in GetComponents<AudioSource>())
        {
            source.Stop();
        }
    }

    private IEnumerator FadeOut(AudioSource source, float fadeTime)
    {
        float volume = source.volume;
        // Linear fade: with volume 0.8 and fadeTime 2, the volume is 0.4 after 1 s; a fadeTime of
        // 0 skips the loop and stops at once. Time.deltaTime is scaled, so the fade halts while
        // timeScale is 0.
        for (float t = 0; t < fadeTime; t += Time.deltaTime)
        {
            source.volume = volume * (1 - t / fadeTime);
            yield return null;
        }
        source.Stop();
        // The starting volume is put back so the source is not left silent.
        source.volume = volume;
    }

    private AudioSource GetBGMSource(SOUND_KIND kind)
    {
        // Each kind gets one source, which is then reused.
        if (!m_BGMSources.ContainsKey(kind)) { m_BGMSources[kind] = gameObject.AddComponent<AudioSource>(); }
        return m_BGMSources[kind];
    }

    private AudioClip LoadClip(string key)
    {
        return (AudioClip)Resources.Load("Sound/" + key, typeof(AudioClip));
    }
}
