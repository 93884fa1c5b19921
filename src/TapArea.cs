using UnityEngine;
using UnityEngine.Events;

namespace MobileJoyPad
{
    /// <summary>
    /// Screen area for the action (jump): a press inside its anchors, or the action key, raises
    /// onPress; letting go raises onRelease.
    /// </summary>
    public class TapArea : MonoBehaviour
    {
        public UnityEvent onPress = new UnityEvent();
        public UnityEvent onRelease = new UnityEvent();

        [SerializeField]
        private KeyCode actionKey = KeyCode.Space;

        [HideInInspector]
        public bool pressed;
        /// <summary>
        /// Screen position of the last press, in pixels.
        /// </summary>
        [HideInInspector]
        public Vector2 StartPos;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        void Update()
        {
            if (!pressed && (Input.GetKeyDown(actionKey) || (Input.GetMouseButtonDown(0) && Contains(rectTransform, Input.mousePosition))))
            {
                pressed = true;
                StartPos = Input.mousePosition;
                onPress.Invoke();
            }
            else if (pressed && !Input.GetKey(actionKey) && !Input.GetMouseButton(0))
            {
                pressed = false;
                onRelease.Invoke();
            }
        }

        void OnDisable()
        {
            pressed = false;
        }

        /// <summary>
        /// Whether a screen position lies inside the area's anchors, which are fractions of the
        /// screen.
        /// </summary>
        public static bool Contains(RectTransform area, Vector2 screenPos)
        {
            float x = screenPos.x / Screen.width;
            float y = screenPos.y / Screen.height;
            return x >= area.anchorMin.x && x < area.anchorMax.x && y >= area.anchorMin.y && y < area.anchorMax.y;
        }
    }
}
