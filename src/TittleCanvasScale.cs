/*
 * Copies a canvas's scale and size onto this RectTransform once at start so the two match.
 */
using UnityEngine;
using UnityEngine.UI;

public class TittleCanvasScale : MonoBehaviour
{
    [SerializeField]
    private  Canvas _canvas;

	// Use this for initialization
	void Start () {
		transform.localScale =_canvas.transform.localScale;
		GetComponent<RectTransform>().sizeDelta = _canvas.GetComponent<RectTransform>().sizeDelta;
	}
}
