/*
 * Instance returns the cached T, else finds one in the scene, else creates a GameObject named
 * after T, adds T and keeps it across scene loads. Awake makes the first instance persistent and
 * destroys the GameObject of any later duplicate.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	protected static T _instance;

	public static T Instance
	{
		get
		{
			if(_instance==null)
			{
				_instance=FindObjectOfType<T>();
				if(_instance==null)
				{
					_instance=new GameObject(typeof(T).ToString()).AddComponent<T>();
					DontDestroyOnLoad(_instance.gameObject);
				}
			}
			return _instance;
		}
	}

	public static bool IsActive{
		get
		{
			// Checks without creating, unlike Instance.
			return _instance!=null;
		}
	}

	protected virtual void Awake(){
		if(_instance==null)
		{
			_instance= this as T;
			DontDestroyOnLoad(gameObject);
		}
		else if(_instance!=this)
		{
			Destroy(gameObject);
		}
	}

	protected virtual void OnAwake(){

	}

}
