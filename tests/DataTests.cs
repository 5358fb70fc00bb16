/*
 * Checks the music data that MusicDataSO loads against the files under streaming assets, and the
 * levels the Main scene builds from that data. The first test parses under a German culture and
 * compares beat times with an invariant parse of the CSV. The second plants a truncated copy of a
 * note file to drive the loader's error path, then removes it. The third starts each of the four
 * levels in turn and checks coin counts, loop lengths, star pieces and the finish line.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void BeatFilesLoadInLevelOrderWithTheirTimes()
    {
        Engine.Reset();
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so a loader that parsed the CSV times with the
        // current culture would misread them here; the culture is restored right after OnEnable,
        // so the asserts and later tests run under the usual culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var data = ScriptableObject.CreateInstance<MusicDataSO>();
        Engine.Send(data, "OnEnable");
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(new[] { "01_Sunrise", "02_Highway", "03_Neon", "04_Horizon" }, data.musicDatas.Select(m => m.fileName));
        var csv = File.ReadAllLines(Application.streamingAssetsPath + "/MusicDataAsset/01_Sunrise.csv");
        // The CSV has one line more than there are parsed beats, and csv[1] holds the first beat,
        // with its time in the second comma-separated field.
        Assert.Equal(csv.Length - 1, data.musicDatas[0].musicTimeLines.Count);
        Assert.Equal(float.Parse(csv[1].Split(',')[1], CultureInfo.InvariantCulture), data.musicDatas[0].musicTimeLines[0].timeline);
        var highway = data.musicDatas[1].musicTimeLines.Select(t => t.timeline).ToList();
        Assert.Equal(50, highway.Count);
        // Highway's 50 beats must come out in ascending time order.
        Assert.Equal(highway.OrderBy(t => t), highway);
    }

    [Fact]
    public void CutShortNoteFileReachesTheErrorPath()
    {
        Engine.Reset();
        var cut = Application.streamingAssetsPath + "/MusicDataAsset/99_Cut.bin";
        var whole = File.ReadAllBytes(Application.streamingAssetsPath + "/MusicDataAsset/02_Highway.bin");
        // Writes the first half of the Highway note file as 99_Cut.bin. The loader is expected to
        // log an "Error:" line for it and still keep exactly the four real levels, and the finally
        // block deletes the file so other tests load the usual set.
        File.WriteAllBytes(cut, whole.Take(whole.Length / 2).ToArray());
        try
        {
            var data = ScriptableObject.CreateInstance<MusicDataSO>();
            Assert.Equal(4, data.musicDatas.Count);
            Assert.Contains(Log, l => l.StartsWith("Error:"));
        }
        finally
        {
            File.Delete(cut);
        }
    }

    [Fact]
    public void EachLevelIsLaidToItsFinishLineWithCoinsAndStars()
    {
        for (int level = 1; level <= 4; level++)
        {
            UserData.CurrentLevel = level;
            Start("Main");
            var track = Find("level" + level).transform;
            var pieces = Enumerable.Range(0, track.childCount).Select(i => track.GetChild(i)).ToList();
            var beats = SoundManager.instance.musicData.musicDatas[level - 1].musicTimeLines.Count;
            // Up to four beats may lack a coin, so the count lies between beats - 4 and beats; for
            // example, 50 beats allow 46 to 50 coins.
            Assert.InRange(track.GetComponentsInChildren<Coin>().Length, beats - 4, beats);
            foreach (var loop in track.GetComponentsInChildren<CircleWay>())
                Assert.Equal(6 + 11.775f, loop.endWay.GetComponent<Way>().musicCoinMark - loop.firstWay.GetComponent<Way>().musicCoinMark, 3);
            Assert.Equal(3, pieces.Count(p => p.tag == "star"));
            int finish = pieces.FindIndex(p => p.GetComponent<FinishLine>() != null);
            Assert.True(finish > pieces.FindLastIndex(p => p.tag == "star"));
            // The finish line comes after the last star piece and has exactly two pieces after it,
            // since pieces.Count - finish counts the finish line itself plus those two.
            Assert.Equal(3, pieces.Count - finish);
            Engine.Reset();
        }
    }
}
