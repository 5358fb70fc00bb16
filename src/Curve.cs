using UnityEngine;

/// <summary>
/// Holds scene references only: a drift position and a coin placement.
/// </summary>
public class Curve : MonoBehaviour
{
    public Transform driftPos;

    public Transform coinPlace;
}
