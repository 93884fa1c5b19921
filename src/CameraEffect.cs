using System.Collections;
using UnityEngine;

/// <summary>
/// Darkens the gameplay camera's background while the player is in a dark zone, and fades it back
/// to the colour it had at Awake when they leave.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraEffect : MonoBehaviour
{
    [SerializeField] private Color _darkColor = Color.black;
    [SerializeField] private float _transitionDuration = 1f;

    private Camera _camera;
    private Color _idleColor;

    void Awake()
    {
        _camera = GetComponent<Camera>();
        _idleColor = _camera.backgroundColor;
    }

    public void GotoDark()
    {
        FadeTo(_darkColor);
    }

    public void GotoIdle()
    {
        FadeTo(_idleColor);
    }

    void FadeTo(Color color)
    {
        // A new fade replaces the running one, so entering and leaving quickly never fight.
        StopAllCoroutines();
        StartCoroutine(FadeCoroutine(color));
    }

    IEnumerator FadeCoroutine(Color color)
    {
        Color start = _camera.backgroundColor;
        float t = 0f;
        while (t < _transitionDuration)
        {
            t += Time.deltaTime;
            _camera.backgroundColor = Color.Lerp(start, color, t / _transitionDuration);
            yield return 0;
        }
        _camera.backgroundColor = color;
    }
}
