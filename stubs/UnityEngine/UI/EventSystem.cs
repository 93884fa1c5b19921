// Stands in for Unity's UnityEngine.EventSystems: the current EventSystem keeps the selected object and
// sends OnSelect to the handlers on the newly selected object, as Unity's ExecuteEvents does. No input is routed.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                return _systems.Count > 0 ? _systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable() => _systems.Add(this);
        private void OnDisable() => _systems.Remove(this);

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            currentSelectedGameObject = selected;
            if (selected == null || !selected.activeInHierarchy) return;
            BaseEventData data = new BaseEventData(this);
            // As ExecuteEvents.Execute: every handler on the active object, behaviours only when enabled.
            foreach (Component c in selected.GetComponents<Component>())
                if (c is ISelectHandler h && (!(c is Behaviour b) || b.isActiveAndEnabled)) h.OnSelect(data);
        }
    }
}
