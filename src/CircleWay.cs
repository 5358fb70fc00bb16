/*
 * Manages a looping road piece whose exit overlaps its entry. At start the exit is pushed back to
 * depth -2.1, and its edge colliders and coin colliders are turned off. When the drift point is
 * first touched, collision moves from the entry's edges to the exit's edges, the exit rises to
 * -0.1, and its child box colliders turn on. Revive swaps the edges back and restores the depth,
 * but leaves the box colliders on.
 */
using UnityEngine;

public class CircleWay : MonoBehaviour
{
    public GameObject firstWay;

    public GameObject endWay;

    float endWayDepth = 2.1f;

    public DriftPoint driftPoint;

    void Start()
    {
        var endWayPos = endWay.transform.position;
        endWayPos.z = -endWayDepth;
        endWay.transform.position = endWayPos;
        foreach (var coin in endWay.GetComponentsInChildren<Coin>())
        {
            coin.GetComponent<BoxCollider2D>().enabled = false;
        }


        EdgeCollider2D[] edges = endWay.GetComponents<EdgeCollider2D>();
        // Both edge arrays are captured once here and reused by the two callbacks below.
        EdgeCollider2D[] edgesFirstWay = firstWay.GetComponents<EdgeCollider2D>();
        foreach (var edge in edges)
        {
            edge.enabled = false;
        }

        // Using += keeps any other handlers already registered on the drift point.
        driftPoint.firstTouchAction += () =>
        {
            foreach (var edge in edges)
            {
                edge.enabled = true;
            }

            foreach (var edge in edgesFirstWay)
            {
                edge.enabled = false;
            }

            var endWayPos = endWay.transform.position;
            endWayPos.z = -0.1f;
            endWay.transform.position = endWayPos;

            // This loop expects every direct child of endWay to have a BoxCollider2D. Coins
            // further down the hierarchy are handled by the next loop.
            for (int i = 0; i < endWay.transform.childCount; i++)
            {
                endWay.transform.GetChild(i).GetComponent<BoxCollider2D>().enabled = true;
            }
            foreach (var coin in endWay.GetComponentsInChildren<Coin>())
            {
                coin.GetComponent<BoxCollider2D>().enabled = true;
            }
        };
        
        driftPoint.reviveAction += () =>
        {
            foreach (var edge in edges)
            {
                edge.enabled = false;
            }

            foreach (var edge in edgesFirstWay)
            {
                edge.enabled = true;
            }

            var endWayPos = endWay.transform.position;
            endWayPos.z = -endWayDepth;
            endWay.transform.position = endWayPos;
        };
        
    }
}
