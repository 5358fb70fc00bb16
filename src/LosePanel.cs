/*
 * Result panel. On Start, DOTween scales the point text, the result image and the home, retry and
 * revive buttons up from zero one after another, each over 0.1 s and starting 0.1 s after the
 * previous one. SetStars, called by GameManager for classic results, turns the first stars yellow.
 * The iTween helpers find their callbacks through method names held in the string constants.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LosePanel : MonoBehaviour
{
    public Text pointText;
    public Text highScoreText;
    public Button retryBtn;
    public Button homeBtn;
    public Button reviveBtn;
    public Image resultImage;
    public Image rewardImg;
    public Transform starsContent;
    public Sprite yellowStar;
    [SerializeField] GameObject pointTextMaingame;
    private const string SCORE_SCALE = "ScoreScale";
    private const string RETRY_BUTTON_SCALE = "RetryButtonScale";
    private const string RETRY_BUTTON_SCALE_SMALLER = "ReTryButtonScaleSmaller";
    private const string SCORE_SCALE_SMALLER = "ScoreScaleSmaller";
    private const string ENABLE_INTERACTABLE_BUTTON = "EnableInteractableButton";
    void Start()
    {
        float timeStep = 0.1f;
        float delay = 0;
        pointText.transform.localScale = Vector3.zero;
        pointText.transform.DOScale(Vector3.one, timeStep);
        delay += timeStep;
        resultImage.transform.localScale = Vector3.zero;
        resultImage.transform.DOScale(Vector3.one, timeStep).SetDelay(delay);
        delay += timeStep;
        homeBtn.transform.localScale = Vector3.zero;
        homeBtn.transform.DOScale(Vector3.one, timeStep).SetDelay(delay);
        delay += timeStep;
        retryBtn.transform.localScale = Vector3.zero;
        retryBtn.transform.DOScale(Vector3.one, timeStep).SetDelay(delay);
        delay += timeStep;
        reviveBtn.transform.localScale = Vector3.zero;
        reviveBtn.transform.DOScale(Vector3.one, timeStep).SetDelay(delay);
    }


    private void ScoreScaleLarger()
    {
        // Tweens the high score text from its current scale up to double, with SCORE_SCALE as the
        // per-step callback name.
        Vector2 scale = highScoreText.transform.localScale * 2;
        ScaleTween(highScoreText.transform.localScale, scale, SCORE_SCALE, SCORE_SCALE_SMALLER);
    }
    private void ScoreScaleSmaller()
    {
        Vector2 scale = highScoreText.transform.localScale;
        // Starts at 2.5 times the current scale and shrinks back to it.
        ScaleTween(highScoreText.transform.localScale * 2.5f, scale, SCORE_SCALE, RETRY_BUTTON_SCALE_SMALLER);
    }
    private void ReTryButtonScaleSmaller()
    {
    }
    private void EnableInteractableButton()
    {
        retryBtn.interactable = true;
    }
    /// <summary>
    /// Linear tween over 0.2 s; className is the method called each step and classComplete the
    /// method called at the end, both looked up by name on this object.
    /// </summary>
    private void ScaleTween(Vector2 _from, Vector2 _to, string className, string classComplete)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", _from,
                                                         "to", _to,
                                                         "easetype", "linear",
                                                         "onupdatetarget", gameObject,
                                                         "onupdate", className,
                                                         "oncomplete", classComplete,
                                                         "time", 0.2f));
    }
    private void RetryButtonScale(Vector2 value)
    {
        retryBtn.transform.localScale = value;
    }
    /// <summary>
    /// number must not exceed starsContent's child count because children are indexed directly;
    /// stars are only ever set to yellow here.
    /// </summary>
    public void SetStars(int number)
    {
        for (int i = 0; i < number; i++)
        {
            starsContent.GetChild(i).GetComponent<Image>().sprite = yellowStar;
        }
    }

}
