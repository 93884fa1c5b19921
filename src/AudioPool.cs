using UnityEngine;

/// <summary>
/// Pool of sound effect objects (each with an SfxLauncher) under the container object "AudioPool".
/// </summary>
public class AudioPool : AbstractObjectPool
{
    protected override string GetPoolContainerObjectName()
    {
        return "AudioPool";
    }
}
