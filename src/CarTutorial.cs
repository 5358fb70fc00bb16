/*
 * Watches the car during the tutorial. Each frame it compares the car's z rotation with three
 * angle windows. It fires each step callback once, then clears it so it cannot fire again. While
 * detectDrift is set, it also scans for nearby DriftPoint objects. A newly found point is recorded
 * and reported to TutorialManager, and detection stays off until something sets detectDrift again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarTutorial : MonoBehaviour
{
    public Action finishStepOneAction;
    public Action finishStepFiveAction;
    public Action finishStepNineAction;


    public float driftDetectDistance = 3;
    public bool detectDrift;

    public List<Transform> driftsDetected = new List<Transform>();

    public DriftPoint[] driftPoints;

    void Update()
    {
        if (detectDrift)
        {
            RaycastDriftPoint();
        }
        
        // eulerAngles.z reads 0 to 360, so this window is 210 to 300 degrees with open ends; a car
        // at 270 fires step one, while one at exactly 300 does not.
        if (transform.eulerAngles.z < 300 && transform.eulerAngles.z > 210)
        {
            if (finishStepOneAction != null)
            {
                Debug.Log("first step action");

                finishStepOneAction();
                finishStepOneAction = null;
            }
        }

        // Open bounds mean exactly 0 or 30 degrees do not complete step five.
        if (transform.eulerAngles.z < 30 && transform.eulerAngles.z > 0)
        {
            if (finishStepFiveAction != null)
            {
                Debug.Log("finishStepFiveAction");
                finishStepFiveAction();
                finishStepFiveAction = null;
            }
        }

        if (transform.eulerAngles.z < 90 && transform.eulerAngles.z > 80)
        {
            if (finishStepNineAction != null)
            {
                finishStepNineAction();
                finishStepNineAction = null;
            }
        }
        
        
    }

    private void RaycastDriftPoint()
    {
        // A cast with a zero direction works as an overlap test of radius 4 around the car. Hits
        // are then narrowed to transforms whose centers lie within driftDetectDistance, 3 by
        // default.
        var raycasts = Physics2D.CircleCastAll(transform.position, 4f, Vector2.zero);
        foreach (var rayCast in raycasts)
        {
            if (rayCast.transform.GetComponent<DriftPoint>())
            {
                
                if (Vector2.Distance(rayCast.transform.position, transform.position) < driftDetectDistance)
                {
                    // Each drift point is reported only once, and the break means at most one new
                    // point is handled per scan.
                    if (!driftsDetected.Contains(rayCast.transform))
                    {
                        driftsDetected.Add(rayCast.transform);
                        if (TutorialManager.instance)
                        {
                            TutorialManager.instance.DetectDriftPoint();
                        }
                        detectDrift = false;
                        break;
                    }
                }
            }
        }
    }
}
