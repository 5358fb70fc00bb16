/*
 * Lazily finds and caches an existing scene object of type T; never creates one.
 */
using UnityEngine;

public class SimpleSingleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T _instance;
	
	public static T Instance {
		get {
			if(_instance == null){
				_instance = FindObjectOfType(typeof(T)) as T;
			}
			
			return _instance;
		}
	}
}
