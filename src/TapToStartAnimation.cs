/*
 * Pulses the text's scale between 1 and 0.9 forever through an iTween ping-pong, taking 0.5 s each
 * way.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapToStartAnimation : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    // Use this for initialization
    void Start()
    {
        Vector2 scaleFrom = Vector2.one;
        Vector2 scaleTo = Vector2.one * 0.9f;

        iTween.ValueTo(gameObject, iTween.Hash("from", scaleFrom, "to", scaleTo, "easetype", "linear",
            "onupdatetarget", gameObject, "onupdate", "TapToStartScale",
            "looptype", "pingpong", "time", 0.5f));
    }

    /// <summary>
    /// iTween calls this by name through onupdate, so renaming it stops the pulse.
    /// </summary>
    void TapToStartScale(Vector2 value)
    {
        _text.transform.localScale = value;
    }
}
