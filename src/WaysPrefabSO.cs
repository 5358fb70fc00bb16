/*
 * On enable, refills prefabs from Resources WayPrefab/level1, level2 and on, stopping at the first
 * missing number, so a gap ends the list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu()]
public class WaysPrefabSO : ScriptableObject {

	public List<GameObject> prefabs = new List<GameObject>();

	private void OnEnable() {
		prefabs.Clear();
		int level = 1;
		while (true) {
			GameObject prefab = Resources.Load<GameObject>("WayPrefab/level" + level);
			if (!prefab) {
				break;
			}
			prefabs.Add(prefab);
			level++;
		}
	}
}
