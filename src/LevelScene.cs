using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class LevelScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Returns to the menu through the fading transition rather than loading the scene directly.
    /// </summary>
    public void OnButtonHome() {
        Singleton<TransitionScene>.Instance.ChangeScene("Menu");
    }

}
