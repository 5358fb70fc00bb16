using UnityEngine;

public class Coin : MonoBehaviour
{
    /// <summary>
    /// Public so it can be set for each coin in the Inspector.
    /// </summary>
    public float timeLine;
}
