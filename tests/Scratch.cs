using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Scratch : GameTest
{
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void PlayLevel(int level)
    {
        UserData.CurrentLevel = level;
        if (level == 4) System.IO.File.Copy("/work/main/songs/Horizon.mp3", dataDir + "/04_Horizon.mp3");
        Start("Main");
        Run("tap");
        for (int s = 0; s < 40; s++)
        {
            Drive.For(1);
            Console.Error.WriteLine(Host.Commands.Show().Split('\n')[1] + " coins " + TextOf("Coins"));
        }
        Console.Error.WriteLine(Host.Commands.Show());
    }
}
