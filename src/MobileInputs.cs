/*
 * Splits the screen between a shot area for drag input and a tap area for an action button, and
 * exposes their state as read-only properties and events. Setting Invert or splittingRatio
 * re-anchors both areas at once. The ratio is the shot area's share of the width.
 */
using UnityEngine;
using UnityEngine.Events;


public class MobileInputs : MonoBehaviour
{
	[SerializeField] MobileJoyPad.ShotArea _shotArea;
	[SerializeField] MobileJoyPad.TapArea _tapArea;

	bool _inverted = false;
	float _splittingRatio = 0.7f;
	public bool Invert
	{
		set
		{
			_inverted = value;
			resizeZones();
		}
	}

	public float splittingRatio
	{
		set
		{
			// The value is clamped to 0..1 so the anchors stay inside the parent; 1.4 becomes 1,
			// and -0.2 becomes 0.
			_splittingRatio = Mathf.Max(0, Mathf.Min(1, value));
			resizeZones();
		}
	}


	public bool IsMoving { get { return _shotArea.Moved; } }
	public Vector2 Axis { get { return _shotArea.axis; } }
	public Vector2 StartPos { get { return _shotArea.StartPos; } }
	public Vector2 LastPos { get { return _shotArea.LastPos; } }
	public Vector2 StartTapPos { get { return _tapArea.StartPos; } }

	public UnityEvent OnActionKeyPressed { get { return _tapArea.onPress; } }
	public UnityEvent OnActionKeyReleased { get { return _tapArea.onRelease; } }
	public bool ActionKey { get { return _tapArea.pressed; } }



	/// <summary>
	/// With a ratio of 0.7 and no inversion, the shot area spans x 0 to 0.7 and the tap area spans
	/// 0.7 to 1. When inverted, the tap area takes 0 to 0.3 and the shot area takes 0.3 to 1.
	/// </summary>
	void resizeZones()
	{
		if (_inverted)
		{
			_tapArea.rectTransform.anchorMin = new Vector2(0, 0);
			_tapArea.rectTransform.anchorMax = new Vector2(1 - _splittingRatio, 1);
			_shotArea.rectTransform.anchorMin = new Vector2(1 - _splittingRatio, 0);
			_shotArea.rectTransform.anchorMax = new Vector2(1, 1);
		}
		else
		{
			_tapArea.rectTransform.anchorMin = new Vector2(_splittingRatio, 0);
			_tapArea.rectTransform.anchorMax = new Vector2(1, 1);
			_shotArea.rectTransform.anchorMin = new Vector2(0, 0);
			_shotArea.rectTransform.anchorMax = new Vector2(_splittingRatio, 1);
		}
	}
}
