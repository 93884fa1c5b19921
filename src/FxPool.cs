/*
 * Object pool for effects; it only names its container FxPool.
 */
using UnityEngine;

public class FxPool : AbstractObjectPool
{
    protected override string GetPoolContainerObjectName()
    {
        return "FxPool";
    }
}
