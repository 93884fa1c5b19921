/*
 * Tints the score text and the trajectory prediction dots toward the dark-zone or default colour.
 * The colour changes gradually over a fixed duration, and each dot keeps its own alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HudColorManager : MonoBehaviour
{
    [SerializeField] private Transform _trajContainer;
    private float transitionDuration = 2f;

    [Header("HUD elements")]
    [SerializeField] private Text _score;

    private List<SpriteRenderer> _predictionDots = new List<SpriteRenderer>();

    private void Start()
    {
        // Collects the renderers of the grandchildren of _trajContainer, one level down from each
        // child, and starts them at the default colour.
        for(int i = 0; i < _trajContainer.transform.childCount; i++)
        {
            foreach (Transform item in _trajContainer.GetChild(i).transform)
            {
                _predictionDots.Add(item.GetComponent<SpriteRenderer>());
                item.GetComponent<SpriteRenderer>().color = GamePlayVariables.Instance.defaultColor;
            }

        }
    }

    public void ChangeHudColor(bool isInDarkZone)
    {
        Color color;

		if(isInDarkZone){
			color = GamePlayVariables.Instance.darkZoneColor;
		}else{
			color = GamePlayVariables.Instance.defaultColor;
		}

        // Stopping the running coroutines first keeps two transitions from fighting over the same
        // colours.
        StopAllCoroutines();
        StartCoroutine(ColorCoroutine(color));
    }

    IEnumerator ColorCoroutine(Color color)
    {
        float t = transitionDuration;

        Color newCol;
        while (t > 0)
        {
            t -= Time.deltaTime;

            // Eases by a fraction of the remaining gap each frame. At 60 fps the factor is about
            // 0.025, so the colour is still short of the target when the 2 s run out.
            _score.color = Color.Lerp(_score.color, color, Time.deltaTime * 1.5f);

            foreach (SpriteRenderer item in _predictionDots)
            {
                newCol = new Color(color.r, color.g, color.b, item.color.a);
                item.color = Color.Lerp(item.color, newCol, Time.deltaTime * 1.5f);
            }

            yield return 0;

        }

        // The final snap makes the target colour exact once the duration has elapsed.
        _score.color = color;
        foreach (SpriteRenderer item in _predictionDots)
        {
            newCol = new Color(color.r, color.g, color.b, item.color.a);
            item.color = newCol;
        }
    }
} 
