/// <summary>
/// A UnityEvent carrying one bool, made a concrete serializable class so Unity can store it.
/// </summary>
[System.Serializable]
public class BoolUnityEvent : UnityEngine.Events.UnityEvent<bool> { }
