/*
 * Drives one objective entry in the UI. Init attaches an ObjectiveData and the animator, SetUIText
 * fills the Text children, and the trigger methods play appear, result, hide, reset and done
 * animations. ObjectiveData holds a numeric goal of one type, and SetCurrentAndSetIfDone copies
 * the matching counter, marks the goal done once it reaches the target, and saves done in
 * PlayerPrefs under the ObjectivesManager prefix plus the index. ObjectiveHidden raises the hide
 * event that ObjectivesManager counts. Init must run before the animation methods, since it
 * fetches the animator.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Objective : MonoBehaviour
{
    [HideInInspector]
    public bool alreadyDisplayedInUI = false;

    Text _text;
    Text _subText;

    public ObjectiveData data;

    Animator _animator;

    [HideInInspector]
    public UnityEvent OnObjectiveStrikedEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnObjectiveInGameHideEvent = new UnityEvent();
    public enum ObjectiveType
    {
        Kills,
        Headshots,
        AnySpecialShots,
        Meters,
        Combos,
        JumpShots,
        QuickShots,
        BackShots,
        CloseShots,
        LongShots,
        GroupKills,
        Update
    }

    public class ObjectiveData
    {
        public float target;
        public int current;
        public ObjectiveType type;
        [HideInInspector]
        public bool done;
        [HideInInspector]
        public int index;
        /// <summary>
        /// done defaults to false, and current has no parameter, so it starts at 0.
        /// </summary>
        public ObjectiveData(float newTarget, ObjectiveType newType, int newIndex, bool done = false)
        {
            this.target = newTarget;
            this.type = newType;
            this.index = newIndex;
            this.done = done;
        }

        /// <summary>
        /// done is carried over, so an objective already completed stays completed in the copy.
        /// </summary>
        public ObjectiveData Copy()
        {
            // The copy's current starts at 0.
            return new ObjectiveData(this.target, this.type, this.index, done);
        }

        public void SetCurrentAndSetIfDone(int kills, int heads, int specials, int distance, int combo, int jump, int quick, int reverse, int close, int longs, int group)
        {
            // The Update type falls to default and leaves current unchanged, so it can only become
            // done if current already reaches the target.
            switch (this.type)
            {
                case ObjectiveType.Kills:
                    this.current = kills;
                    break;
                case ObjectiveType.Headshots:
                    this.current = heads;
                    break;
                case ObjectiveType.AnySpecialShots:
                    this.current = specials;
                    break;
                case ObjectiveType.Meters:
                    this.current = distance;
                    break;
                case ObjectiveType.Combos:
                    this.current = combo;
                    break;
                case ObjectiveType.JumpShots:
                    this.current = jump;
                    break;
                case ObjectiveType.QuickShots:
                    this.current = quick;
                    break;
                case ObjectiveType.BackShots:
                    this.current = reverse;
                    break;
                case ObjectiveType.CloseShots:
                    this.current = close;
                    break;
                case ObjectiveType.LongShots:
                    this.current = longs;
                    break;
                case ObjectiveType.GroupKills:
                    this.current = group;
                    break;
                default:
                    break;
            }

            // The target is a float compared against an int, so 10 kills against a target of 10
            // sets done. Nothing here clears done, so a later lower count keeps it.
            if (this.current >= this.target)
                done = true;

            // The save runs on every call while done is true; index 3 writes key "Objective3" with
            // value 1.
            if (done)
                PlayerPrefs.SetInt(ObjectivesManager.PLAYER_PREF_OBJ_PREFIX + index, 1);
        }

        public string ProgressionString()
        {
            // Current 4 and target 10 give "(4/10)".
            return "(" + current.ToString() + "/" + target.ToString() + ")";
        }
    }

    public void Init(ObjectiveData data)
    {
        this.data = data;
        _animator = GetComponent<Animator>();
    }
    public void SetUIText(bool addProgression)
    {
        // Children named "Text" and optionally "SubText" are looked up on each call, and the main
        // text needs a TranslationByKey component in both branches.
        _text = transform.Find("Text").GetComponent<Text>();
        Transform subTransform = transform.Find("SubText");
        if (subTransform != null)
            _subText = subTransform.GetComponent<Text>();
        if (data != null)
        {
            if (data.type != ObjectiveType.Update)
            {
                _text.GetComponent<TranslationByKey>().enabled = false;
                // Target 10 with JumpShots gives "10JumpShots", and the regex puts a space before
                // each capital letter, giving "10 Jump Shots".
                string key = data.target + data.type.ToString();
                _text.text = Regex.Replace(key, "[A-Z]", " $0");
                if (addProgression)
                    _text.text += " " + data.ProgressionString();

                if (_subText != null)
                    _subText.text = string.Empty;
            }
            else
            {
                // Update-type objectives take their text from the translation component instead of
                // the target and type.
                _text.GetComponent<TranslationByKey>().enabled = true;
                _text.GetComponent<TranslationByKey>().ReloadString();

                if (_subText != null)
                {
                    _subText.GetComponent<TranslationByKey>().enabled = false;
                    _subText.GetComponent<TranslationByKey>().ReloadString();
                }
            }
        }
        else
        {
            // A slot without data hides itself, which happens when a slot was never given an
            // objective.
            gameObject.SetActive(false);
        }
    }

    public string GetLabelDone()
    {
        // Target 10 with Kills gives "10 Kills Done", while GetLabel gives "10_Kills".
        return data.target + " " + data.type.ToString() + " Done";
    }

    public string GetLabel()
    {
        return data.target + "_" + data.type.ToString();
    }

    public void LaunchAppearAnimation()
    {
        SetUIText(false);
        _animator.SetTrigger("Appear");
    }

    public void ShowInResult()
    {
        SetUIText(false);
        _animator.SetTrigger("Result");
    }

    public void HideInResult()
    {
        _animator.SetTrigger("Hide");
    }
    public void Reset()
    {
        // Clearing a pending Appear keeps it from firing after the reset.
        _animator.ResetTrigger("Appear");
        _animator.SetTrigger("Reset");
    }

    public void SetInPause()
    {
        _animator.SetBool("inPause", true);
    }

    public void CheckIfStrike()
    {
        if (data.done)
            _animator.SetTrigger("Done");
    }

    public void ObjectiveStriked()
    {
        OnObjectiveStrikedEvent.Invoke();
    }
    /// <summary>
    /// ObjectivesManager listens to this event and deactivates its own object after three hide
    /// calls.
    /// </summary>
    public void ObjectiveHidden()
    {
        OnObjectiveInGameHideEvent.Invoke();
    }

}
