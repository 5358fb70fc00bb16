/*
 * When the player enters this trigger, it finishes the level in normal play, or ends the tutorial
 * when there is no GameManager.
 */
using System;
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag.Equals(StringClass.PLAYER))
        {
            if (GameManager.instance)
            {
                GameManager.instance.FinishedLevel();
            }
            else
            {
                TutorialManager.instance.EndTutorial();
            }
        }
    }
}
