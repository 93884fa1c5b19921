/*
 * Keeps the list of selectable characters. Awake numbers each entry and copies its unlock
 * threshold from GamePlayVariables.ObjToUnlocks by list position, so the list and that array must
 * stay in the same order. UnlockCharacters then unlocks every character whose threshold is met and
 * decides whether there is anything to choose between. The other methods pass a call on to each
 * entry or read the current selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CharacterSelect : MonoBehaviour
{
    [HideInInspector]
	public int objectiveCountTarget = 9999;
	[HideInInspector]
	public bool characterSelectionAvaliable = false;
	public List<CharacterSelectable> characters;

	void Awake()
    {
		for (int i = 0; i < characters.Count; i++)
        {
            characters[i].index = i;
            // A threshold of -1 marks a character that objective counts alone never unlock, and
            // UnlockCharacters skips such characters.
            characters[i].updateNeededToUnlock = GamePlayVariables.Instance.ObjToUnlocks[i] == -1;
            characters[i].objectiveNeededToUnlock = GamePlayVariables.Instance.ObjToUnlocks[i];
		}
	}

	public void Init()
	{
	}

	public void UnselectAll()
	{
		foreach(CharacterSelectable chara in characters)
        {
        	chara.UnSelectCharacter();
		}
	}

	public void OnGameStart()
	{
		foreach(CharacterSelectable chara in characters)
        {
			if(!chara.Selected)
            {
				chara.DisableCharacterGroup();
			}
			else
			{
				chara.HideCursor();
			}
			chara.DisableButton();
		}
	}

	public void UnlockCharacters(int objDoneCount)
	{
		// The counter starts at 1 and grows by one for each character unlocked in this call, so
		// two unlocks leave it at 3.
		GamePlayVariables.Instance.CharacterToUnlockIndex = 1; 
		for (int i = 0; i < characters.Count; i++)
        {
			if (characters[i].objectiveNeededToUnlock <= objDoneCount && characters[i].locked && !characters[i].updateNeededToUnlock)
            {
				characters[i].Unlock();
				GamePlayVariables.Instance.CharacterToUnlockIndex += 1;
			}
			else if (objectiveCountTarget == 9999 && characters[i].locked && !characters[i].updateNeededToUnlock)
            {
				// This records the threshold of the first still-locked character seen while the
				// target still holds its 9999 sentinel; once a value is set, later calls leave it
				// alone.
				objectiveCountTarget = characters[i].objectiveNeededToUnlock;
			}
		}
		int unlockedCount = 0;
		foreach(CharacterSelectable chara in characters)
        {
			if (!chara.locked)
				unlockedCount += 1;
		}
		// With fewer than two characters unlocked there is nothing to choose between, so the first
		// entry is marked as the only playable one.
		if (unlockedCount >= 2)
			characterSelectionAvaliable = true;
        else
        {
            characters[0].SetOnlyPlayableCharacter();
        }
	}
    /// <summary>
    /// This chains the character buttons vertically: up goes to the next index and down to the
    /// previous one. Entry 0 goes down to startButton and the last entry has no up target. It reads
    /// characters[1], so it needs at least two characters.
    /// </summary>
    public void SetVikingbuttonsNaviguation(Button shopButton, Button startButton)
    {
        Navigation navig;
        navig = characters[0].vikingButton.navigation;
        navig.mode = Navigation.Mode.Explicit;
        navig.selectOnUp = characters[1].vikingButton;
        navig.selectOnDown = startButton;
        characters[0].vikingButton.navigation = navig;
        for (int i = 1; i < characters.Count; i++)
        {
            navig = characters[i].vikingButton.navigation;
            navig.mode = Navigation.Mode.Explicit;
            navig.selectOnDown = characters[i - 1].vikingButton;
            if(i < characters.Count - 1)
                navig.selectOnUp = characters[i + 1].vikingButton;
            characters[i].vikingButton.navigation = navig;
        }
    }

	public void InitCharacterSelect()
	{
		foreach(CharacterSelectable chara in characters)
        {
			chara.Init();
		}
	}
	public int GetCharacterSelectedIndex()
	{
		for (int i = 0; i < characters.Count; i++)
        {
			if (characters[i].Selected)
				return characters[i].index;
		}
		// The method returns 0 when no character is selected.
		return 0;
	}
}
