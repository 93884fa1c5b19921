using UnityEngine;

/// <summary>
/// Pool of the HUD's scoring feedbacks under the container object "ScoringFeedbackPool".
/// </summary>
public class ScoringFeedbackPool : AbstractObjectPool
{
    protected override string GetPoolContainerObjectName()
    {
        return "ScoringFeedbackPool";
    }
}
