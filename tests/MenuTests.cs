using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MenuStartsAndRunsItsScripts()
    {
        Start();
        Run("wait 1");
        Assert.Equal("Menu", Engine.sceneName);
        Assert.Equal("Highway", TextOf("Level2/SongName"));
        Assert.Contains(GUI.labels, l => l.EndsWith("fps)"));
    }
}
