using UnityEngine;

/// <summary>
/// Flames on the character that grow with the combo multiplier: flameEffects[0] plays at
/// multiplier 2, the next one at 3 and so on, the last staying for any higher multiplier. At 1
/// none plays.
/// </summary>
public class ComboEffectOnPlayer : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] flameEffects;

    public void ChangeFlameEffect(int multiplier)
    {
        int level = Mathf.Min(multiplier - 2, flameEffects.Length - 1);
        for (int i = 0; i < flameEffects.Length; i++)
        {
            if (i == level)
            {
                flameEffects[i].Play();
            }
            else
            {
                flameEffects[i].Stop();
            }
        }
    }
}
