/*
 * Tags an object with one of five inspector-chosen layer names: grounds or platforms 01 to 04.
 */
using UnityEngine;

public class ColliderSortingLayer : MonoBehaviour
{
    public layerName sortingLayer;

    public enum layerName
    {
        Grounds,
        Platform01,
        Platform02,
        Platform03,
        Platform04
    }
}
