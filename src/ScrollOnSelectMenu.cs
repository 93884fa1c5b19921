/*
 * Keeps a vertical list of buttons and toggles navigable and scrolled into view. Start numbers
 * each child through its ButtonScrollOnSelected component and wires its navigation. SetNewTarget
 * then shifts the list to show the given row and remembers which control was last highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollOnSelectMenu : MonoBehaviour
{
    [SerializeField]
    float minHeight;
    [SerializeField]
    float maxHeight;
    [SerializeField]
    Button backButton;

    RectTransform scrollObject;
    Vector2 targetPos;
    float targetHeight;
    float buttonHeight;
    Button lastButtonHighlighted = null;
    Toggle lastToggleHighlighted = null;

    void Start () {
        scrollObject = GetComponent<RectTransform>();
        targetPos = Vector2.zero;

        // Each child must carry ButtonScrollOnSelected and either a Button or a Toggle. Right goes
        // to the previous child and left to the next, with the back button at both ends; up always
        // returns to the back button.
        for (int i=0; i<this.transform.childCount; i++){
            this.transform.GetChild(i).GetComponent<ButtonScrollOnSelected>().index = i;

            Navigation newNav;
            if (this.transform.GetChild(i).GetComponent<Button>() != null)
                newNav = this.transform.GetChild(i).GetComponent<Button>().navigation;
            else
                newNav = this.transform.GetChild(i).GetComponent<Toggle>().navigation;

            if (i == 0)
            {
                newNav.selectOnRight = backButton;
            } else
            {
                if (this.transform.GetChild(i - 1).GetComponent<Button>() != null)
                    newNav.selectOnRight = this.transform.GetChild(i - 1).GetComponent<Button>();
                else
                    newNav.selectOnRight = this.transform.GetChild(i - 1).GetComponent<Toggle>();
            }

            if (i == (this.transform.childCount - 1))
            {
                newNav.selectOnLeft = backButton;
            }
            else if (this.transform.GetChild(i + 1).GetComponent<Button>() != null)
                newNav.selectOnLeft = this.transform.GetChild(i + 1).GetComponent<Button>();
            else
                newNav.selectOnLeft = this.transform.GetChild(i + 1).GetComponent<Toggle>();

            newNav.selectOnUp = backButton;

            if (this.transform.GetChild(i).GetComponent<Button>() != null)
                this.transform.GetChild(i).GetComponent<Button>().navigation = newNav;
            else
                this.transform.GetChild(i).GetComponent<Toggle>().navigation = newNav;
        }

        // Row height comes from the first child alone, so rows are treated as equal and the list
        // must not be empty.
        buttonHeight = this.transform.GetChild(0).GetComponent<LayoutElement>().preferredHeight;
    }

    public void SetNewTarget(int index, Button button)
    {
        lastButtonHighlighted = button;
        lastToggleHighlighted = null;
        // Example with rows of 100, minHeight 150 and maxHeight 400: index 1 gives 100 and snaps
        // to 0, index 2 gives 200, and index 5 gives 500, capped at 400. The position is set at
        // once, without easing.
        targetHeight = index * buttonHeight;

        if(targetHeight < minHeight)
        {
            targetHeight = 0;
        } else if (targetHeight > maxHeight)
        {
            targetHeight = maxHeight;
        }
        targetPos = new Vector2(0, targetHeight);
        scrollObject.anchoredPosition = targetPos;
    }

    /// <summary>
    /// Same as the Button overload, but records a toggle and clears the button.
    /// </summary>
    public void SetNewTarget(int index, Toggle toggle)
    {
        lastToggleHighlighted = toggle;
        lastButtonHighlighted = null;
        targetHeight = index * buttonHeight;

        if (targetHeight < minHeight)
        {
            targetHeight = 0;
        }
        else if (targetHeight > maxHeight)
        {
            targetHeight = maxHeight;
        }
        targetPos = new Vector2(0, targetHeight);
        scrollObject.anchoredPosition = targetPos;
    }

    public void HighlightLastButton()
    {

    }
}
