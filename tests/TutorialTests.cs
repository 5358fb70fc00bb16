/*
 * Plays the tutorial scene through the test host and checks the TutorialManager step, the hint
 * text and the car's motion. RunUntilStep advances frames until a step is reached, and PlayTurn
 * uses it to hold through one turn and let go. The turns use steps 1 to 3 and 5 to 7, and a drift
 * point only moves the tutorial on at step 0 or 4.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    static TutorialManager Tutorial => Object.FindObjectOfType<TutorialManager>();
    static PlayerMovement Car => Drive.Car;
    /// <summary>
    /// Null while the text is hidden, so asserts tell a hidden hint apart from empty text.
    /// </summary>
    static string Hint => Tutorial.tutorialText.gameObject.activeSelf ? Tutorial.tutorialText.text : null;

    static void RunUntilStep(int step)
    {
        // The 600-frame cap stops an endless loop, and the assert then reports the step actually
        // reached.
        for (int i = 0; i < 600 && Tutorial.step != step; i++) Engine.Step();
        Assert.Equal(step, Tutorial.step);
    }

    /// <summary>Holds at each "Touch and hold" and lets go at each "Release Touch".</summary>
    static void PlayTurn(int holdStep)
    {
        RunUntilStep(holdStep);
        Run("press");
        // Two steps after the hold step comes "Release Touch", for example 3 after 1.
        RunUntilStep(holdStep + 2);
        Run("release", "wait 0.2");
    }

    [Fact]
    public void TapStartsTheCarAndTheFirstDriftPointAsksToHold()
    {
        Start("Tutorial");
        Assert.True(Find("TapToStart").activeSelf);
        Run("tap", "wait 0.5");
        Assert.False(Find("TapToStart").activeSelf);
        Assert.True(Car.GetCarVelocity().y > 6);
        RunUntilStep(1);
        Assert.Equal("Touch and hold!!", Hint);
        Assert.True(Car.GetCarVelocity().magnitude < 0.1f);
    }

    [Fact]
    public void EarlyReleaseStepsBackThenTheTurnAsksForRelease()
    {
        Start("Tutorial");
        Run("tap");
        RunUntilStep(1);
        // Pressing moves the tutorial to step 2, and an early release drops it back to 1 with
        // "Keep Touch!!" while the car stays put.
        Run("press", "wait 0.3");
        Assert.Equal(2, Tutorial.step);
        Run("release", "wait 0.2");
        Assert.Equal(1, Tutorial.step);
        Assert.Equal("Keep Touch!!", Hint);
        var stopped = (Vector2)Car.transform.position;
        Run("wait 0.5");
        Assert.Equal(stopped, (Vector2)Car.transform.position);
        Run("press");
        RunUntilStep(3);
        Assert.Equal("Release Touch", Hint);
        Run("release", "wait 0.5");
        Assert.True(Car.GetCarVelocity().x > 6);
        Assert.Equal(4, Tutorial.step);
    }

    [Fact]
    public void OnlyStepsZeroAndFourReactToADriftPoint()
    {
        Start("Tutorial");
        foreach (var step in new[] { 1, 2, 3, 5, 8 })
        {
            // Calls the drift check directly, so only its step handling is tested.
            Tutorial.step = step;
            Tutorial.DetectDriftPoint();
            Assert.Equal(step, Tutorial.step);
        }
        Tutorial.step = 4;
        Tutorial.DetectDriftPoint();
        Assert.Equal(5, Tutorial.step);
        Assert.Equal(InputType.touch, Tutorial.inputType);
    }

    [Fact]
    public void BothTurnsLeadToTheWinPanelAndHome()
    {
        Start("Tutorial");
        Run("tap");
        PlayTurn(1);
        Assert.True(Car.GetCarVelocity().x > 6);
        // The second turn starts at step 5 and sends the car up again.
        PlayTurn(5);
        Assert.True(Car.GetCarVelocity().y > 6);
        Assert.True(Logged("Analytics: passed_tutorial_1") && Logged("Analytics: passed_tutorial_2"));
        Run("wait 2");
        Assert.True(Find("WinPanel").activeSelf);
        Assert.Equal(Vector3.one, Find("WinNextButton").transform.localScale);
        Assert.False(SoundManager.instance.GetMusic().isPlaying);
        Run("click WinHomeButton", "wait 0.6");
        Assert.Equal("Menu", Engine.sceneName);
    }

    [Fact]
    public void HittingAWallReloadsTheTutorial()
    {
        Start("Tutorial");
        Run("tap");
        PlayTurn(1);
        // An upward push after the first turn, while the car moves right, makes it hit a wall, so
        // the scene reloads at step 0 with the car at its start.
        Car.GetComponent<Rigidbody2D>().velocity = Vector2.up * 7;
        Run("wait 1");
        Assert.Equal("Tutorial", Engine.sceneName);
        Assert.Equal(0, Tutorial.step);
        Assert.Equal(new Vector2(0, -6.23f), (Vector2)Car.transform.position);
    }
}
