using UnityEngine;

/// <summary>
/// starsPos uses the units of totalTimeLine × PlayerMovement.speedDefault (7), which is how
/// SetStarsOnPowerBar reads it.
/// </summary>
public class LevelWays : MonoBehaviour
{
    public float[] starsPos;
    public float totalTimeLine;
}
