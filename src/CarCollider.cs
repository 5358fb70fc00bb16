/*
 * Routes the car's 2D physics contacts by tag into game reactions. Solid hits on a wall or curved
 * wall run the crash sequence. Trigger zones handle section ends and starts, star pickups and coin
 * pickups. Most work is handed to the PlayerMovement, CarSound, CarView and CameraFollow
 * components wired in the inspector, and to the GameManager, TutorialManager, UIManager and
 * SoundManager singletons.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Random = System.Random;

public class CarCollider : MonoBehaviour
{
    [SerializeField] private PlayerMovement _playerMove;
    [SerializeField] private CarSound _carSound;
    [SerializeField] private CarView _carView;
    [SerializeField] private GameObject carCrash_efx;
    [SerializeField] private CameraFollow _cameraFollow;
    [SerializeField] private GameObject coinPickedParticles;

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag.Equals(StringClass.WALL)|| col.gameObject.tag.Equals(StringClass.CURVEWALL))
        {
            _cameraFollow.ShakeCameraWhenCrash();
            _playerMove.CarCrashed();
            _carView.CarGotBurned();
            Instantiate(carCrash_efx,transform.position,Quaternion.identity);
            _carSound.PlayCrashSound();
            _carSound.StopEngineSound();
            
            // During the tutorial a crash reloads the tutorial scene instead of ending the game;
            // if neither manager exists, only the visual and sound effects happen.
            if (TutorialManager.instance)
            {
                TutorialManager.instance.LoadTutorialScene();
            }
            else
            {
                if (GameManager.instance)
                {
                    GameManager.instance.EndGame(false);
                }
            }
            
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag.Equals(StringClass.END_SECTION))
        {
            
            // Velocity is cleared before the car is sent through the section, toward the trigger's
            // own position.
            _playerMove.ResetVelocity();
            Debug.Log("end section");
            _playerMove.GoThroughSection(col.transform.position);
            if (GameManager.instance)
            {
                GameManager.instance.SwitchingColorChangeSection();
            }


        }
        if (col.gameObject.tag.Equals(StringClass.BEGIN_SECTION))
        {
            _playerMove.GoBeginSection();
        }

        if (col.gameObject.tag.Equals(StringClass.STAR))
        {
            // The same 2x multiplier feeds both the UI star animation and the GameManager star
            // callback, so the two stay in step.
            var scaleMul = 2f;
            UIManager.instance.StarAnimation(col.transform.position,scaleMul);
            GameManager.instance.OnFinishOneStar(scaleMul);
            Destroy(col.gameObject);
            _carSound.PlayHitStarSound();
            
        }

        if (col.gameObject.tag.Equals(StringClass.COIN))
        {
            // Without a SoundManager the coin still counts and plays its sound, but OnEatCoin is
            // never called, so no timing-based speed-up is applied.
            if ( SoundManager.instance)
            {
                var speedUp = SoundManager.instance.CheckOnTime();
                _playerMove.OnEatCoin(speedUp);
            }
                _carSound.PlayPickCoinSound();
            Instantiate(coinPickedParticles, col.transform.position, Quaternion.identity);
            Destroy(col.gameObject);
            GameManager.instance.TakeCoin();
        }
    }
}
