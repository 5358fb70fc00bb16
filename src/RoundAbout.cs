/*
 * Holds scene references for a roundabout's ways, arrows, coin places and drift point, and sets
 * one sprite sorting order on the ways group's children.
 */
using UnityEngine;

public class RoundAbout : MonoBehaviour
{
    public GameObject allWays;
    public DriftPoint driftPoint;
    public GameObject coinPlaces;
    public GameObject leftWay;
    public GameObject upWay;
    public GameObject rightWay;
    public GameObject downWay;
    public GameObject leftArrow;
    public GameObject upArrow;
    public GameObject downArrow;
    public GameObject rightArrow;
       public void SetAllWaysLayer(int layer)
    {
        for (int i = 0; i < allWays.transform.childCount; i++)
        {
            // Only direct children change, not deeper descendants; each needs a SpriteRenderer or
            // this line throws.
            allWays.transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = layer;
        }
    }
}
