/*
 * Marks a drift spot with its directions, turn sense, type and finish flag, plus callbacks that
 * other components such as CircleWay subscribe to.
 */
using UnityEngine;

public class DriftPoint : MonoBehaviour
{
    public Vector2 direction;

    public Vector2 directionCome;

    public bool clockwise;

    public DriftType type;

    public bool finishWay;
    
    public System.Action endTouchAction;

    public System.Action firstTouchAction;

    public System.Action reviveAction;

    void Start()
    {
    }
}
