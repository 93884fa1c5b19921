/*
 * Handles animation events for the mobile tutorial. It shows and hides the shoot and jump loop
 * hints and two modal panels, taken as the first two children of the object tagged "Modal". The
 * modal methods take an int, where 1 means visible and any other value means hidden. Showing or
 * hiding the right modal also moves the shared modal parent horizontally relative to the main
 * camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMobileAnimationEvent : MonoBehaviour {


	[SerializeField] private Button _fullButton;
	[SerializeField] private Animator _shootLoopAnimator;
	[SerializeField] private Animator _jumpLoopAnimator;

	private Animator _leftModalAnimator;
	private Animator _rightModalAnimator;
	private Transform _modalParent;

	void Start () {
		_modalParent = GameObject.FindGameObjectWithTag("Modal").transform;
		_leftModalAnimator =  _modalParent.GetChild(0).GetComponent<Animator>();
		_rightModalAnimator = _modalParent.GetChild(1).GetComponent<Animator>();
	}

	void ShowShootLoop()
	{
		_shootLoopAnimator.SetBool("visible", true);
	}
	void HideShootLoop()
	{
		_shootLoopAnimator.SetBool("visible", false);
	}

	void ShowJumpLoop()
	{
        Debug.Log("SHOW");
		_jumpLoopAnimator.SetBool("visible",true);
	}
	void HideJumpLoop()
	{
		_jumpLoopAnimator.SetBool("visible",false);
	}

	void HideAllLoop()
	{
		HideJumpLoop();
		HideShootLoop();
	}

	public void SetLeftModal(int visible)
	{
        _leftModalAnimator.SetBool("visible",visible == 1);
       
    }


    void SetRightModal(int visible)
    {
        _rightModalAnimator.SetBool("visible",visible == 1);
        // This approximates half the horizontal field of view by scaling the vertical one linearly
        // by the aspect ratio, and alpha is a third of that. With a camera at z -10, the offset is
        // 10·tan(alpha). For example, a 60° field of view at 1920×1080 gives about 0.931 rad,
        // alpha about 0.307 and an offset of about 3.17.
        float halfHorizontalFov = Mathf.Deg2Rad * Camera.main.fieldOfView / Screen.height * Screen.width / 2;
        float alpha = halfHorizontalFov * 0.33f;
        var offsetX = -Camera.main.transform.position.z / Mathf.Cos(alpha) * Mathf.Sin(alpha);
        _modalParent.transform.position = new Vector3(Camera.main.transform.position.x + offsetX, _modalParent.transform.position.y ,_modalParent.transform.position.z);

    }

    void SetBothModal(int visible) {
        SetLeftModal(visible);
        SetRightModal(visible);

    }
}
