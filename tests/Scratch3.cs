using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class Scratch3 : GameTest
{
    [Fact]
    public void Tut()
    {
        Start("Tutorial");
        Run("tap");
        for (int i = 0; i < 60; i++)
        {
            Run("wait 0.1");
            var tm = UnityEngine.Object.FindObjectOfType<TutorialManager>();
            var car = Drive.Car;
            Console.Error.WriteLine($"{Time.time:F2} pos {car.transform.position} v {car.GetCarVelocity()} step {tm.step} text {(tm.tutorialText.gameObject.activeSelf ? tm.tutorialText.text : "-")} heading {car.transform.eulerAngles.z:F0}");
            if (tm.step == 1 || tm.step == 5) Run("press");
            if (tm.step == 3 || tm.step == 7) Run("release");
        }
        Console.Error.WriteLine(Host.Commands.Show());
    }
}
