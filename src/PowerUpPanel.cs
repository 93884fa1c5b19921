using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One panel per power-up, each with a text for its remaining seconds. A panel shows while its
/// power-up runs and hides itself when its time is out.
/// </summary>
public class PowerUpPanel : MonoBehaviour
{
	public enum PowerUpTypes
	{
		BulletTime,
		MultipleShot,
		Tnt,
		Guide
	}

	/// <summary>
	/// Indexed by PowerUpTypes, like _timeTexts.
	/// </summary>
	[SerializeField]
	GameObject[] _panels;

	[SerializeField]
	Text[] _timeTexts;

	float[] _remainingTimes = new float[4];

	/// <summary>
	/// Shows the panel of this power-up; Update counts its time down.
	/// </summary>
	public void UpdatePowerUpPanel(PowerUpTypes type, float remainingTime)
	{
		_remainingTimes[(int)type] = remainingTime;
		_panels[(int)type].SetActive(remainingTime > 0);
	}

	public void HideAllPowerUp()
	{
		for (int i = 0; i < _panels.Length; i++)
		{
			_remainingTimes[i] = 0;
			_panels[i].SetActive(false);
		}
	}

	void Update()
	{
		for (int i = 0; i < _panels.Length; i++)
		{
			if (_remainingTimes[i] > 0)
			{
				_remainingTimes[i] -= Time.deltaTime;
				_timeTexts[i].text = Mathf.CeilToInt(_remainingTimes[i]).ToString();
				if (_remainingTimes[i] <= 0)
				{
					_panels[i].SetActive(false);
				}
			}
		}
	}
}
