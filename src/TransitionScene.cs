using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class TransitionScene : Singleton<TransitionScene>
{
    private float fadeTime = 0.5f;
    [SerializeField] private Image overlay;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The scene loads only after the fade to opaque finishes; the delayed call ignores time scale,
    /// so a paused game still changes scene.
    /// </summary>
    public void ChangeScene(string sceneName)
    {
        overlay.DOFade(1, fadeTime);
        DOVirtual.DelayedCall(fadeTime, delegate {
            SceneManager.LoadScene(sceneName);
        }, true);
    }

    /// <summary>
    /// Fades back in after any scene load, which needs the overlay to persist across scenes.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        overlay.DOFade(0, fadeTime);
    }
}
