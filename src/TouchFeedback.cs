/*
 * Draws touch guides on its own canvas. While a drag is under way, it puts a dot at the drag start
 * and an arrow pointing against the drag; a jump marker appears on request. Start turns screen
 * pixels into canvas reference units through per-axis ratios and scales the markers by the scale
 * factor of the "MenuUI" canvas. Update reads InputManager's drag state every frame while active.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchFeedback : MonoBehaviour
{
    [SerializeField]
    bool _active = false;
    [SerializeField]
    RectTransform _triParent;
    [SerializeField]
    RectTransform _dot;
    [SerializeField]
    RectTransform _arrowParent;
    [SerializeField]
    RectTransform _arrow;
    [SerializeField]
    RectTransform _dotJump;
    [SerializeField]
    Animator _animator;
    [SerializeField]
    Canvas _canvas;

    Animator _jumpAnimator;

    float _ratioX, _ratioY, _scaleFactor;

    void Start()
    {
        _animator.SetBool("show", _active);
        _canvas.enabled = _active;

        // With a reference width of 1080 on a 2160-pixel screen the ratio is 0.5, so a touch at x
        // 400 lands at 200.
        _ratioX = GetComponent<CanvasScaler>().referenceResolution.x / Screen.width;
        _ratioY = GetComponent<CanvasScaler>().referenceResolution.y / Screen.height;

        // Requires an active object named "MenuUI" that has a Canvas.
        _scaleFactor = GameObject.Find("MenuUI").GetComponent<Canvas>().scaleFactor;

        _dot.localScale = new Vector3(_dot.localScale.x * _scaleFactor, _dot.localScale.y * _scaleFactor, _dot.localScale.z * _scaleFactor);
        _dotJump.localScale = new Vector3(_dotJump.localScale.x * _scaleFactor, _dotJump.localScale.y * _scaleFactor, 1f);
        _arrow.sizeDelta = new Vector2(_arrow.sizeDelta.x, _arrow.sizeDelta.y * _scaleFactor);
        // The arrow's z offset is kept and scaled, and Update later uses it to shorten the arrow
        // length.
        _arrow.anchoredPosition3D = new Vector3(0, 0, _arrow.anchoredPosition3D.z * _scaleFactor);

        _jumpAnimator = _dotJump.GetComponent<Animator>();
    }


    void Update()
    {
        if (_active)
        {
            _animator.SetBool("show", InputManager.IsMoving);

            if (InputManager.IsMoving)
            {               
                // Screen pixels are scaled by the ratios into the canvas's reference units.
                _dot.anchoredPosition = Vector2.Scale(InputManager.StartPosRaw, new Vector2(_ratioX, _ratioY));
                _arrowParent.anchoredPosition = _dot.anchoredPosition;
                // Negated so the arrow points opposite to the drag.
                Vector2 arrowDir = -Vector2.Scale(InputManager.AxisRaw, new Vector2(_ratioX, _ratioY));
                _arrowParent.rotation = Quaternion.LookRotation(arrowDir, Vector3.up);

                // The length follows the scaled drag distance, shortened by half the z offset.
                _arrow.sizeDelta = new Vector2(arrowDir.magnitude - (_arrow.anchoredPosition3D.z * 0.5f), _arrow.sizeDelta.y);
            }
        }
    }



    public void SetActive(bool active)
    {
        // Turning off clears the show flag; turning on leaves the flag for Update to set from the
        // drag state.
        if (!active)
            _animator.SetBool("show", false);
        _active = active;
        this.gameObject.SetActive(active);
        _canvas.enabled = active;
    }



    public void ShowTouchFeedback(Vector2 pos)
    {
        // Uses the same pixel-to-reference conversion as the drag dot.
        _dotJump.anchoredPosition = Vector2.Scale(pos, new Vector2(_ratioX, _ratioY));
        _jumpAnimator.SetTrigger("Show");
    }
}
