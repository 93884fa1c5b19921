using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A character of the title menu's selection: its index, lock state and what unlocks it, its stone
/// button and selection cursor. The selected character is kept in
/// GamePlayVariables.lastPlayerCharacterIndex (it survives the scene reloads) and is the one
/// GameManager plays: selecting it hands its controller to
/// GameManager.ChangeCurrentCharacterController. A locked character shows its lock with the
/// objective count it needs (none when it needs an update of the game) and cannot be selected.
/// </summary>
public class CharacterSelectable : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent OnSelectionChangedEvent = new UnityEvent();

    [HideInInspector]
    public int index;
    [HideInInspector]
    public bool locked = true;
    [HideInInspector]
    public int objectiveNeededToUnlock;
    [HideInInspector]
    public bool updateNeededToUnlock;

    public Button vikingButton;

    [SerializeField]
    private GameObject selectionCursor;
    [SerializeField]
    private GameObject lockGroup;
    [SerializeField]
    private Text objectiveNeededText;

    public bool Selected { get; private set; }

    /// <summary>
    /// Called once the unlocks are known: the kept choice is selected again.
    /// </summary>
    public void Init()
    {
        if (!locked && index == GamePlayVariables.Instance.lastPlayerCharacterIndex)
        {
            Select();
        }
        else
        {
            UnSelectCharacter();
        }
    }

    public void Lock()
    {
        locked = true;
        lockGroup.SetActive(true);
        objectiveNeededText.gameObject.SetActive(!updateNeededToUnlock);
        objectiveNeededText.text = objectiveNeededToUnlock.ToString();
    }

    public void Unlock()
    {
        locked = false;
        lockGroup.SetActive(false);
    }

    /// <summary>
    /// With a single unlocked character there is no choice: this one is played.
    /// </summary>
    public void SetOnlyPlayableCharacter()
    {
        GamePlayVariables.Instance.lastPlayerCharacterIndex = index;
    }

    /// <summary>
    /// The stone button was selected in the menu.
    /// </summary>
    public void SetNewSelection()
    {
        if (locked || Selected)
        {
            return;
        }
        FindObjectOfType<CharacterSelect>().UnselectAll();
        Select();
    }

    public void UnSelectCharacter()
    {
        selectionCursor.SetActive(false);
        if (Selected)
        {
            Selected = false;
            OnSelectionChangedEvent.Invoke();
        }
    }

    public void HideCursor()
    {
        selectionCursor.SetActive(false);
    }

    public void DisableButton()
    {
        vikingButton.interactable = false;
    }

    /// <summary>
    /// A character not chosen leaves the scene when the run starts.
    /// </summary>
    public void DisableCharacterGroup()
    {
        gameObject.SetActive(false);
    }

    void Select()
    {
        Selected = true;
        selectionCursor.SetActive(true);
        GamePlayVariables.Instance.lastPlayerCharacterIndex = index;
        GameManager.singleton.ChangeCurrentCharacterController(GetComponent<ArcherCharacterStateController>());
        OnSelectionChangedEvent.Invoke();
    }
}
