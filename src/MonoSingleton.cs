using UnityEngine;

/// <summary>
/// One instance of T for the scene: the one found in the scene, or else a new object carrying T.
/// Init runs once, when the instance is first asked for.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			// Unity's == treats a destroyed instance as null, so it is looked up again.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(T)) as T;
				if (_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				_instance.Init();
			}
			return _instance;
		}
	}

	public virtual void Init()
	{
	}
}
