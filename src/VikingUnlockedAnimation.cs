/*
 * Drives an unlock reveal: Show and Hide fire Animator triggers, while EnableRightViking activates
 * one viking and plays smoke.
 */
using System.Collections.Generic;
using UnityEngine;

public class VikingUnlockedAnimation : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _vikings;

    [SerializeField]
    private ParticleSystem _smoke;

    Animator _animator;

    // Use this for initialization
    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    public void ShowUnlockViking()
    {
        _animator.SetTrigger("Show");
    }

    public void EnableRightViking()
    {
        // The shared unlock index picks the viking, so the list order must match character
        // indices, and an index outside the list throws.
        _vikings[GamePlayVariables.Instance.CharacterToUnlockIndex].SetActive(true);
        _smoke.Play();
    }

    public void HideViking()
    {
        _animator.SetTrigger("Hide");
    }
}
