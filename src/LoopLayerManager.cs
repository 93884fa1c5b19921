/*
 * Crossfades looping music layers held as AudioSources on this object, so that only the selected
 * layer plays at full volume, and swaps them all for a child object's dark-zone source while
 * inside a dark zone. Setting CurrentMusicLayer stores the index and, outside a dark zone,
 * restarts the fades. EnterDarkZone fades every layer out and the dark-zone source in, and
 * QuitDarkZone reverses that. Each fade runs as a coroutine, so every transition first stops all
 * running ones. Start must run before any transition because it collects the sources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoopLayerManager : MonoBehaviour
{
    AudioSource[] _musicLayers;
    AudioSource _currentLayerSrc;
    AudioSource _darkZoneAudioSource;
    public AudioSource _ambiantMusic;

    /// <summary>
    /// Inside a dark zone the setter only records the index, and that layer becomes audible when
    /// QuitDarkZone calls ChangeLayerLoop.
    /// </summary>
    public int CurrentMusicLayer
    {
        get { return _currentLayerIndex; }
        set
        {
            _currentLayerIndex = value;
            if (!_inDarkZone)
                ChangeLayerLoop();
        }
    }

    int _currentLayerIndex;
    bool _inDarkZone = false;

    float littleGap = 0.05f;

    void Start()
    {
        _musicLayers = GetComponents<AudioSource>();
        _currentLayerSrc = _musicLayers[_currentLayerIndex];
        _darkZoneAudioSource = transform.GetChild(0).GetComponent<AudioSource>();
    }

    public void ChangeLayerLoop()
    {
        // Stopping first keeps an older fade that is still running from pushing the same source
        // the other way.
        StopAllCoroutines();

        for (int i = 0; i < _musicLayers.Length; i++)
        {
            if (i != _currentLayerIndex)
                StartCoroutine(FadeOutCoroutine(_musicLayers[i]));
            else
                StartCoroutine(FadeInCoroutine(_musicLayers[i]));
        }
    }

    public void EnterDarkZone()
    {
        _inDarkZone = true;

        StopAllCoroutines();

        for (int i = 0; i < _musicLayers.Length; i++)
        {
            StartCoroutine(FadeOutCoroutine(_musicLayers[i]));
        }

        StartCoroutine(FadeInCoroutine(_darkZoneAudioSource));

    }

    public void QuitDarkZone()
    {
        _inDarkZone = false;
        // This must come before the dark-zone fade-out, because ChangeLayerLoop stops all
        // coroutines and would cancel that fade-out if it had already started.
        ChangeLayerLoop();
        StartCoroutine(FadeOutCoroutine(_darkZoneAudioSource));
    }

    IEnumerator FadeInCoroutine(AudioSource src)
    {
        // Each frame adds deltaTime / fadeSpeed, so a full fade from 0 to 1 takes about fadeSpeed
        // seconds, for example about 1.9 s when fadeSpeed is 2. The loop stops within littleGap of
        // 1 and then snaps to exactly 1.
        while (src.volume < 1 - littleGap)
        {
            src.volume += Time.deltaTime / GamePlayVariables.Instance.fadeSpeed;
            yield return 0;
        }
        src.volume = 1f;
    }

    IEnumerator FadeOutCoroutine(AudioSource src)
    {
        while (src.volume > littleGap)
        {
            src.volume -= Time.deltaTime / GamePlayVariables.Instance.fadeSpeed;
            yield return 0;
        }
        src.volume = 0;

    }

    public void changeMusicPitch(float value)
    {
        // Only sources on this object are changed, so the child dark-zone source keeps its pitch.
        AudioSource[] sources = GetComponents<AudioSource>();

        foreach(AudioSource source in sources)
        {
            source.pitch = value;
        }
    }

}
