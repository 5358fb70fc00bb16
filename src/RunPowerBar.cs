/*
 * Animates a progress display. SetRunPowerBar sets targets for a UI car marker and a fill bar, and
 * Update eases both toward them each frame. Stars are placed along the track and lit as they are
 * earned.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunPowerBar : MonoBehaviour
{
    public RectTransform car;
    public Image powerBar;

    public Image[] stars;
    public Sprite starActive;

    private float speed = 2.5f;
    private float powerBarTarget;
    private float carPosTarget;
    private bool moving;

    private int starGet;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (moving)
        {
            Vector2 pos = car.anchoredPosition;
            // Covers a fraction of the remaining gap each frame (deltaTime times 2.5, about 4% at
            // 60 fps), so motion slows near the target.
            pos.x += (carPosTarget - pos.x) * Time.deltaTime * speed;
            car.anchoredPosition = pos;
            powerBar.fillAmount += (powerBarTarget - powerBar.fillAmount) * Time.deltaTime * speed;
        }
    }

    public void SetRunPowerBar(float percent)
    {
        moving = true;
        // percent is a 0..1 share of the parent's width; 0.5 with a 600-wide parent puts the car
        // at x 300.
        carPosTarget = percent * car.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
        powerBarTarget = percent;
    }

    public void SetStarGet(int star, float time)
    {
        starGet = star;
        Debug.Log("star " + star);
        // star is 1-based: star 1 lights stars[0].
        this.DependAction(time, () => { stars[star - 1].sprite = starActive; });
    }

    public Transform GetNextStarTransform()
    {
        // starGet, the count earned, is the index of the next unlit star; null once all are
        // earned.
        if (starGet < stars.Length)
        {
            return stars[starGet].transform;
        }

        return null;
    }

    public float GetPercentFinished()
    {
        return powerBarTarget;
    }

    public void SetStarPosition(int starIndex, float starPos)
    {
        stars[starIndex].gameObject.SetActive(true);
        Vector3 _locPos = stars[starIndex].transform.localPosition;
        // starPos 0..1 maps to x from -300 to 0; 0.5 gives -150.
        _locPos.x = -300f * (1 - starPos);
        stars[starIndex].transform.localPosition = _locPos;
    }
}
