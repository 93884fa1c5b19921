/*
 * Drives the shared mesh UI animator from button state callbacks; the animator is found by the
 * MeshUI tag on first use and cached.
 */
using UnityEngine;

public class ShopButton : MonoBehaviour {
    Animator _meshUIAnimator;
    public Animator MeshUIAnimator
    {
        get
        {
            if (_meshUIAnimator == null)
            {
                _meshUIAnimator = GameObject.FindGameObjectWithTag("MeshUI").GetComponent<Animator>();
            }
            return _meshUIAnimator;
        }
    }

    public void SetNormal()
    {
        // Each setter first clears a pending Disabled trigger so it cannot fire after the new
        // state; SetDisabled does the same, leaving only one queued.
        MeshUIAnimator.ResetTrigger("Disabled");
        MeshUIAnimator.SetTrigger("Normal");
    }

    public void SetHighlighted()
    {
        MeshUIAnimator.ResetTrigger("Disabled");
        MeshUIAnimator.SetTrigger("Highlighted");
    }

    public void SetPressed()
    {
        MeshUIAnimator.ResetTrigger("Disabled");
        MeshUIAnimator.SetTrigger("Pressed");
    }

    public void SetDisabled()
    {
        MeshUIAnimator.ResetTrigger("Disabled");
        MeshUIAnimator.SetTrigger("Disabled");
    }

    public void SetClicked()
    {
        MeshUIAnimator.ResetTrigger("Disabled");
        MeshUIAnimator.SetTrigger("Clicked");
    }
}
