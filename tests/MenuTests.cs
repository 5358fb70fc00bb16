/*
 * Exercises the Menu scene: the first-launch redirect, the level list with its songs, locks and
 * stars, unlocking by rewarded ad, and downloading a locked level's song. It also covers muting,
 * scrolling and service start-up. SongServer serves files from the songs folder beside
 * Application.dataPath when SONG_SERVER points at it, while the failure test points SONG_SERVER at
 * a free port with no listener. Each download test sets the variable only around Start and clears
 * it in a finally block, so no later test sees it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>Serves songs/ over http on a free loopback port, as the song server does.</summary>
public sealed class SongServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;

    public static int FreePort()
    {
        // Binding port 0 lets the system pick an unused loopback port, which is read and then
        // released at once.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public SongServer()
    {
        Url = "http://127.0.0.1:" + FreePort();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        // Serve runs on a pool thread, so the constructor returns while requests are answered in
        // the background.
        Task.Run(Serve);
    }

    async Task Serve()
    {
        var songs = Path.Combine(Application.dataPath, "..", "songs");
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Dispose closes the listener, and returning here ends the
            // serving loop.
            try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
            // Only the last path segment is kept, so a request for /a/Horizon.mp3 is answered from
            // songs/Horizon.mp3, and a name that is not in songs gets a 404.
            var file = Path.Combine(songs, Path.GetFileName(context.Request.Url.AbsolutePath));
            if (File.Exists(file))
            {
                var bytes = File.ReadAllBytes(file);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}

public class MenuTests : GameTest
{
    /// <summary>
    /// The Play button's sprite shows the level's state: "unlocked", or "rewardAds" for a locked
    /// level.
    /// </summary>
    static Sprite PlaySprite(int level) => Get<Button>("Level" + level + "/Play").image.sprite;

    [Fact]
    public void FirstLaunchGoesToLevelOneAndLaterLaunchesStayOnTheFadedInMenu()
    {
        // Level 3 is stored first, so the assert on level1 shows that a first launch still goes to
        // level 1.
        UserData.CurrentLevel = 3;
        Start("Menu", firstLaunch: true);
        Run("wait 0.1");
        Assert.Equal("Main", Engine.sceneName);
        Assert.NotNull(Find("level1"));
        // A relaunch, now with the tutorial key saved, stays on Menu, and within a second the menu
        // overlay has faded to alpha 0.
        Host.Scenes.Start();
        Run("wait 1");
        Assert.Equal("Menu", Engine.sceneName);
        Assert.Equal(0, Get<Image>("MenuOverlay").color.a, 3);
    }

    [Fact]
    public void LevelListShowsSongsLocksAndSavedStars()
    {
        Engine.Reset();
        PlayerPrefs.SetInt("levelStars_2", 2);
        Start();
        Assert.Equal("Neon", TextOf("Level3/SongName"));
        Assert.Equal("Lena Hart", TextOf("Level4/Author"));
        Assert.Equal("unlocked", PlaySprite(3).name);
        // Level 3 needs no unlock and level 4 starts locked; levelStars_2 = 2 turns two of level
        // 2's three stars yellow.
        Assert.Equal("rewardAds", PlaySprite(4).name);
        Assert.Equal(new[] { "starYellow", "starYellow", "starGrey" },
            Array.ConvertAll(new[] { 1, 2, 3 }, s => Get<Image>("Level2/Star" + s).sprite.name));
    }

    [Fact]
    public void UnlockIsJudgedByTheKeyNotItsValue()
    {
        Engine.Reset();
        // A stored 0 still unlocks level 4, because only the key's presence counts.
        PlayerPrefs.SetInt("levelUnlock_4", 0);
        Start();
        Assert.Equal("unlocked", PlaySprite(4).name);
    }

    [Fact]
    public void PlayingAnUnlockedLevelFadesIntoItsLevel()
    {
        Start();
        Run("wait 0.5");
        Assert.True(Find("MusicBg").GetComponent<AudioSource>().isPlaying);
        Run("click Level2/Play", "wait 0.1");
        Assert.False(Find("MusicBg").GetComponent<AudioSource>().isPlaying);
        Assert.True(Get<Image>("Overlay").color.a > 0);
        Run("wait 0.5");
        Assert.Equal("Main", Engine.sceneName);
        Assert.Equal("02_Highway", SoundManager.instance.GetMusic().clip.name);
    }

    [Fact]
    public void LockedLevelIsUnlockedByTheRewardedAdOrWarnsWithoutOne()
    {
        Start();
        // After a failed ad, no key is written, the warning is almost opaque and no download panel
        // opens; a finished ad writes the key, swaps the sprite and opens the download panel for
        // the Horizon song.
        Advertisement.simulatedResult = ShowResult.Failed;
        Run("click Level4/Play", "wait 0.3");
        Assert.False(PlayerPrefs.HasKey("levelUnlock_4"));
        Assert.True(Get<Text>("UnlockWarning").color.a > 0.9f);
        Assert.False(Find("DownloadPanel").activeSelf);
        Advertisement.simulatedResult = ShowResult.Finished;
        Run("click Level4/Play", "wait 0.1");
        Assert.True(PlayerPrefs.HasKey("levelUnlock_4"));
        Assert.Equal("unlocked", PlaySprite(4).name);
        Assert.True(Find("DownloadPanel").activeSelf);
        Assert.Equal("Horizon", TextOf("DownloadSong"));
    }

    [Fact]
    public void DownloadSavesTheSongAndPlaysTheLevelWithIt()
    {
        using (var server = new SongServer())
        {
            // The variable is cleared before the click on Play, so the test relies on the address
            // being taken during Start; the finally block clears it even if Start throws.
            Environment.SetEnvironmentVariable("SONG_SERVER", server.Url);
            try
            {
                Start();
                Assert.False(SoundManager.instance.CheckMusicHasDownloaded(4));
                Run("click Level4/Play", "wait 0.5");
            }
            finally
            {
                Environment.SetEnvironmentVariable("SONG_SERVER", null);
            }
        }
        // These checks run after the server is closed, so they see only what the download has
        // already saved.
        Assert.Equal("100%", TextOf("Percent"));
        Assert.True(Get<Button>("PlayDownloaded").interactable);
        // The served Horizon.mp3 must be saved byte for byte as 04_Horizon.mp3 in this test's data
        // folder, after which level 4 counts as downloaded.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Application.dataPath, "..", "songs", "Horizon.mp3")), File.ReadAllBytes(Path.Combine(dataDir, "04_Horizon.mp3")));
        Assert.True(SoundManager.instance.CheckMusicHasDownloaded(4));
        Run("click PlayDownloaded", "wait 0.6");
        Assert.Equal("Main", Engine.sceneName);
        Assert.NotNull(Find("level4"));
        // The level is then played with the downloaded song, whose length must be about 29.4 s,
        // compared at zero decimal places.
        Assert.Equal(29.4f, SoundManager.instance.GetMusicLenght(), 0);
    }

    [Fact]
    public void FailedDownloadShowsTheFailureForFiveSecondsAndClosingResets()
    {
        // A free port with nothing listening makes the download fail within the 0.2 s the test
        // waits.
        Environment.SetEnvironmentVariable("SONG_SERVER", "http://127.0.0.1:" + SongServer.FreePort());
        try
        {
            Start();
        }
        finally
        {
            Environment.SetEnvironmentVariable("SONG_SERVER", null);
        }
        Run("click Level4/Play", "wait 0.2");
        Assert.True(Find("DownloadFail").activeSelf);
        // A failed download saves no hasDownload_4 key. The failure notice hides after five
        // seconds, and closing the panel resets it to 0% and disables PlayDownloaded.
        Assert.False(PlayerPrefs.HasKey("hasDownload_4"));
        Run("wait 5");
        Assert.False(Find("DownloadFail").activeSelf);
        Run("click CloseDownload");
        Assert.False(Find("DownloadPanel").activeSelf);
        Assert.Equal("0%", TextOf("Percent"));
        Assert.False(Get<Button>("PlayDownloaded").interactable);
    }

    [Fact]
    public void CheckMusicHasDownloadedByLevel()
    {
        Start();
        var sound = SoundManager.instance;
        // Level 5 gives false, level 3 counts as present without any download, and level 4 counts
        // only once hasDownload_4 is set.
        Assert.False(sound.CheckMusicHasDownloaded(5));
        Assert.True(sound.CheckMusicHasDownloaded(3));
        Assert.False(sound.CheckMusicHasDownloaded(4));
        PlayerPrefs.SetInt("hasDownload_4", 1);
        Assert.True(sound.CheckMusicHasDownloaded(4));
    }

    [Fact]
    public void EndlessAndLevelsButtonsSetThePlayModeAndChangeScene()
    {
        Start();
        Run("click EndlessButton", "wait 0.6");
        Assert.Equal(PlayType.endless, GameManager.playType);
        Assert.Equal("Main", Engine.sceneName);
        Assert.False(Find("RunPowerBar").activeSelf);
        Run("scene Menu", "click LevelsButton", "wait 0.6");
        Assert.Equal(PlayType.classic, GameManager.playType);
        Assert.Equal("Menu", Engine.sceneName);
    }

    [Fact]
    public void SoundToggleMutesAcrossLaunchesAndMenuMusicMovesOn()
    {
        Start();
        // Muting survives a trip to Main and back, and a relaunch through Host.Scenes.Start keeps
        // the volume at 0 and the toggle off; unmuting stores mutedGame = 0.
        Run("toggle SoundToggle", "scene Main", "wait 0.1", "scene Menu", "wait 0.1");
        Assert.Equal(0, AudioListener.volume);
        Assert.False(Get<Toggle>("SoundToggle").isOn);
        Host.Scenes.Start();
        Run("wait 0.1");
        Assert.Equal(0, AudioListener.volume);
        Assert.False(Get<Toggle>("SoundToggle").isOn);
        Run("toggle SoundToggle");
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("mutedGame"));
        // 33 s later the menu music must still be playing.
        Run("wait 33");
        Assert.True(Find("MusicBg").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ScrollingTheSongListMovesTheBackgrounds()
    {
        Start();
        // Scrolling the list to 0.5 leaves Background1 at 0 and moves Background2 and Background3
        // to 150 and 300, so each later background moves 150 further.
        Run("scroll SongList 0.5", "wait 0.1");
        Assert.Equal(0, Find("Background1").transform.localPosition.y);
        Assert.Equal(150, Find("Background2").transform.localPosition.y, 2);
        Assert.Equal(300, Find("Background3").transform.localPosition.y, 2);
    }

    [Fact]
    public void LoadFileLogsTheBundledString()
    {
        Start();
        Run("click LoadFileButton", "wait 0.1", "click LoadFileButton", "wait 0.1");
        // Each click logs the bundled string once, so two clicks give exactly two matching lines.
        Assert.Equal(2, Log.Count(l => l == "Sample content from the bundle"));
    }

    [Fact]
    public void FpsAndLogViewerDrawAndServicesStart()
    {
        Start();
        Run("wait 0.2");
        Assert.Equal("YOUR_APPSFLYER_DEV_KEY", AppsFlyer.devKey);
        Assert.True(Firebase.Analytics.FirebaseAnalytics.collectionEnabled);
        // Within 0.2 s, a label ending in "fps)" has been drawn and the log viewer shows the
        // analytics sign-up line.
        Assert.Contains(GUI.labels, l => l.EndsWith("fps)"));
        Assert.Contains(GUI.labels, l => l == "log: Analytics: user sign_up_method=Google");
    }
}
