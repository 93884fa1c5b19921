using UnityEngine;

/// <summary>
/// The one place the pools are reached from. Each pool is set in the inspector.
/// </summary>
public class PoolManager : SingleMonoBehaviour<PoolManager>
{
    public AudioPool AudioPool;
    public FxPool FxPool;
    public ProjectilePool ProjectilePool;
    public BrickPool BrickPool;
    public BrickTutorialPool BrickTutorialPool;
    public ScoringFeedbackPool ScoringFeedbackPool;
    public SpawnableElementPool SpawnableElementPool;

    public static PoolManager Instance { get { return singleton; } }
}
