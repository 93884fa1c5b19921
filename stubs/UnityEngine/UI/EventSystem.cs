// Stands in for Unity's UnityEngine.EventSystems: the current EventSystem keeps the selected object and
// sends OnSelect/OnDeselect to the handlers on the objects, as Unity's ExecuteEvents does. No input is routed.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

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
            BaseEventData data = new BaseEventData(this);
            Send<IDeselectHandler>(currentSelectedGameObject, h => h.OnDeselect(data));
            currentSelectedGameObject = selected;
            Send<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        // As ExecuteEvents.Execute: every handler on an active object, behaviours only when enabled.
        private static void Send<T>(GameObject go, System.Action<T> call)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) call(h);
            }
        }
    }
}
