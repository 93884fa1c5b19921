/*
 * Shows a group-kill result banner and returns itself to the scoring feedback pool afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupKill : MonoBehaviour
{

    [SerializeField] private Text score;
    [SerializeField] private Text groupKillTitle;
    [SerializeField] private Animator animator;

    public void SetGroupKillValue(int newScore)
    {
        // A positive score counts as a success and shows "+score". Zero or a negative score shows
        // the failure title with the score hidden. Each case plays its own haptic and pooled
        // sound.
        if(newScore > 0)
        {
            groupKillTitle.text = "GROUP KILL SUCCESS";
            score.text = "+" + newScore;
            score.gameObject.SetActive(true);
            animator.SetTrigger("Show");
            HapticPlugin.PrepareAndPlay(HapticPlugin.Type.Kill);
            GameObject sound = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_groupKill_Success , false);
            sound.GetComponent<SfxLauncher>().Play();
        }
        else
        {
            groupKillTitle.text = "GROUP KILL FAILED";
            score.gameObject.SetActive(false);
            animator.SetTrigger("Show");
            HapticPlugin.PrepareAndPlay(HapticPlugin.Type.KillFail);

            GameObject sound = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_groupKill_Fail, false);
            sound.GetComponent<SfxLauncher>().Play();
        }
    }

    /// <summary>
    /// Hands the object back to ScoringFeedbackPool for reuse instead of destroying it.
    /// </summary>
    public void PoolFeedback()
    {
        PoolManager.Instance.ScoringFeedbackPool.PoolObject(gameObject); 
    }
}
