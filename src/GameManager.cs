/*
 * Runs one play session in the scene. It keeps the coin and point totals, drives the run-power bar
 * from the music position, speeds the car up on a timer, counts stars, and handles end of game,
 * revive, pause and scene changes. Awake publishes the static instance that other scripts reach
 * through `instance`. Start then loads the saved coins, reads the current level, may start a
 * background color fade and starts the one-point-per-second coroutine. EndGame runs OnLoseGame
 * only while endGame is false, and a successful reward ad can clear that flag once to revive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    private static GameManager _instance;
    /// <summary>
    /// Static, so it keeps its value across scene reloads; Start and OnLoseGame read it to choose
    /// endless or classic behaviour.
    /// </summary>
    public static PlayType playType;
    public static GameManager instance
    {
        get
        {
            return _instance;
        }
    }
    public CameraFollow cameraFollow;
    [SerializeField]
    private LosePanel losePanel;
    public Color[] colorsBackground;
    /// <summary>
    /// Set by EndGame and cleared only by a successful revive; while true, the speed timer stops
    /// and EndGame does nothing.
    /// </summary>
    private bool endGame = false;
    /// <summary>
    /// Invoked directly on a successful revive, so it must be assigned before a reward ad can
    /// complete.
    /// </summary>
    public Action revivedAction;
    private int currentLevel;
    /// <summary>
    /// Allows one revive per scene load: OnCompleteRewardAds sets it and then ignores later
    /// successes.
    /// </summary>
    private bool revived = false;
    IEnumerator getPointPerSecondCorotine;
    IEnumerator countingMusicDist;
    private float _time;
    /// <summary>
    /// Turned on by the first touch and by resume, and off on pause and end of game; it gates only
    /// the bar update in Update.
    /// </summary>
    private bool coutingPointDist = false;
    private bool finishedLevel;
    private bool startIncreaseSpeed = false;
    /// <summary>
    /// Stars earned this run; OnFinishOneStar compares it with WayInitialization's star count to
    /// detect a finished level.
    /// </summary>
    private int starsGet = 0;
    private int perfectTimes;

    //----------------------Point Coin
    private int _coin = 0;
    private int _point = 0;
    public int coin
    {
        get => _coin;
        // Each set refreshes the UI text and writes PlayerPrefs at once, so every TakeCoin also
        // saves, and Start's load writes the same value back.
        set
        {
            _coin = value;
            UIManager.instance.SetCoinText(_coin);
            SaveCoin();
        }
    }

    public int point
    {
        get => _point;
        // Only the UI is updated here; points are stored only as the endless high score in
        // OnLoseGame.
        set
        {
            _point = value;
            UIManager.instance.SetPointText(_point);
        }
    }
    public bool DoChangeColorBg = false;
    [SerializeField]
    private Camera _camera;
    void Awake()
    {
        // The last Awake wins, so a scene reload points the instance at the new object.
        _instance = this;
        Application.targetFrameRate = 60;
    }


    void Start()
    {
        // The PlayerPrefs key makes this analytics event fire only the first time endless mode
        // starts on this store.
        if (!PlayerPrefs.HasKey("first_endless") && playType == PlayType.endless)
        {
            MyFirebaseAnalytics.Instance.LogEvent("first_endless");
            PlayerPrefs.SetInt("first_endless", 1);
        }
        coin = PlayerPrefs.GetInt(StringClass.COIN_SAVE);
        currentLevel = UserData.CurrentLevel;
        SwitchingColorChangeSection();
        GetPointPerSecond();
    }

    /// <summary>
    /// Places the first two star markers on the power bar as fractions of the level length and puts
    /// the third at the end. For example, starsPos[0] = 70 with totalTimeLine 20 and speedDefault 7
    /// gives 70 / 140 = 0.5. starsPos needs at least two entries.
    /// </summary>
    public void SetStarsOnPowerBar(Transform levelWayTrans)
    {
        LevelWays levelWays = levelWayTrans.GetComponent<LevelWays>();
        for (int i = 0; i < 2; i++)
        {
            // Converts the level's time length into the same distance units as starsPos.
            float totalTimeLine = levelWays.totalTimeLine * PlayerMovement.speedDefault;
            float Percent = levelWays.starsPos[i] / totalTimeLine;
            UIManager.instance.runPower.SetStarPosition(i, Percent);
        }
        UIManager.instance.runPower.SetStarPosition(2, 1f);
    }
    float _timeLimit = 1;
    void Update()
    {

        if (coutingPointDist)
        {
            // Throttles the bar update to once per _timeLimit (1 s); any time past the limit is
            // dropped because _time resets to 0.
            if (_time < _timeLimit)
            {
                _time += Time.deltaTime;
            }
            else
            {
                var correctMusicDist = SoundManager.instance.GetMusic().time;
                var maxMusicDist = SoundManager.instance.GetMusicLenght();
                // Progress is music position over length, so 30 s into a 120 s song gives 0.25;
                // OnLoseGame clamps this value when it reads it back.
                var distance = correctMusicDist / maxMusicDist;
                UIManager.instance.SetRunPowerBar(distance);
                _time = 0f;
            }
        }
        if (!endGame)
        {
            if (startIncreaseSpeed)
            {
                // Counts down 10 s of scaled time; pausing sets timeScale to 0, so deltaTime is 0
                // and the countdown holds.
                if (t_increaseSpeed > 0)
                {
                    t_increaseSpeed -= Time.deltaTime;
                }
                else
                {
                    IncreaseCarSpeed();
                    t_increaseSpeed = t_increaseSpeedDefault;
                }
            }
        }

    }
    float t_increaseSpeed = 10;
    float t_increaseSpeedDefault = 10;
    private void GetPointPerSecond()
    {
        getPointPerSecondCorotine = IEGetPointPerSecond();
        StartCoroutine(getPointPerSecondCorotine);
    }
    private void IncreaseCarSpeed()
    {
        // Speed and the sound manager get the same factor; ten steps (100 s) give 1.005^10 ≈ 1.051
        // times the starting speed.
        float increaseCoff = 1.005f;
        PlayerMovement.speed *= increaseCoff;
        SoundManager.instance.OnIncreaseSpeed(increaseCoff);
        Debug.Log("Tang speed");
    }
    private IEnumerator IEGetPointPerSecond()
    {
        // Loops until the object is destroyed; WaitForSeconds uses scaled time, so no points
        // accrue while paused.
        while (true)
        {
            yield return new WaitForSeconds(1);
            point += 1;
        }
    }
    public void SaveCoin()
    {
        PlayerPrefs.SetInt(StringClass.COIN_SAVE, coin);
    }
    public void TakeCoin()
    {
        coin++;
    }
    public void ReplayScene()
    {
        // Restores timeScale so a reload started from the pause state runs at normal speed; the
        // static playType survives the reload.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        Time.timeScale = 1;
    }
    public void SwitchingColorChangeSection()
    {
        if (DoChangeColorBg)
        {
            StartCoroutine(IESwitchingColorChangeSection());
        }
    }
    IEnumerator IESwitchingColorChangeSection()
    {
        // Fades the camera background to one random color over 50 frames, adding 1/50 of the
        // starting difference each frame.
        Color target = colorsBackground[UnityEngine.Random.Range(0, colorsBackground.Length)];
        Color colorOffset = target - _camera.backgroundColor;
        // Waits one frame before the fade begins.
        yield return null;
        for (int count = 50, i = 0; i < count; i++)
        {
            yield return null;
            _camera.backgroundColor += colorOffset / count;
        }
    }
    public void EndGame(bool isFinishLevel)
    {
        // Runs end-of-game handling once until a revive clears endGame; the interstitial is
        // requested on each such run.
        if (!endGame)
        {
            OnLoseGame(isFinishLevel);
            Singleton<MyMoney>.Instance.ShowInterstiial();
            endGame = true;
            coutingPointDist = false;
        }
    }
    /// <summary>
    /// Only classic mode stores stars. The stored best for a level is only ever raised. The first
    /// win is a run with every star.
    /// </summary>
    private void SaveDataGame()
    {
        if (playType == PlayType.classic)
        {
            if (starsGet == WayInitialization.instance.GetStarsNumber() && !PlayerPrefs.HasKey($"first_win_level_{currentLevel}"))
            {
                MyFirebaseAnalytics.Instance.LogEvent($"first_win_level_{currentLevel}");
                PlayerPrefs.SetInt($"first_win_level_{currentLevel}", 1);
            }

            if (PlayerPrefs.GetInt(StringClass.LEVEL_STARS + currentLevel) < starsGet)
            {
                PlayerPrefs.SetInt(StringClass.LEVEL_STARS + currentLevel, starsGet);
            }
            losePanel.SetStars(starsGet);
        }
    }
    /// <summary>
    /// Handles both a loss and a finished level. The revive button is hidden when every star was
    /// taken or the bar is under 10%, a finish forces 100%, and the panel appears 2 s later through
    /// IELose.
    /// </summary>
    public void OnLoseGame(bool isFinishLevel)
    {
        if (playType == PlayType.endless)
        {
            int highscore = PlayerPrefs.GetInt(StringClass.HIGH_SCORE);
            if (point > highscore)
            {
                highscore = point;
                PlayerPrefs.SetInt(StringClass.HIGH_SCORE, highscore);
                MyFirebaseAnalytics.Instance.LogEvent("new_highscore");
                UIManager.instance.newHighScoreImage.gameObject.SetActive(true);
            }

        }
        SoundManager.instance.PauseMusic();
        SaveDataGame();
        int totalStars = WayInitialization.instance.GetStarsNumber();
        if (starsGet == totalStars)
        {
            losePanel.reviveBtn.gameObject.SetActive(false);
        }
        float distance = UIManager.instance.GetRunPowerBar();
        // Keeps the shown percent between 0 and 100; for example, a bar value of 0.456 shows 45
        // because the int cast truncates.
        distance = Mathf.Clamp01(distance);
        if (distance < 0.1f)
        {
            losePanel.reviveBtn.gameObject.SetActive(false);
        }
        if (isFinishLevel)
        {
            distance = 1;
        }
        SoundManager.instance.StopMusic();
        UIManager.instance.SetPercentFinish((int)(distance * 100));
        StartCoroutine(IELose());
        // Only losses log "game_failed", sent with the point count.
        if (!isFinishLevel)
        {
            MyFirebaseAnalytics.Instance.LogEvent("game_failed", point);
        }
    }

    IEnumerator IELose()
    {
        yield return new WaitForSeconds(2);
        UIManager.instance.EnableLosePanel();
    }
    public void OnButtonHome()
    {
        // Restores time before leaving so the menu is not frozen when left from pause.
        Time.timeScale = 1;

        SoundManager.instance.PlayBgMusic();
        // Saving again cannot lower a stored result, since SaveDataGame only raises the stored
        // best.
        SaveDataGame();
        Debug.Log("press_button_home");
        MyFirebaseAnalytics.Instance.LogEvent("press_button_home");
        Singleton<TransitionScene>.Instance.ChangeScene("Menu");
    }
    public void OnButtonNext()
    {
        // Advances the saved level before reloading so the next Start reads it.
        UserData.CurrentLevel++;
        ReplayScene();
    }
    public void OnButtonRetry()
    {
        Debug.Log("press_button_retry");
        MyFirebaseAnalytics.Instance.LogEvent("press_button_retry");
        ReplayScene();
    }
    public void PauseGame()
    {
        // With timeScale 0, Update's countdowns and the WaitForSeconds coroutines stop until
        // RemuseGame sets it back to 1.
        Time.timeScale = 0;
        UIManager.instance.ActivePausePanel(true);
        SoundManager.instance.PauseMusic();
        coutingPointDist = false;
    }
    public void RemuseGame()
    {
        Time.timeScale = 1;
        UIManager.instance.ActivePausePanel(false);
        SoundManager.instance.RemuseMusic();
        coutingPointDist = true;
    }
    public void GetPointAfterDrift(bool isPerfect)
    {
    }
    public void ContinueGame()
    {
        Debug.Log("press_button_revive");
        MyFirebaseAnalytics.Instance.LogEvent("press_button_revive");
        // The revive itself happens only when the ad result reaches OnCompleteRewardAds.
        OnClickRewardAds();
    }
    public void OnTouchStart()
    {
        coutingPointDist = true;
    }
    public void FinishedLevel()
    {
        finishedLevel = true;
        SoundManager.instance.PlayNextSong();
    }
    /// <summary>
    /// On the third or fourth star, when more remain, the deferred action hides every star image
    /// except index starsGet and moves that one to the bar end; after the third star, stars[3] is
    /// the one kept.
    /// </summary>
    public void OnFinishOneStar(float time)
    {
        starsGet++;
        UIManager.instance.SetStarGet(starsGet, time);
        int totalStars = WayInitialization.instance.GetStarsNumber();
        if (starsGet < totalStars)
        {
            //Hide Star
            if (starsGet == 3 || starsGet == 4)
                this.DependAction(time, () =>
                {
                    Image[] stars = UIManager.instance.runPower.stars;
                    for (int i = 0; i < stars.Length; i++)
                    {
                        if (i != starsGet)
                        {
                            stars[i].gameObject.SetActive(false);
                        }
                    }
                    UIManager.instance.runPower.SetStarPosition(starsGet, 1);
                });
        }
        // Taking the last star stops the camera follow and ends the game as a finish.
        if (starsGet == totalStars)
        {
            cameraFollow.active = false;
            EndGame(true);
        }

        if (starsGet == 1)
        {
            Debug.Log($"earn_1start_level_{currentLevel}");
            MyFirebaseAnalytics.Instance.LogEvent($"earn_1start_level_{currentLevel}");
        }
        if (starsGet == 2)
        {
            Debug.Log($"earn_2start_level_{currentLevel}");

            MyFirebaseAnalytics.Instance.LogEvent($"earn_2start_level_{currentLevel}");
        }
        if (starsGet == 3)
        {
            Debug.Log($"earn_3start_level_{currentLevel}");
            MyFirebaseAnalytics.Instance.LogEvent($"earn_3start_level_{currentLevel}");
        }
    }
    public void OnCarStartRunning()
    {
        // Starts the speed-up countdown, which begins at 10 s.
        startIncreaseSpeed = true;
        Singleton<MyFirebaseAnalytics>.Instance.LogEvent($"start_level_{currentLevel}");
    }


    #region Ads
    public void OnClickRewardAds()
    {
        Singleton<MyMoney>.Instance.ShowRewardAds(OnCompleteRewardAds);
    }
    private void OnCompleteRewardAds(bool isSuccess)
    {
        // Reviving hides the panel, calls revivedAction, shows the tap prompt and clears endGame
        // so that EndGame can run again later.
        if (isSuccess && !revived)
        {
            losePanel.reviveBtn.gameObject.SetActive(false);
            losePanel.gameObject.SetActive(false);
            revivedAction.Invoke();
            UIManager.instance.tapToGoAfterRevive.SetActive(true);
            endGame = false;
            revived = true;
            Singleton<MyFirebaseAnalytics>.Instance.LogEvent("videoads_show");
        }
    }
    private void OnCompleteIntertialAds(bool isSuccess)
    {

    }
    private void OnCompleteBannerAds(bool isSuccess)
    {

    }



    #endregion
}
