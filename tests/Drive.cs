using System.Linq;
using UnityEngine;

/// <summary>Plays the car as a player would: holds once past a drift point's entry, lets go on the
/// new heading.</summary>
public static class Drive
{
    static DriftPoint holding;

    public static PlayerMovement Car => Object.FindObjectOfType<PlayerMovement>();

    /// <summary>Steps frames for the given seconds, drifting through each turn on the way.</summary>
    public static void For(float seconds)
    {
        for (int i = 0; i < (int)(seconds * 60); i++)
        {
            var car = Car;
            if (!holding) holding = null;
            Vector2 pos = car.transform.position;
            if (holding == null)
            {
                holding = Engine.LiveObjects.Select(g => g.GetComponent<DriftPoint>()).Where(d => d != null).FirstOrDefault(d =>
                    Vector2.Distance(pos, d.transform.position) < 3.2f &&
                    Vector2.Angle(pos - (Vector2)d.transform.position, d.directionCome) < 88 &&
                    Vector2.Angle(car.GetCarVelocity(), d.directionCome) < 30);
                if (holding != null) Input.SetMouseButton(true);
            }
            else if (Vector2.Angle(car.GetCarVelocity(), holding.direction) < 12)
            {
                Input.SetMouseButton(false);
                holding = null;
            }
            Engine.Step();
        }
    }
}
