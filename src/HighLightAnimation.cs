/*
 * Makes the image blink. Every 0.5 s, InvokeRepeating calls ColorAnimation, which flips isWhite
 * and starts a linear iTween value tween between clear and white lasting the same 0.5 s, so each
 * fade ends as the next one begins.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighLightAnimation : MonoBehaviour
{
    [SerializeField] Image _image;
    private float timeChange = 0.5f;
    private bool isWhite = false;
    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("ColorAnimation", 0, timeChange);
    }
    void ColorAnimation()
    {
        Color valfrom;
        Color valto;
        if (isWhite)
        {
            valfrom = Color.white;
            valto = Color.clear;
            isWhite = false;
        }
        else
        {
            isWhite = true;
            valfrom = Color.clear;
            valto = Color.white;
        }
        // ChangeColor is passed by name as the per-step callback, so renaming that method silently
        // stops the blink.
        ColorTween(valfrom, valto, "ChangeColor", "");
    }
    private void ColorTween(Color _from, Color _to, string className, string classComplete)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", _from,
                                                         "to", _to,
                                                         "easetype", "linear",
                                                         "onupdatetarget", gameObject,
                                                         "onupdate", className,
                                                         "oncomplete", classComplete,
                                                         "time", timeChange));
    }
    private void ChangeColor(Color value)
    {
        _image.color = value;
    }
}
