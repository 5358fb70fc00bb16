/*
 * Asset grouping the road, pickup and marker prefabs with a speed-up way count.
 */
using UnityEngine;

[CreateAssetMenu()]
public class WayPrefabsSO : ScriptableObject {

	public GameObject straight;
	public GameObject curve;
	public GameObject drift;
	public GameObject coin;
	public GameObject finishLine;
	public GameObject arrow;
	public GameObject star;
	public int speedUpWaysNumber;
}
