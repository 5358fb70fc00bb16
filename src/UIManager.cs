/*
 * Holds the in-game HUD and menu buttons. On Start it keeps the run power bar in classic play or
 * swaps it for the saved high score, then slides the shop, no-ad and setting buttons in. WhenStart
 * slides those buttons back out, fades the tap-to-start prompt and hides the opacity overlay's
 * parent after 4 s. iTween ValueTo calls back into methods named by string (SettingButton,
 * OthersButton, TapToStartColor), so those names must match the constants. Run-power and star
 * calls are passed on to RunPowerBar, and StarAnimation flies a star sprite into the bar's next
 * slot.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// Manager everything from UI
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last UIManager to wake is the one other code reaches.
    /// </summary>
    public static UIManager instance
    {
        get;
        private set;
    }
    public Text cointText;
    public RunPowerBar runPower;
    public GameObject pausePanel;
    public Text highScore;
    public Image newHighScoreImage;
    public GameObject tapStart_go;
    public GameObject tapToGoAfterRevive;
    public Text perfectText;
    public GameObject starPrefab;
    [SerializeField]
    private LosePanel _losePanel;
    #region Start Time Button Animation
    [SerializeField]
    private Button b_openShop;
    [SerializeField]
    private GameObject b_setting;
    [SerializeField]
    private Button b_noAd;
    [SerializeField]
    private GameObject screenBlock;
    [SerializeField]
    private GameObject opacityScreen;



    /// <summary>
    /// These strings are method names that iTween's onupdate looks up on this object; renaming a
    /// method without its constant stops the callback being found.
    /// </summary>
    private const string TAP_TO_START_COLOR = "TapToStartColor";
    const string SETTING_BUTTON_SHOW = "SettingButton";
    const string OTHER_BUTTON_SHOW = "OthersButton";
    Vector2 originVec;
    private float b_speedTransform = 600f;
    private float transform_t = 1f;
    /// <summary>
    /// Horizontal slide distance. ShowAllButton moves the setting button d_transform + 10 and the
    /// other buttons d_transform to the right of originVec.
    /// </summary>
    private float d_transform = 220;


    /// <summary>
    /// Wait after the second slide-in tween starts before the screen block is lifted. With a 0.5 s
    /// tween, the block lifts as the tween ends.
    /// </summary>
    float timeFinishLoading = .5f;
    #endregion

    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        if (GameManager.playType == PlayType.classic)
        {
            int level = UserData.CurrentLevel;

        }
        else
        {
            runPower.gameObject.SetActive(false);
            highScore.gameObject.SetActive(true);
            // Non-classic modes hide the power bar and show the stored high score;
            // PlayerPrefs.GetInt returns 0 when nothing is saved.
            highScore.text = PlayerPrefs.GetInt(StringClass.HIGH_SCORE).ToString();
        }
        // Every slide tween starts from the shop button's x, and only x is applied, so all three
        // buttons share that x while they move.
        originVec = b_openShop.GetComponent<RectTransform>().anchoredPosition;
        StartCoroutine(ShowAllButton());
    }
    public void SetPointText(int point)
    {

    }
    public void SetCoinText(int coin)
    {
        cointText.text = coin.ToString();
    }
    public void EnableLosePanel()
    {
        _losePanel.gameObject.SetActive(true);
    }
    public void WhenStart()
    {
        originVec = b_openShop.GetComponent<RectTransform>().anchoredPosition;
        StopCoroutine(ShowAllButton());

        iTween.Stop(gameObject);
        transform_t = 1;
        StartCoroutine(HideAllButton());
        MoveTapToStart();
        tapToGoAfterRevive.SetActive(false);
        opacityScreen.SetActive(false);
        StartCoroutine(HideObjectIn(opacityScreen.transform.parent.gameObject, 4f));
        opacityScreen.transform.parent.parent = transform.parent;
        Singleton<MyFirebaseAnalytics>.Instance.LogEvent("game_start");
    }
    private IEnumerator HideObjectIn(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        obj.SetActive(false) ;
    }
    void MoveTween(Vector2 _from, Vector2 _to, string className)
    {
        // Interpolates a Vector2 linearly over 0.5 s and calls the named method on this object
        // with the current value on each update.
        iTween.ValueTo(gameObject, iTween.Hash("from", _from, "to", _to, "easetype", "linear"
      , "onupdatetarget", gameObject, "onupdate", className, "time", 0.5f));

    }
    void MoveTapToStart()
    {
        Color from = Color.white;
        Color to = new Color(1, 1, 1, 0);
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "easetype", "linear"
            , "onupdatetarget", gameObject, "onupdate", TAP_TO_START_COLOR, "time", 0.5f));

    }

    void TapToStartColor(Color value)
    {
        foreach (var item in tapStart_go.GetComponentsInChildren<Image>())
        {
            item.color = value;
        }
        foreach (var item in tapStart_go.GetComponentsInChildren<Text>())
        {
            item.color = value;
        }
    }
    /// <summary>
    /// Slides the shop and no-ad buttons left by d_transform, and the setting button 0.25 s later.
    /// All of them and the prompt are deactivated once both tweens end (0.25 + 0.5 s).
    /// </summary>
    IEnumerator HideAllButton()
    {
        MoveTween(originVec, new Vector2(originVec.x - d_transform, originVec.y), OTHER_BUTTON_SHOW);

        yield return new WaitForSeconds(.25f);
        MoveTween(originVec, new Vector2(originVec.x - d_transform, originVec.y), SETTING_BUTTON_SHOW);

        yield return new WaitForSeconds(.5f);

        tapStart_go.SetActive(false);
        b_openShop.gameObject.SetActive(false);
        b_noAd.gameObject.SetActive(false);
        b_setting.gameObject.SetActive(false);
    }
    IEnumerator ShowAllButton()
    {

        // With originVec.x = 0, the setting button ends at 230 and the shop and no-ad buttons at
        // 220.
        MoveTween(originVec, new Vector2(originVec.x + d_transform + 10f, originVec.y), SETTING_BUTTON_SHOW);

        yield return new WaitForSeconds(.25f);
        MoveTween(originVec, new Vector2(originVec.x + d_transform, originVec.y), OTHER_BUTTON_SHOW);

        yield return new WaitForSeconds(timeFinishLoading);
        screenBlock.SetActive(false);
    }

    private void SettingButton(Vector2 value)
    {
        RectTransform r = b_setting.GetComponent<RectTransform>();

        // Only x follows the tween; y keeps the button's own position.
        r.anchoredPosition = new Vector2(value.x, r.anchoredPosition.y);


    }
    void OthersButton(Vector2 value)
    {
        RectTransform r = b_openShop.GetComponent<RectTransform>();

        r.anchoredPosition = new Vector2(value.x, r.anchoredPosition.y);
        r = b_noAd.GetComponent<RectTransform>();

        r.anchoredPosition = new Vector2(value.x, r.anchoredPosition.y);

    }
    #region Run Power Bar Region
    public void SetRunPowerBar(float percent)
    {
        runPower.SetRunPowerBar(percent);
    }
    public float GetRunPowerBar()
    {
        return runPower.GetPercentFinished();
    }
    /// <summary>
    /// set star whenever player grab
    /// </summary>
    public void SetStarGet(int star, float time)
    {
        runPower.SetStarGet(star, time);
    }
    #endregion
    #region buttonActive
    public void ActivePausePanel(bool active)
    {
        if (active)
        {
            pausePanel.SetActive(true);
        }
        else
        {
            pausePanel.SetActive(false);
        }
    }

    #endregion

    public void StarAnimation(Vector2 starPos, float timeDelay)
    {
        Transform nextStar = runPower.GetNextStarTransform();
        // With no star slot left in the bar, nothing is spawned.
        if (nextStar == null)
        {
            return;
        }
        GameObject go = Instantiate(starPrefab, transform);
        // The star starts anchored at 540,960. It doubles in size while moving to 300 px above
        // screen centre, then in the second half shrinks to 0.46875 and flies to the bar slot
        // before being destroyed. With timeDelay 1, each half takes 0.5 s.
        go.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(540f, 960f);
        float t = timeDelay / 2;
        go.transform.DOScale(2f, t);
        go.transform.DOMove(new Vector3(Screen.width / 2, Screen.height / 2 + 300), t);

        go.transform.DOScale(0.46875f, t).SetEase(Ease.InOutQuad).SetDelay(t);
        go.transform.DOMove(nextStar.position, t).SetDelay(t).OnComplete(() =>
        {
            Destroy(go);
        });
    }

    public void SetPercentFinish(int percent)
    {
        Debug.Log("percent " + percent);
        
        // Shown on the lose panel as a whole percentage, so 42 becomes "42%".
        _losePanel.pointText.text = percent.ToString() + "%";
    }
}
