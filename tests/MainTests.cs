/*
 * Exercises the Main scene through host commands and single frame steps. The tests start a level,
 * tap to drive, hold through drift points with Drive, and check the car, song, coins, power bar,
 * result panel, revive, pause, result buttons and endless mode. StartLevel sets
 * UserData.CurrentLevel before Start so that the scene builds that level. Drive.For steers through
 * turns as a player would, while plain "wait" commands leave the car going straight until it hits
 * the next wall.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainTests : GameTest
{
    static GameManager Game => Object.FindObjectOfType<GameManager>();
    static PlayerMovement Car => Drive.Car;
    static Vector2 CarPos => Car.transform.position;

    void StartLevel(int level)
    {
        UserData.CurrentLevel = level;
        Start("Main");
    }

    static void WaitUntil(System.Func<bool> done, float seconds = 20)
    {
        // Steps at 60 frames per simulated second until done returns true or time runs out; for
        // example, 20 seconds allow 1200 steps, and the final assert fails the test if the
        // condition was never reached.
        for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Step();
        Assert.True(done());
    }

    /// <summary>Drives the first turn, then lets the car run into the second one.</summary>
    void CrashAtSecondTurn()
    {
        Run("tap");
        Drive.For(5);
        Run("wait 3");
        // A zero velocity three seconds after the first turn is how the tests recognise the crash.
        Assert.Equal(Vector2.zero, Car.GetCarVelocity());
    }

    [Fact]
    public void LevelIsLaidWithItsSongAndStarMarks()
    {
        StartLevel(1);
        Assert.NotNull(Find("level1"));
        Assert.Equal("01_Sunrise", SoundManager.instance.GetMusic().clip.name);
        var bar = Get<RunPowerBar>("RunPowerBar");
        Assert.All(bar.stars, s => Assert.True(s.gameObject.activeSelf));
        float first = bar.stars[0].transform.localPosition.x, second = bar.stars[1].transform.localPosition.x;
        // The first two star marks sit inside (-300, 0) in increasing order, and the third sits at
        // x 0.
        Assert.True(-300 < first && first < second && second < 0);
        Assert.Equal(0, bar.stars[2].transform.localPosition.x);
    }

    [Fact]
    public void TapStartsCarAndSongThenCameraFollowsAndSpeedRises()
    {
        StartLevel(1);
        Run("wait 1");
        // (0, -6.23) is the car's start, and a second of waiting without a tap leaves it there
        // with the song silent.
        Assert.Equal(new Vector2(0, -6.23f), CarPos);
        Assert.False(SoundManager.instance.GetMusic().isPlaying);
        Run("tap", "wait 2");
        Assert.True(SoundManager.instance.GetMusic().isPlaying);
        Assert.True(Logged("Analytics: start_level_1") && Logged("Analytics: game_start"));
        Assert.True(CarPos.y > 6);
        var camera = Find("Main Camera").transform.position;
        Assert.Equal(CarPos, (Vector2)camera);
        Assert.Equal(3, Game.point);
        Drive.For(8.5f);
        // After 8.5 more seconds of driving, car speed and music pitch have both risen by the same
        // factor, 1.005, checked to four decimals.
        Assert.Equal(PlayerMovement.speedDefault * 1.005f, PlayerMovement.speed, 4);
        Assert.Equal(1.005f, SoundManager.instance.GetMusic().pitch, 4);
        float played = Music / SoundManager.instance.GetMusicLenght();
        // The power bar may trail the played fraction of the song by at most 0.05, but it may
        // never lead it.
        Assert.InRange(Get<RunPowerBar>("RunPowerBar").GetPercentFinished(), played - 0.05f, played);
    }

    [Fact]
    public void HoldingNearDriftPointDriftsAndReleaseEasesOntoTheStraight()
    {
        StartLevel(1);
        // A press 3.3 s after the tap falls near the first drift point; 0.3 s later the spring
        // joint, its line and two trail objects are active, and the car has turned to move right.
        Run("tap", "wait 3.3", "press", "wait 0.3");
        Assert.True(Car.GetComponent<SpringJoint2D>().enabled);
        Assert.True(Car.GetComponent<LineRenderer>().enabled);
        Assert.Equal(2, Find("Trails").transform.childCount);
        Assert.True(Car.GetCarVelocity().x > 0);
        Run("wait 0.3", "release", "wait 1");
        Assert.False(Car.GetComponent<SpringJoint2D>().enabled);
        // After the release the car's z angle lies between 265 and 275, and it has eased onto the
        // straight at y of about 20.557, moving right faster than 3.4.
        Assert.InRange(Car.transform.eulerAngles.z, 265, 275);
        Assert.Equal(20.557f, CarPos.y, 1);
        Assert.True(Car.GetCarVelocity().x > 3.4f);
    }

    [Fact]
    public void DriftAttachesOnlyFromTheEntrySide()
    {
        StartLevel(1);
        Run("tap", "wait 3", "press", "wait 0.05");
        var spring = Car.GetComponent<SpringJoint2D>();
        // With the button held from 3 s, the drift attaches only once the car reaches y 17.85:
        // every step before that must leave the spring off, and within 0.05 s after it the spring
        // is on.
        while (CarPos.y < 17.85f)
        {
            Assert.False(spring.enabled);
            Engine.Step();
        }
        Run("wait 0.05");
        Assert.True(spring.enabled);
    }

    [Fact]
    public void ReleaseFarOffTheNewHeadingKeepsTheDriftVelocity()
    {
        StartLevel(1);
        Run("tap", "wait 3.3", "press");
        // Releasing while the velocity is still only a little over 8° off straight up, far from
        // the new rightward heading, must leave the velocity more than 75° from right and
        // unchanged 0.1 s later.
        WaitUntil(() => Vector2.Angle(Car.GetCarVelocity(), Vector2.up) > 8);
        Run("release", "wait 0.05");
        var velocity = Car.GetCarVelocity();
        Assert.True(Vector2.Angle(velocity, Vector2.right) > 75);
        Run("wait 0.1");
        Assert.Equal(velocity, Car.GetCarVelocity());
    }

    [Fact]
    public void CoinsAddToTheSavedTotalAndPacingFollowsTheBeat()
    {
        StartLevel(1);
        PlayerPrefs.SetInt("coinSave", 10);
        // coinSave is set after the scene has loaded once, so Main is loaded again to start from
        // the 10 saved coins.
        Engine.LoadScene("Main");
        Run("tap", "wait 2.5");
        int coins = int.Parse(TextOf("Coins"));
        Assert.True(coins > 10);
        Assert.Equal(coins, PlayerPrefs.GetInt("coinSave"));
        Assert.Contains(Engine.LiveObjects, g => g.name == "coinPicked(Clone)");
    }

    [Fact]
    public void CoinsThroughTheTurnsArePickedOnTheirBeats()
    {
        StartLevel(1);
        Run("tap");
        var coins = Engine.LiveObjects.Select(g => g.GetComponent<Coin>()).Where(c => c != null).ToList();
        int picked = 0;
        for (int f = 0; f < 60 * 12; f++)
        {
            // For(seconds) truncates seconds * 60, so 1.01/60 gives exactly one frame, and the
            // extra 0.01 keeps float rounding from giving zero; the 720 single frames cover 12
            // seconds and catch each coin on the frame it was destroyed.
            Drive.For(1.01f / 60);
            // A destroyed coin compares false as a Unity object. Each coin picked in this frame
            // must have been taken from 0.15 s before its beat to 0.05 s after it, and it is then
            // dropped from the list so it is counted once.
            foreach (var coin in coins.Where(c => !c).ToList())
            {
                Assert.InRange(Music - coin.timeLine, -0.15f, 0.05f);
                coins.Remove(coin);
                picked++;
            }
        }
        Assert.True(picked > 15);
    }

    [Fact]
    public void CheckOnTimeAnswersOnTimeSlowOrFast()
    {
        StartLevel(1);
        var music = SoundManager.instance.GetMusic();
        float beat = SoundManager.instance.musicData.musicDatas[0].musicTimeLines[0].timeline;
        // Around the first beat, 0.05 s late counts as on time (0), 0.3 s early gives -1 and 0.15
        // s late gives 1.
        music.time = beat + 0.05f;
        Assert.Equal(0, SoundManager.instance.CheckOnTime());
        music.time = beat - 0.3f;
        Assert.Equal(-1, SoundManager.instance.CheckOnTime());
        music.time = beat + 0.15f;
        Assert.Equal(1, SoundManager.instance.CheckOnTime());
        // PlaySongAtLevel(5) returns the chosen track's file name, and CheckOnTime must then judge
        // against that track's beats, here exactly on its sixth beat.
        string track = SoundManager.instance.PlaySongAtLevel(5);
        music.time = SoundManager.instance.musicData.musicDatas.Find(m => m.fileName == track).musicTimeLines[5].timeline;
        Assert.Equal(0, SoundManager.instance.CheckOnTime());
    }

    [Fact]
    public void CoinsSitWhereTheirBeatsFall()
    {
        StartLevel(1);
        var firstStraights = Find("level1").transform;
        for (int i = 0; i < 2; i++)
            foreach (var coin in firstStraights.GetChild(i).GetComponentsInChildren<Coin>())
            {
                Assert.Equal(0, coin.transform.position.x, 3);
                // A coin's y is its beat time times the default speed, shifted by 5.853 - 12.083 =
                // -6.23, which is the car's start y; at the default speed the car reaches each
                // coin on its beat. On the first two straights x is 0.
                Assert.Equal(5.853f + coin.timeLine * PlayerMovement.speedDefault - 12.083f, coin.transform.position.y, 2);
            }
    }

    [Fact]
    public void SpeedUpSectionAndLoopOnLevelThree()
    {
        StartLevel(3);
        Run("tap");
        // A one-colour palette makes the background check exact: one second into the section the
        // camera background must be red, within a total channel error of 0.01.
        Game.colorsBackground = new[] { Color.red };
        WaitUntil(() => CarPos.y > 20);
        // Past y 20 on level 3, the speed-up section triples the default speed.
        Assert.Equal(PlayerMovement.speedDefault * 3, Car.GetCarVelocity().magnitude, 1);
        Drive.For(1);
        var background = Find("Main Camera").GetComponent<Camera>().backgroundColor;
        Assert.True(Mathf.Abs(background.r - 1) + Mathf.Abs(background.g) + Mathf.Abs(background.b) < 0.01f);
        WaitUntil(() => CarPos.y > 31);
        Assert.InRange(Car.GetCarVelocity().magnitude, PlayerMovement.speedDefault * 0.5f, PlayerMovement.speedDefault * 1.5f);
        var loop = Object.FindObjectOfType<CircleWay>();
        Assert.False(loop.endWay.GetComponent<EdgeCollider2D>().enabled);
        // Before the loop is driven, its end piece has its collider off and sits at z -2.1. After
        // 7 s of driving, the colliders have swapped, the car is more than 2 units above the end
        // piece and it is still moving.
        Assert.Equal(-2.1f, loop.endWay.transform.position.z, 3);
        Drive.For(7);
        Assert.True(loop.endWay.GetComponent<EdgeCollider2D>().enabled);
        Assert.False(loop.firstWay.GetComponent<EdgeCollider2D>().enabled);
        Assert.True(CarPos.y > loop.endWay.transform.position.y + 2);
        Assert.NotEqual(Vector2.zero, Car.GetCarVelocity());
    }

    [Fact]
    public void ThirdStarFinishesTheRunWithFullPercentAndSavedStars()
    {
        StartLevel(1);
        Run("tap");
        // 31 s of driving is enough to reach the third star and the finish of level 1.
        Drive.For(31);
        Assert.True(Logged("star 3"));
        Assert.True(Find("LosePanel").activeSelf);
        Assert.Equal("100%", TextOf("LosePanel/Percent"));
        Assert.All(Find("LosePanel/Stars").GetComponentsInChildren<Image>(), s => Assert.Equal("starYellow", s.sprite.name));
        Assert.Equal(3, PlayerPrefs.GetInt("levelStars_1"));
        Assert.True(Logged("Analytics: first_win_level_1"));
        Assert.False(Find("ReviveButton").activeSelf);
    }

    [Fact]
    public void HittingAWallCrashesAndShowsTheResultAfterTwoSeconds()
    {
        StartLevel(1);
        Run("tap", "wait 4");
        Assert.Equal(Vector2.zero, Car.GetCarVelocity());
        Assert.Equal(Color.black, Car.GetComponent<SpriteRenderer>().color);
        Assert.NotNull(Find("Main Camera").GetComponent<iTween>());
        Assert.True(Logged("Ads: show video -> Finished"));
        Assert.False(Find("LosePanel").activeSelf);
        Run("wait 2");
        Assert.True(Find("LosePanel").activeSelf);
        // A crash four seconds in leaves a one-digit percent, and the panel for this crash offers
        // no revive.
        Assert.Matches("^[0-9]%$", TextOf("LosePanel/Percent"));
        Assert.False(Find("ReviveButton").activeSelf);
    }

    [Fact]
    public void ReviveRestartsOnTheStraightBeforeTheLastDriftPointOncePerRun()
    {
        StartLevel(1);
        CrashAtSecondTurn();
        Run("wait 2");
        Assert.True(Find("ReviveButton").activeSelf);
        Run("click ReviveButton", "wait 1");
        Assert.False(Find("LosePanel").activeSelf);
        Assert.True(Find("TapToGoAfterRevive").activeSelf);
        // The fifth child of level1 is the straight before the last drift point. The car is placed
        // one unit left of its position with z angle 270 and waits there for a tap.
        var straight = Find("level1").transform.GetChild(4);
        Assert.Equal((Vector2)straight.position - Vector2.right, CarPos);
        Assert.Equal(270, Car.transform.eulerAngles.z, 1);
        Run("tap", "wait 0.05");
        // On the tap, the song jumps to the straight's musicCoinMark divided by the default speed,
        // so the car and the beats line up again.
        Assert.Equal(straight.GetComponent<Way>().musicCoinMark / PlayerMovement.speedDefault, Music, 1);
        Assert.True(Car.GetCarVelocity().x > 0);
        Run("wait 3");
        // Left alone, the car crashes again after 3 s, and this time the result panel shows no
        // revive button.
        Assert.Equal(Vector2.zero, Car.GetCarVelocity());
        Run("wait 2");
        Assert.True(Find("LosePanel").activeSelf);
        Assert.False(Find("ReviveButton").activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndSongUntilResumed()
    {
        StartLevel(1);
        Run("tap", "wait 1", "click PauseButton");
        var before = CarPos;
        float song = Music;
        Run("wait 1");
        // While paused, neither the car nor the song time moves over a full second.
        Assert.Equal(before, CarPos);
        Assert.Equal(song, Music);
        Assert.True(Find("PausePanel").activeSelf);
        Assert.False(SoundManager.instance.GetMusic().isPlaying);
        Run("click ResumeButton", "wait 0.5");
        Assert.True(CarPos.y > before.y + 3);
        Assert.True(SoundManager.instance.GetMusic().isPlaying);
    }

    [Fact]
    public void ResultButtonsRetryGoHomeAndGoToTheNextLevel()
    {
        StartLevel(1);
        // Each result button is clicked six seconds after a tap, which gives time to crash and to
        // wait out the panel's delay; Retry puts the car back at its start.
        Run("tap", "wait 6", "click RetryButton", "wait 0.1");
        Assert.Equal(new Vector2(0, -6.23f), CarPos);
        Run("tap", "wait 6", "click NextButton", "wait 0.1");
        Assert.Equal(2, UserData.CurrentLevel);
        Assert.NotNull(Find("level2"));
        Run("tap", "wait 6", "click HomeButton", "wait 0.3");
        // Home changes the scene only after a short delay: after 0.3 s the game is still in Main,
        // and by 0.6 s it is in Menu.
        Assert.Equal("Main", Engine.sceneName);
        Run("wait 0.3");
        Assert.Equal("Menu", Engine.sceneName);
        Run("scene Main", "wait 0.1", "tap", "wait 2.5", "click PauseButton", "click PauseHomeButton", "wait 1");
        Assert.Equal("Menu", Engine.sceneName);
    }

    [Fact]
    public void EndlessModeShowsAndSavesTheHighScore()
    {
        // highScore is stored before the level starts, so the scene shows 2; a six-second endless
        // run must beat it, save the new score and show NewHighScore.
        PlayerPrefs.SetInt("highScore", 2);
        GameManager.playType = PlayType.endless;
        StartLevel(1);
        Assert.False(Find("RunPowerBar").activeSelf);
        Assert.Equal("2", TextOf("HighScore"));
        Run("tap", "wait 6");
        Assert.True(PlayerPrefs.GetInt("highScore") > 2);
        Assert.True(Find("NewHighScore").activeSelf);
        Assert.True(Logged("Analytics: new_highscore") && Logged("Analytics: first_endless"));
    }
}
