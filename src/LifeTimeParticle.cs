/*
 * Destroys its game object timeLife seconds (2 by default, in scaled time) after Start.
 */
using UnityEngine;

public class LifeTimeParticle: MonoBehaviour
{
    public float timeLife = 2;
    void Start()
    {
        StartCoroutine(waitToDestroy());
    }
    System.Collections.IEnumerator waitToDestroy()
    {
        yield return new WaitForSeconds(timeLife);
        Destroy(gameObject);
    }
}
