/*
 * Drives one level-select button, using only PlayerPrefs key presence to decide whether a level is
 * unlocked. Start marks the first three levels unlocked, takes its level from its position among
 * siblings, and fills in names and stars. OnPressed chooses one of three paths. An unlocked level
 * that SoundManager reports as downloaded starts the Main scene; an unlocked level that is not
 * downloaded opens MenuScene's download view; a locked level shows a rewarded ad. A successful ad
 * writes the unlock key, refreshes the button and starts the download.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    [SerializeField] private Sprite unlocked;
    [SerializeField] private Sprite locked;
    [SerializeField] private Sprite rewardAdsSprite;
    [SerializeField] private Sprite starYellow;
    [SerializeField] private Image background;
    [SerializeField] private Text songNameText, autherNameText;
    [SerializeField] private Image[] stars;
    [SerializeField] private Button buttonPlay;
    
    /// <summary>
    /// Cached from the key check in SetLevel and set true after a successful ad; OnPressed reads
    /// this rather than PlayerPrefs.
    /// </summary>
    private bool isUnlock;
    private int level;

    private void Start()
    {
        // Only whether the key exists matters, so existing keys are left untouched; a first run
        // creates levelUnlock_1 to levelUnlock_3.
        for (int i = 0; i < 3; i++)
        {
            var key = UserData.levelUnlock + (i + 1);
            if (!PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.SetInt(key, 1);
            }
        }
        // Hierarchy order decides the level: the child at sibling index 2 becomes level 3, so
        // reordering buttons changes their songs.
        var siblingIndex = transform.GetSiblingIndex();
        level = siblingIndex + 1;
        SetLevel(level);
    }

    public void SetLevel(int level)
    {
        songNameText.text = MenuScene.instance.songNames[level - 1];
        autherNameText.text = MenuScene.instance.autherNames[level - 1];

        var hasKey = PlayerPrefs.HasKey(UserData.levelUnlock + level);
        isUnlock = hasKey;
        if (hasKey)
        {
            buttonPlay.image.sprite = unlocked;
            // GetInt returns 0 for a missing key, which leaves every star unchanged; with value 2,
            // only stars[0] and stars[1] turn yellow.
            var starValue = PlayerPrefs.GetInt(StringClass.LEVEL_STARS + level);
            for (int i = 0; i < starValue; i++)
            {
                stars[i].sprite = starYellow;
            }
        }
        else
        {
            buttonPlay.image.sprite = rewardAdsSprite;
        }
    }

    /// <summary>
    /// Repeats SetLevel's sprite and star refresh without touching texts or isUnlock, for use after
    /// an ad unlock.
    /// </summary>
    private void UpdateLevelButton()
    {
        var hasKey = PlayerPrefs.HasKey(UserData.levelUnlock + level);
        if (hasKey)
        {
            buttonPlay.image.sprite = unlocked;
            var starValue = PlayerPrefs.GetInt(StringClass.LEVEL_STARS + level);
            for (int i = 0; i < starValue; i++)
            {
                stars[i].sprite = starYellow;
            }
        }
        else
        {
            buttonPlay.image.sprite = rewardAdsSprite;
        }
    }

    public void OnPressed()
    {
        if (isUnlock)
        {
            if (SoundManager.instance.CheckMusicHasDownloaded(level))
            {
                UserData.CurrentLevel = level;
                Singleton<TransitionScene>.Instance.ChangeScene("Main");
                SoundManager.instance.StopBgMusic();
            }
            else
            {
                PopDownLoadView();
            }
        }
        else
        {
            Debug.Log("click xem quang cao");
            OnClickRewardAds();
        }
    }

    private void OnClickRewardAds() {
        Singleton<MyMoney>.Instance.ShowRewardAds(OnCompleteRewardAds);
    }

    private void OnCompleteRewardAds(bool isSuccess) {
        if (isSuccess) {
            isUnlock = true;
            // The key is written before UpdateLevelButton so that the refresh reads the level as
            // unlocked.
            PlayerPrefs.SetInt(UserData.levelUnlock + level, 1);
            UpdateLevelButton();
            // The download starts straight after unlocking, without a second press.
            PopDownLoadView();
            
        } else {
            MenuScene.instance.OnNoAds();
        }
    }

    private void PopDownLoadView() {
        // The download view is shared, so this button's texts are copied in, and DownloadMusicAt
        // records the level for MenuScene.OnButtonDownload.
        MenuScene.instance.downloadView.bg.SetActive(true);
        MenuScene.instance.downloadView.songNameText.text = songNameText.text;
        MenuScene.instance.downloadView.songAutherText.text = autherNameText.text;
        Debug.Log("level button " + level);
        MenuScene.instance.DownloadMusicAt(level);
    }
}
