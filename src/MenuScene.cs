/*
 * Runs the menu scene. Awake exposes the scene object through a static instance. A first launch
 * sends the player straight to level 1, and later launches fade the overlay in, pulse the endless
 * button and move the backgrounds with a scroll view. LevelButton calls DownloadMusicAt, which
 * stores the level and starts a coroutine. That coroutine fetches the song from linkDownload,
 * reports progress to downloadView, writes the bytes to persistent storage and then sets the
 * HAS_DOWNLOAD flag. The view's StopDownLoadAction stops the running download, and
 * OnButtonDownload opens the level that was stored last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.IO;
using UnityEngine.Networking;

public class MenuScene : MonoBehaviour
{
    private static MenuScene _instance;
    /// <summary>
    /// Holds whichever MenuScene ran Awake last; LevelButton reads the name, link and view fields
    /// through it.
    /// </summary>
    public static MenuScene instance { get { return _instance; } }
    private float fadeTime = 0.5f;
    public Button endlessBtn;
    public Image[] backgrounds;
    float paralaxOffset = 10;
    Vector2 currentScrollPos = Vector2.zero;
    /// <summary>
    /// songNames, autherNames and linkDownload are parallel arrays indexed by level - 1.
    /// </summary>
    public string[] songNames;
    public string[] autherNames;
    public string[] linkDownload;
    public Text unlockWarning;
    public DownloadView downloadView;
    [SerializeField] private Image overlay;
    /// <summary>
    /// Starting local y of each background, captured in Start; the parallax scales these values by
    /// the scroll position.
    /// </summary>
    float[] endValueBg;
    public Action OnFinishDownload;
    /// <summary>
    /// The last level passed to DownloadMusicAt; it stays 0 until a download is requested.
    /// </summary>
    int levelDownload;
    /// <summary>
    /// Handle of the running download; it is cleared on success so that OnStopDownload has nothing
    /// to stop.
    /// </summary>
    Coroutine downloadCorotine;
    private void Awake()
    {
        _instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;
        // The flag is saved before loading, so only the very first launch jumps directly to level
        // 1, without the fade transition.
        if (!PlayerPrefs.HasKey("TutorialLoaded")) {
            PlayerPrefs.SetInt("TutorialLoaded", 1);
            UserData.CurrentLevel = 1;
            SceneManager.LoadScene("Main");
            if (SoundManager.instance) SoundManager.instance.StopBgMusic();
        }
        //transition
        overlay.gameObject.SetActive(true);
        overlay.DOFade(0, fadeTime);
        // Loops of -1 repeat forever, and Yoyo scales back and forth between the current scale and
        // 1.07.
        endlessBtn.transform.DOScale(1.07f, 0.5f).SetLoops(-1, LoopType.Yoyo);

        endValueBg = new float[backgrounds.Length];
        for (int i = 0; i < endValueBg.Length; i++)
        {
            endValueBg[i] = backgrounds[i].transform.localPosition.y;
        }

        downloadView.StopDownLoadAction += OnStopDownload;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnButtonLevel()
    {
        GameManager.playType = PlayType.classic;
        Singleton<TransitionScene>.Instance.ChangeScene("Menu");
    }

    public void OnButtonEndless()
    {
        GameManager.playType = PlayType.endless;
        Singleton<TransitionScene>.Instance.ChangeScene("Main");
        SoundManager.instance.StopBgMusic();
    }

    public void LoadFile()
    {
        Load(Application.streamingAssetsPath + "/Content_Sample.bin");
    }

    void Load(string stringBytes)
    {
        StartCoroutine(IELoadFile(stringBytes));
    }
    IEnumerator IELoadFile(string path)
    {
        WWW www = new WWW(path);
        yield return www;

        // Reads one length-prefixed string from the bundled binary asset and logs it.
        TextAsset asset = www.assetBundle.LoadAsset("myBinaryAsText", typeof(TextAsset)) as TextAsset;
        Stream s = new MemoryStream(asset.bytes);
        BinaryReader sr = new BinaryReader(s);
        Debug.Log(sr.ReadString());

        s.Close();
        sr.Close();
        // Unloaded so that the next load can open the same bundle.
        www.assetBundle.Unload(false);
    }

    public void OnButtonDownload()
    {
        Debug.Log("levelDownload " + levelDownload);
        UserData.CurrentLevel = levelDownload;
        Singleton<TransitionScene>.Instance.ChangeScene("Main");
        SoundManager.instance.StopBgMusic();
    }

    public void DownloadMusicAt(int level)
    {
        levelDownload = level;
        Debug.Log("DownloadMusicAt " + levelDownload);
        // Level 1 uses linkDownload[0].
        var link = linkDownload[level - 1];

        downloadCorotine = StartCoroutine(IEDownloadMusic(link, level));
    }

    IEnumerator IEDownloadMusic(string link, int level)
    {
        Debug.Log("link " + link);
        DownloadHandlerAudioClip a = new DownloadHandlerAudioClip(link, AudioType.OGGVORBIS);
        a.compressed = false;
        a.streamAudio = true;
        UnityWebRequest www = UnityWebRequest.Get(link);
        var asyncOp = www.SendWebRequest();

        // Progress is polled once per frame until the handler finishes.
        while (!www.downloadHandler.isDone)
        {
            var rater = www.downloadProgress;
            // A raw progress of exactly 1 is shown as 0 inside the loop, so the bar reaches full
            // only through DownloadPercent(1f) on success.
            if (rater == 1)
            {
                rater = 0;
            }
            downloadView.DownloadPercent(rater);
            yield return null;
        }
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            downloadView.Reset();
            downloadView.downloadFailText.gameObject.SetActive(true);
            this.DependAction(5, () =>
            {
                downloadView.downloadFailText.gameObject.SetActive(false);
            });
            Debug.Log(www.error);
        }
        else
        {
            downloadView.DownloadPercent(1f);

            var dataBytes = www.downloadHandler.data;
            // The level is padded to two digits and joined to the last URL segment: level 7 with a
            // link ending in song.ogg gives 07_song.ogg, and level 12 gives 12_song.ogg.
            var fileName = (level < 10 ? "0" + level.ToString() : level.ToString()) + "_" + link.Substring(link.LastIndexOf("/") + 1);
            Debug.Log("fileName " + fileName);
            var currentPath = GetCurrentPath() + fileName;
            Debug.Log("path " + currentPath);
            // WriteAllBytes replaces any file already at this path.
            File.WriteAllBytes(currentPath, dataBytes);

            OnFinishDownload?.Invoke();
            downloadView.downloadBtn.interactable = true;
            downloadCorotine = null;

            // The HAS_DOWNLOAD flag is written only after the frame ends, so OnFinishDownload
            // handlers run before the flag exists.
            yield return new WaitForEndOfFrame();
            PlayerPrefs.SetInt(StringClass.HAS_DOWNLOAD + level, 1);
        }
    }

    void OnStopDownload()
    {
        // After a success the handle is null, so a stop request does nothing.
        if (downloadCorotine != null)
            StopCoroutine(downloadCorotine);
    }

    public void OnSongBGScrollViewChange(Vector2 pos)
    {
        if (pos.y - currentScrollPos.y < 0)
        {
            ParalaxBacgrounds(pos);
        }
        else
        {
            ParalaxBacgrounds(pos);
        }
        currentScrollPos = pos;
    }

    void ParalaxBacgrounds(Vector2 pos)
    {
        for (int i = 1; i < backgrounds.Length; i++)
        {
            // Index 0 never moves; each other background tweens to its starting y times pos.y over
            // one frame's deltaTime, for example 400 × 0.5 gives 200.
            backgrounds[i].transform.DOLocalMoveY(endValueBg[i] * pos.y, Time.deltaTime);
        }
    }

    public void OnNoAds()
    {
        // Resetting to y 200 and killing the running tweens makes repeated calls restart the
        // animation instead of stacking it.
        unlockWarning.transform.localPosition = new Vector3(0, 200, 0);
        DOTween.Kill(unlockWarning.transform);
        DOTween.Kill(unlockWarning);

        unlockWarning.DOFade(1, 0.2f);
        unlockWarning.transform.DOScale(1.2f, 0.1f);
        // The text rises to about y 300 over 1.4 s and fades out from 1.2 s; its scale pops to 1.2
        // and settles back to 1.
        unlockWarning.transform.DOLocalMoveY(unlockWarning.transform.localPosition.y + 100, 1.4f);
        unlockWarning.DOFade(0, 0.5f).SetDelay(1.2f);
        unlockWarning.transform.DOScale(1f, 0.1f).SetDelay(0.1f);
    }

    public static string GetCurrentPath()
    {
        // Ends with a slash so that a file name can be appended directly.
        return Application.persistentDataPath + "/";
    }
}
