using UnityEngine;

namespace MobileJoyPad
{
    /// <summary>
    /// Screen area for aiming: a press inside its anchors starts a drag that follows the pointer
    /// anywhere on screen until it is released.
    /// </summary>
    public class ShotArea : MonoBehaviour
    {
        /// <summary>
        /// True from the press inside the area until the release.
        /// </summary>
        [HideInInspector]
        public bool Moved;
        [HideInInspector]
        public Vector2 StartPos;
        [HideInInspector]
        public Vector2 LastPos;
        /// <summary>
        /// LastPos minus StartPos, in screen pixels.
        /// </summary>
        [HideInInspector]
        public Vector2 axis;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        void Update()
        {
            Vector2 pointer = Input.mousePosition;
            if (Input.GetMouseButtonDown(0) && TapArea.Contains(rectTransform, pointer))
            {
                Moved = true;
                StartPos = pointer;
            }
            if (Moved)
            {
                LastPos = pointer;
                axis = LastPos - StartPos;
                if (!Input.GetMouseButton(0))
                {
                    Moved = false;
                }
            }
        }

        void OnDisable()
        {
            Moved = false;
        }
    }
}
