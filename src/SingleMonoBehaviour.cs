using UnityEngine;

/// <summary>
/// Single mono behaviour. manage a class as a singleton, with less code
/// </summary>
public abstract class SingleMonoBehaviour<T> : MonoBehaviour where T : SingleMonoBehaviour<T>
{
	static private SingleMonoBehaviour<T> m_singleton = null;          // The singleton

	[SerializeField] private bool m_dontDestroyOnLoad = true;          // The dont destroy on load flag

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		// The first instance to wake becomes the singleton; any later copy destroys its whole game
		// object before SingletonAwake runs.
		if(m_singleton==null) {
			m_singleton = this;

			// if dontDestroyOnLoad cause this game object to be transfer in one scene to another
			if(m_dontDestroyOnLoad) GameObject.DontDestroyOnLoad(gameObject);

			// Subclasses put one-time setup here so it runs only on the kept instance, never on
			// duplicates.
			SingletonAwake();
		}
		//else destroy this object
		else DestroyImmediate(gameObject);
	}

	/// <summary>
	/// same as Awake but the only called in the singleton
	/// </summary>
	protected virtual void SingletonAwake() {}

	/// <summary>
	/// Gets the singleton.
	/// </summary>
	/// <value>The singleton.</value>
	static public T singleton { get { return m_singleton as T; } }

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected void OnDestroy() {
		// Clear the reference only when the kept instance dies, so a destroyed duplicate cannot
		// wipe it.
		if(m_singleton == this) m_singleton = null;
	}
}
