using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// On each button or toggle of a ScrollOnSelectMenu list: when selected, it gives the list its
/// index so the list scrolls to it. The list sets index in its Start.
/// </summary>
public class ButtonScrollOnSelected : MonoBehaviour, ISelectHandler
{
    [HideInInspector]
    public int index;

    public void OnSelect(BaseEventData eventData)
    {
        ScrollOnSelectMenu scrollMenu = GetComponentInParent<ScrollOnSelectMenu>();
        Button button = GetComponent<Button>();
        if (button != null)
            scrollMenu.SetNewTarget(index, button);
        else
            scrollMenu.SetNewTarget(index, GetComponent<Toggle>());
    }
}
