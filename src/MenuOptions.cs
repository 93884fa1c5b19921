/*
 * Persistent options screen kept as a single static instance across scene loads. Awake hides the
 * iCloud, clear-data and haptic controls, copies the GamePlayVariables settings into the toggles,
 * and deactivates the object. ShowMenu reactivates it, plays the Show trigger, raises canvas
 * sorting to 200 and re-syncs the toggles. Each toggle callback writes its state back into
 * GamePlayVariables, and the audio and input settings are also pushed to the AudioMixer and
 * InputManager. Escape in Update closes the open popup or, failing that, the menu.
 */
#region

using System;
using PaperPlaneTools;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#endregion

public class MenuOptions : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances destroy their own GameObject.
    /// </summary>
    public static MenuOptions Instance;
    private Animator _optionsAnimator;
    [SerializeField]
    private AudioMixer _audioMixer;

    [SerializeField]
    private Toggle _musicToggle;

    [SerializeField]
    private Toggle _sfxToggle;

    [SerializeField]
    private Toggle _tutorialToggle;

    [SerializeField]
    private Toggle _iCloudToggle;

    [SerializeField]
    private Toggle _hapticToggle;

    [SerializeField]
    private Toggle _invertTapAreaToggle;

    [SerializeField]
    private Toggle _invertShootDirectionToggle;

    [SerializeField]
    private Toggle _displayShootHelperToggle;
    [SerializeField]
    private Button _clearData;
    [SerializeField]
    private Button _rateButton;
    [SerializeField]
    private Button _restoreButton;
    [SerializeField]
    private Button _backButton;

    [SerializeField]
    private Animator _confirmPopUpAnimator;
    [SerializeField]
    private Animator _infoPopUpAnimator;

    [SerializeField]
    private Button _yesButton;
    [SerializeField]
    private Text _infoPopUpText;
    [SerializeField]
    private Button _okButton;

    private Canvas _canvas;

    [HideInInspector]
    public UnityEngine.Events.UnityEvent LaunchBackToMainMenuEvent = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// Resolves the Animator lazily on first read and caches it in _optionsAnimator.
    /// </summary>
    private Animator OptionsAnimator
    {
        get
        {
            if (this._optionsAnimator == null)
            {
                this._optionsAnimator = this.GetComponent<Animator>();
            }
            return this._optionsAnimator;
        }
    }

	private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }

        // These three controls are hidden here and are not reactivated anywhere in this class.
        _iCloudToggle.gameObject.SetActive(false);
        _clearData.gameObject.SetActive(false);
        _hapticToggle.gameObject.SetActive(false);

        this._canvas = this.GetComponent<Canvas>();

        SetToggles();

        // The menu starts hidden, so Start runs only on the first ShowMenu, because Unity calls
        // Start once the object is first active.
        this.gameObject.SetActive(false);
    }

    public void OnClickBackButton()
    {
        OptionsAnimator.SetTrigger("Hide");
        // Drops the canvas back to sorting order 0 so it no longer draws above other canvases, as
        // it does at 200.
        _canvas.sortingOrder = 0;
    }

    public void ShowMenu()
    {
        this.gameObject.SetActive(true);
        OptionsAnimator.SetTrigger("Show");
        this._canvas.sortingOrder = 200;
        // Re-reading the settings on each show picks up values changed since Awake.
        this.SetToggles();
    }
	

    private void SetToggles()
    {
        // The tutorial toggle reads on when the tutorial is unseen or a forced display is set; for
        // example, seen=true with forced=false gives off.
        if (!GamePlayVariables.Instance.TutorialAlreadySeen || GamePlayVariables.Instance.ForceTutorialDisplay)
        {
            _tutorialToggle.isOn = true;
        }
        else
        {
            _tutorialToggle.isOn = false;
        }

        _musicToggle.isOn = GamePlayVariables.Instance.MusicEnable;
        _sfxToggle.isOn = GamePlayVariables.Instance.SfxEnable;

        _iCloudToggle.isOn = GamePlayVariables.Instance.ICloudSyncEnable;
        _hapticToggle.isOn = GamePlayVariables.Instance.HapticEnable;
        _invertTapAreaToggle.isOn = GamePlayVariables.Instance.InverTapArea;
        _invertShootDirectionToggle.isOn = GamePlayVariables.Instance.InvertShootDirection;
        _displayShootHelperToggle.isOn = GamePlayVariables.Instance.ShootHelperEnable;
    }

    /// <summary>
    /// Im animator
    /// </summary>
    public void LaunchMenuAnimationEvent()
    {
		// Forwards the animation's cue to the listeners on LaunchBackToMainMenuEvent.
		LaunchBackToMainMenuEvent.Invoke();
    }

    #region gameplay options

    public void OnClickMusic()
    {
        // The mixer gain changes immediately; the GamePlayVariables flag is what SetToggles reads
        // back on the next show.
        SetVolume("musicVol", _musicToggle.isOn);
        GamePlayVariables.Instance.MusicEnable = _musicToggle.isOn;
    }

    public void OnClickSFX()
    {
        SetVolume("sfxVol", _sfxToggle.isOn);
        GamePlayVariables.Instance.SfxEnable = _sfxToggle.isOn;
    }

    public void OnClickTutorial()
    {
        GamePlayVariables.Instance.ForceTutorialDisplay = _tutorialToggle.isOn;
    }

    public void OnToggleInverTapAreas()
    {
        // The static InputManager flag applies the change at once, while the GamePlayVariables
        // copy feeds SetToggles.
        InputManager.InvertTapArea = _invertTapAreaToggle.isOn;
        GamePlayVariables.Instance.InverTapArea = _invertTapAreaToggle.isOn;
    }

    public void OnToggleInverShootDirection()
    {
        InputManager.InvertShootDirection = _invertShootDirectionToggle.isOn;
        GamePlayVariables.Instance.InvertShootDirection = _invertShootDirectionToggle.isOn;
    }

    public void OnToggleDisplyShootHelper()
    {
        GamePlayVariables.Instance.ShootHelperEnable = _displayShootHelperToggle.isOn;
    }

    public void OnCLickRateThisGame()
    {
        // Each localized string is trimmed before it is passed, and the last argument is null.
        RateBox.Instance.ForceShow(LanguageManager.Instance.GetTextValue("RateboxTitle").Trim(),
            LanguageManager.Instance.GetTextValue("RateboxMessage").Trim(),
            LanguageManager.Instance.GetTextValue("RateboxButtonRate").Trim(),
            LanguageManager.Instance.GetTextValue("RateboxButtonPostpone").Trim(),
            null);
    }
    #endregion


	#region icloud

	public void OnClickClearData()
	{
		// Only shows the confirmation popup; the data is reset later in ConfirmClearData.
		_confirmPopUpAnimator.gameObject.SetActive(true);
	}

	
	public void ConfirmClearData()
    {
        // Resets first, then plays the Hide trigger on the confirmation popup.
        iCloudTools.ResetPlayerPrefs();
		_confirmPopUpAnimator.SetTrigger("Hide");
    }

	public void OnClickOk()
	{
		_infoPopUpAnimator.SetTrigger("Hide");
	}

	public void OnClickRestorePurchase()
	{
		// Fills the info popup with the localized RestoreSuccess text before activating it;
		// OnClickOk later hides it.
		_infoPopUpText.text = LanguageManager.Instance.GetTextValue("RestoreSuccess");
		_infoPopUpAnimator.gameObject.SetActive(true);
	}

    public void OnClickICloundSync()
    {
        GamePlayVariables.Instance.ICloudSyncEnable = _iCloudToggle.isOn;
    }

    public void OnClickHaptic()
    {
        GamePlayVariables.Instance.HapticEnable = _hapticToggle.isOn;
    }
    #endregion

    private void SetVolume(string parameterName, bool active)
    {
        // -80 dB is the AudioMixer floor, so off means silent rather than merely quiet; 0 dB
        // leaves the group at unity gain. The parameter name must match an exposed mixer parameter.
        float value = -80f;
        if (active)
        {
            value = 0f;
        }
        this._audioMixer.SetFloat(parameterName, value);
    }
    

    public void SelectFirstButton()
    {
    }

    public void SelectYesButton()
    {
    }

	public void SelectOkButton()
	{
	}

    public void DesableGameObject()
    {
        // Deactivates the menu; ShowMenu is what reactivates it.
        this.gameObject.SetActive(false);
    }

   


    /// <summary>
    /// The confirmation check runs on its own, so with both popups active a single Escape press
    /// hides the confirmation and also runs OnClickOk.
    /// </summary>
    private void Update()
    {
        //raccourci clavier
        if (_yesButton.interactable && _yesButton.gameObject.activeInHierarchy)
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                _confirmPopUpAnimator.SetTrigger("Hide");
            }
        }
        // The info popup takes precedence: the back button answers Escape only when the OK button
        // is not both interactable and active.
        if (_okButton.interactable && _okButton.gameObject.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnClickOk();
            }
        }else if (_backButton.interactable && _backButton.gameObject.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnClickBackButton();
            }
        }
    }

	private void Start()
	{
		// Runs on first activation, so the rate and restore buttons stay hidden from the first
		// display on.
		_rateButton.gameObject.SetActive(false);
		_restoreButton.gameObject.SetActive(false);
	}
}
