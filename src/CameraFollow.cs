/*
 * Keeps the camera on the car in 2D: it stays still until camera and car first come within a small
 * distance, then copies the car's x and y every frame while active, and shakes when a crash is
 * reported.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private float distanceAllow = 0.2f;
    [SerializeField] private Transform car;

    private bool allowMove;

    public bool active
    {
        get => _active;
        set => _active = value;
    }

    private bool _active = true;

    void Update()
    {
        if (active) 
            if (!allowMove)
            {
                // Vector2.Distance drops z, so the camera's depth does not count toward the 0.2
                // threshold; the frame that closes the gap only sets the flag and does not move
                // the camera.
                if (Vector2.Distance(transform.position, car.position) < distanceAllow)
                {
                    allowMove = true; 
                    return;
                }
            }
            else
            {
                // Depth is pinned at -10 whatever the car's z is.
                var newPosition = new Vector3(car.position.x,car.position.y, -10);
                transform.position = newPosition;   
            }
    }

    public void ShakeCameraWhenCrash()
    {
        iTween.ShakeRotation(gameObject, Vector3.one, 1);
    }
}
