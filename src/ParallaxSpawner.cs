using UnityEngine;

/// <summary>
/// Drives the ParallaxLayer children of one background plane. Each layer moves with the world at
/// speedFactor times its speed; a layer that has scrolled a full layerWidth past this object is
/// put back in front of the others, so the plane never runs out.
/// </summary>
public class ParallaxSpawner : MonoBehaviour
{
    [SerializeField] private float speedFactor = 0.5f;
    [SerializeField] private float layerWidth = 20f;

    private ParallaxLayer[] _layers;

    void Awake()
    {
        _layers = GetComponentsInChildren<ParallaxLayer>();
    }

    void Update()
    {
        foreach (ParallaxLayer layer in _layers)
        {
            Vector3 position = layer.transform.position;
            if (position.x < transform.position.x - layerWidth)
            {
                position.x += layerWidth * _layers.Length;
                layer.transform.position = position;
            }
        }
    }

    public void StartLayersMovement()
    {
        foreach (ParallaxLayer layer in _layers)
        {
            layer.MovementDirection = GamePlayVariables.Instance.WorldMoveDirection;
            layer.MovementSpeed = GamePlayVariables.Instance.WorldSpeed * speedFactor;
            layer.IsAbleToMove = true;
        }
    }

    public void StopLayersMovement()
    {
        foreach (ParallaxLayer layer in _layers)
        {
            layer.IsAbleToMove = false;
        }
    }
}
