/*
 * Debug panel behaviour whose public methods serve as UI callbacks. They forward clicks to static
 * iCloudTools calls and to power-up activation on the GameManager, and they write the level
 * slider's whole-number value into GamePlayVariables. Start must have found the GameManager before
 * the power-up and PlayerPrefs-log callbacks run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuDebug : MonoBehaviour {

	//UI
	public Button back;
	public Toggle invincible;
	public Slider difficulty;
	public InputField comboChange;
	public Slider lvlSlider;
	public Text statText;
	public Text _lvlTxt;

    private GameManager _gameManager;

    // Use this for initialization
    void Start () {
        // Looks up the scene object by the exact name "GameManager"; the power-up and log
        // callbacks all depend on this reference.
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

    }

    //STATS SCREEN
    public void showStatsScreen(IDictionary<string, object> statData)
    {
        string stats = "Stats : ";
        // Appends one "key : value" line per entry in enumeration order, so {"kills": 3} yields
        // "Stats : \nkills : 3"; an empty dictionary leaves just the header.
        foreach (KeyValuePair<string, object> statEntry in statData)
        {
            stats = stats + "\n" + statEntry.Key + " : " + statEntry.Value;
        }
        statText.text = stats;
    }

    //CALLBACKS

    //ICLOUD
    
    public void OnClickTestReseau() {
        iCloudTools.TestICloudkey ();
    }
    
    public void OnClickLoadData () {
        iCloudTools.LoadData ();
    }

    public void OnClickResetPlayerPrefs () {
        iCloudTools.ResetPlayerPrefs ();
    }
    
    public void OnClickTestConnection () {
        iCloudTools.TestConnection ();
    }

    public void OnClickLogPlayerpref () {
        foreach (KeyValuePair<string, object> statEntry in _gameManager.GetComponent<ScoringModel>().statsToDictionary())
            Debug.Log(statEntry.Key + " : " + statEntry.Value);
    }

    public void OnClickTntPowerUp()
    {
        _gameManager.ActivatePowerUpEffect(PoolableObject.Types.PowerUp_TNT);
    }

    public void OnClick3WaysPowerUp()
    {
        _gameManager.ActivatePowerUpEffect(PoolableObject.Types.PowerUp_MultipleShot);
    }

    public void OnClickBulletTimePowerUp()
    {
        _gameManager.ActivatePowerUpEffect(PoolableObject.Types.PowerUp_BulletTime);
    }

    public void OnClickGuidePowerUp()
    {
        _gameManager.ActivatePowerUpEffect(PoolableObject.Types.PowerUp_Guide);
    }

	public void OnClickSetLevel()
	{
		// The int cast truncates the float slider value, so 3.7 stores 3.
		GamePlayVariables.Instance.startObjectiveDone = (int)lvlSlider.value;
	}

	public void SetLvlSliderText()
	{
		this._lvlTxt.text = ((int)lvlSlider.value).ToString();
	}
}
