/*
 * Plays the scene's sounds and music through two AudioSources added in Awake: a looping one for
 * music and one for one-shot sounds. Awake also makes this the static instance and refills
 * soundNames from clips in order. A name's index in soundNames is therefore its clip's index, and
 * the name overloads just look that index up. Sound can be switched off, while music is only
 * muted.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound and music player of the scene; clips are found by name through soundNames.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer instance;
    public static List<string> soundNames = new List<string>();

    public AudioClip[] clips;

    AudioSource musicSource;
    AudioSource soundSource;
    bool soundOn = true;

    void Awake()
    {
        instance = this;
        soundNames = new List<string>();
        for (int i = 0, len = clips.Length; i < len; i++)
        {
            soundNames.Add(clips[i].name);
        }
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.playOnAwake = false;
        musicSource.loop = true;
        soundSource = gameObject.AddComponent<AudioSource>();
        soundSource.playOnAwake = false;
    }

    public void playSound(string soundName)
    {
        // An unknown name gives index -1, which the range check turns into no sound. With
        // duplicate names, the first clip plays.
        playSound(soundNames.IndexOf(soundName));
    }

    public void playSound(int index)
    {
        if (soundOn && index >= 0 && index < clips.Length)
        {
            soundSource.PlayOneShot(clips[index]);
        }
    }

    public void playMusic(string musicName)
    {
        playMusic(soundNames.IndexOf(musicName));
    }

    /// <summary>
    /// Music is not gated by any on/off flag. A muted music source keeps playing silently, so it is
    /// heard again once unmuted.
    /// </summary>
    public void playMusic(int index)
    {
        if (index >= 0 && index < clips.Length)
        {
            musicSource.clip = clips[index];
            musicSource.Play();
        }
    }

    public void updateMusicState(bool on)
    {
        musicSource.mute = !on;
    }

    public void updateSoundState(bool on)
    {
        soundOn = on;
        soundSource.mute = !on;
    }

    public void setMusicVolume(float volume)
    {
        musicSource.volume = volume;
    }

    public void setSoundVolume(float volume)
    {
        soundSource.volume = volume;
    }

    /// <summary>
    /// Makes a fully 3D source at the parent's origin, named after the clip. It plays at once only
    /// when play is asked for and sound is on.
    /// </summary>
    public AudioSource createSoundSource(Transform parent, float maxDistance, float volume, AudioClip clip, bool loop, bool play)
    {
        GameObject obj = new GameObject(clip.name);
        obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        AudioSource source = obj.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.spatialBlend = 1;
        source.maxDistance = maxDistance;
        source.volume = volume;
        source.clip = clip;
        source.loop = loop;
        if (play && soundOn)
        {
            source.Play();
        }
        return source;
    }
}
