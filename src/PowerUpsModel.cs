using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The power-ups running in the run and their remaining times. A power-up lasts
/// GamePlayVariables.powerUpsDuration at its upgrade level; time runs with the game's time scale,
/// so a pause stops it.
/// </summary>
public class PowerUpsModel : MonoBehaviour
{
    /// <summary>
    /// A power-up that was not running starts.
    /// </summary>
    [HideInInspector]
    public UnityEvent<PoolableObject.Types> ActivatePowerUpEffectRequestedEvent = new UnityEvent<PoolableObject.Types>();

    /// <summary>
    /// A running power-up was collected again; its time starts over.
    /// </summary>
    [HideInInspector]
    public UnityEvent<PoolableObject.Types> OnPowerUpEffectUpdatedEvent = new UnityEvent<PoolableObject.Types>();

    /// <summary>
    /// A power-up ended (time out or ResetAll).
    /// </summary>
    [HideInInspector]
    public UnityEvent<PoolableObject.Types> OnPowerUpEffectTerminatedEvent = new UnityEvent<PoolableObject.Types>();

    private Dictionary<PoolableObject.Types, float> remainingTimes = new Dictionary<PoolableObject.Types, float>();

    public void AddPowerUp(PoolableObject.Types powerUpType)
    {
        bool alreadyRunning = remainingTimes.ContainsKey(powerUpType);
        remainingTimes[powerUpType] = GetPowerUpDurationByType(powerUpType);
        if (alreadyRunning)
        {
            OnPowerUpEffectUpdatedEvent.Invoke(powerUpType);
        }
        else
        {
            ActivatePowerUpEffectRequestedEvent.Invoke(powerUpType);
        }
    }

    /// <summary>
    /// The full duration of this power-up at its current upgrade level (bullet time has its own
    /// level). Levels past the end of the list use its last duration.
    /// </summary>
    public float GetPowerUpDurationByType(PoolableObject.Types powerUpType)
    {
        GamePlayVariables variables = GamePlayVariables.Instance;
        int level;
        switch (powerUpType)
        {
            case PoolableObject.Types.PowerUp_TNT:
                level = variables.TntLvl;
                break;
            case PoolableObject.Types.PowerUp_Guide:
                level = variables.GuideLvl;
                break;
            case PoolableObject.Types.PowerUp_MultipleShot:
                level = variables.MultipleLvl;
                break;
            default:
                level = variables.bulletTimeLvl;
                break;
        }
        return variables.powerUpsDuration[Mathf.Min(level, variables.powerUpsDuration.Length - 1)];
    }

    /// <summary>
    /// Ends every running power-up, each with its terminated event.
    /// </summary>
    public void ResetAll()
    {
        List<PoolableObject.Types> running = new List<PoolableObject.Types>(remainingTimes.Keys);
        remainingTimes.Clear();
        foreach (PoolableObject.Types powerUpType in running)
        {
            OnPowerUpEffectTerminatedEvent.Invoke(powerUpType);
        }
    }

    void Update()
    {
        List<PoolableObject.Types> running = new List<PoolableObject.Types>(remainingTimes.Keys);
        foreach (PoolableObject.Types powerUpType in running)
        {
            remainingTimes[powerUpType] -= Time.deltaTime;
            if (remainingTimes[powerUpType] <= 0)
            {
                remainingTimes.Remove(powerUpType);
                OnPowerUpEffectTerminatedEvent.Invoke(powerUpType);
            }
        }
    }
}
