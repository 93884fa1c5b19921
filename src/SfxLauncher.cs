using System.Collections;
using UnityEngine;

/// <summary>
/// On each sound prefab of the AudioPool: plays its AudioSource once, then gives the object back to
/// the pool.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SfxLauncher : MonoBehaviour
{
    /// <summary>
    /// The sound is heard only when SFX are on in the options; either way the object goes back to
    /// the pool, at the earliest on the next frame, so the caller may still place it.
    /// </summary>
    public void Play()
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        if (GamePlayVariables.Instance.SfxEnable)
        {
            audioSource.Play();
        }
        StopAllCoroutines();
        StartCoroutine(PoolWhenDone(audioSource));
    }

    IEnumerator PoolWhenDone(AudioSource audioSource)
    {
        do
        {
            yield return null;
        }
        while (audioSource.isPlaying);

        PoolManager.Instance.AudioPool.PoolObject(gameObject);
    }
}
