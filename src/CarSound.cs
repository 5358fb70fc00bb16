/*
 * Plays and stops the car's sounds, each on its own AudioSource. The hit-star and speed-up clips
 * share one source through PlayOneShot, so they can overlap without cutting each other off.
 */
using UnityEngine;

public class CarSound : MonoBehaviour
{
    [SerializeField] private AudioSource driftAudio;
    [SerializeField] private AudioSource crashAudio;
    [SerializeField] private AudioSource pickCoinAudio;
    [SerializeField] private AudioSource engineSound;
    [SerializeField] private AudioSource oneShotSound;
    [SerializeField] private AudioClip hitStarSound;
    [SerializeField] private AudioClip speedUpSound;
    // Start is called before the first frame update
    void Start()
    {
    }

    public void PlayDriftSound()
    {
        // Unmuting before Play makes the sound audible again even if the source was muted
        // elsewhere.
        driftAudio.mute = false;

        driftAudio.Play();
    }

    public void PlayHitStarSound()
    {
        oneShotSound.PlayOneShot(hitStarSound);
    }

    public void StopDriftSound()
    {
        driftAudio.Stop();
    }

    public void PlayCrashSound()
    {
        crashAudio.mute = false;
        // A crash cuts off any drift sound still playing before the crash sound starts.
        StopDriftSound();
        crashAudio.Play();
        crashAudio.FadeOut(1);
    }
    
    public void StopCrashSound()
    {
        crashAudio.Stop();
    }

    public void PlayPickCoinSound()
    {
        pickCoinAudio.mute = false;
        pickCoinAudio.Play();
    }
    
    public void StopPickCoinSound()
    {
        pickCoinAudio.Stop();
    }

    public void StopEngineSound()
    {
        engineSound.Stop();
    }

    public void PlaySpeedUpSound()
    {
        oneShotSound.PlayOneShot(speedUpSound);
    }
}
