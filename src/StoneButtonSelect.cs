/*
 * When UI selection reaches this object, it tells the CharacterSelectable found on it or a parent
 * at Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StoneButtonSelect : MonoBehaviour, ISelectHandler
{

    private CharacterSelectable _characterSelectable;


    void Start()
    {
        _characterSelectable = GetComponentInParent<CharacterSelectable>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        _characterSelectable.SetNewSelection();
    }

}
