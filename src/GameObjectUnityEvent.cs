/// <summary>
/// UnityEvent passing one GameObject, serializable so Unity can store its persistent listeners.
/// </summary>
[System.Serializable]
public class GameObjectUnityEvent : UnityEngine.Events.UnityEvent<UnityEngine.GameObject> { }
