/// <summary>
/// Starts or stops every ParallaxSpawner under this object together when the world starts or stops
/// moving. The spawners are collected once in Awake, so spawners added later are not included.
/// </summary>
public class ParallaxController : UnityEngine.MonoBehaviour
{
    private ParallaxSpawner[] ParallaxSpawners;

    private void Awake()
    {
        ParallaxSpawners = transform.GetComponentsInChildren<ParallaxSpawner>();
    }

    public void OnWorldMoves()
    {
        for (int i = 0; i < ParallaxSpawners.Length; i++)
        {
            ParallaxSpawners[i].StartLayersMovement();
        }
    }

    public void OnWorldStops()
    {
        foreach (ParallaxSpawner parallaxSpawner in ParallaxSpawners)
        {
            parallaxSpawner.StopLayersMovement();
        }
    }
}
