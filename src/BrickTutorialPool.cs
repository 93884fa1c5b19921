/*
 * Object pool for tutorial bricks; it only overrides the container object's name.
 */
using UnityEngine;

public class BrickTutorialPool : AbstractObjectPool
{
    protected override string GetPoolContainerObjectName()
    {
        return "BrickTutorialPool";
    }
}
