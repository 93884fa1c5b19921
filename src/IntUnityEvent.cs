/// <summary>
/// UnityEvent passing one int, as the debug panel's combo and difficulty changes do.
/// </summary>
[System.Serializable]
public class IntUnityEvent : UnityEngine.Events.UnityEvent<int> { }
