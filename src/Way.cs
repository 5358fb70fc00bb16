using UnityEngine;

/// <summary>
/// Class thư viện lộ trình
/// </summary>
public class Way : MonoBehaviour
{
    /// <summary>
    /// Coin mark value tied to the music for this route.
    /// </summary>
    public float musicCoinMark;


}
