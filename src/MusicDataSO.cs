/*
 * Builds musicDatas from every file in StreamingAssets/MusicDataAsset each time the asset is
 * enabled. ".meta" files are skipped. ".bin" files are decoded by NoteGeneration at PRO
 * difficulty, with each note's appear time becoming a timeline entry, and any other file is parsed
 * as CSV. In both cases the entry is matched by file name and its timeline list rebuilt, so
 * re-enabling does not add a second entry for a file name already in the list.
 */
using Evvezo.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;


[CreateAssetMenu]
public class MusicDataSO : ScriptableObject
{
    public List<MusicData> musicDatas;


    void OnEnable()
    {
        Debug.Log("MusicDataSO OnEnable");
        string[] allMusicFile = Directory.GetFiles(Application.streamingAssetsPath + "/MusicDataAsset/");
        // The file order decides which level gets which song, so read them sorted by name.
        Array.Sort(allMusicFile, StringComparer.Ordinal);
        for (int i = 0; i < allMusicFile.Length; i++)
        {
            string file = allMusicFile[i];
            if (file.Contains(".meta")) continue;
            if (file.Contains(".bin"))
            {
                // The decoded notes are applied in the success callback; a matching entry is
                // updated in place, and a new one is appended only there.
                NoteGeneration.LoadFileContent(LoadFile(file), Evvezo.Data.Difficulty.PRO, (resSucess)=>   {
                    // Only the ".bin" text is stripped, so "song.bin" becomes "song", and other
                    // dots, unlike in the CSV branch, are kept.
                    string nameF = file.Substring(file.LastIndexOf("/") + 1);
                    nameF = nameF.Replace(".bin", "");

                    var foundData = musicDatas.Find(x => x.fileName == nameF);
                    var musicData = foundData;
                    if (musicData == null)
                    {
                        musicData = new MusicData();
                    }
                    // The matched entry's timeline list is replaced, not appended to.
                    musicData.musicTimeLines = new List<MusicTimeLine>();
                    musicData.fileName = nameF;
                    for (int j = 0; j < resSucess.Count; j++)
                    {
                        MusicTimeLine mtl = new MusicTimeLine();
                        mtl.timeline = resSucess[j].timeAppear;
                        musicData.musicTimeLines.Add(mtl);
                    }
                    if (foundData == null)
                    {
                        musicDatas.Add(musicData);
                    }
                }, (resError)=>{
                    Debug.LogError("Error:" + resError);
                });       
            }
            else
            {
                // Other files are read as comma-separated text, and the first line is skipped as a
                // header. Each later line needs at least five fields. Times use a dot whatever the
                // device locale, and an unparsable time becomes 0. The name is cut at the first
                // dot, so "song.v2.csv" becomes "song". An entry with the same name is replaced in
                // place.
                MusicData musicData = new MusicData();
                string name = file.Substring(file.LastIndexOf("/") + 1);
                name = name.Split('.')[0];
                musicData.fileName = name;
                string[] lines = File.ReadAllLines(file);
                musicData.musicTimeLines = new List<MusicTimeLine>();
                for (int j = 1; j < lines.Length; j++)
                {
                    MusicTimeLine mtl = new MusicTimeLine();
                    string[] parameter = lines[j].Split(',');
                    float timeline = 0;
                    // A line such as "x,12.5,..." gives 12.5; the first field is never read.
                    mtl.timeline = float.TryParse(parameter[1], NumberStyles.Float, CultureInfo.InvariantCulture, out timeline) ? timeline : 0;
                    mtl.TrkName = parameter[2];
                    mtl.nPartGuitar = parameter[3];
                    mtl.vPartGuitar = parameter[4];
                    musicData.musicTimeLines.Add(mtl);
                }
                int foundIndex = musicDatas.FindIndex(x => x.fileName == name);
                if (foundIndex < 0)
                {
                    musicDatas.Add(musicData);
                }
                else
                {
                    musicDatas[foundIndex] = musicData;
                }
            }
        }
    }
    /// <summary>
    /// Returns null for a null, empty or missing path; otherwise it returns the whole file's bytes.
    /// </summary>
    public static byte[] LoadFile(string filePath)
    {
        if (filePath == null || filePath.Length == 0) return null;
        if (File.Exists(filePath))
        {
            return File.ReadAllBytes(filePath);
        }
        return null;
    }
}


[System.Serializable]
public class MusicData
{
    public string fileName;
    public List<MusicTimeLine> musicTimeLines;
}

[System.Serializable]
public class MusicTimeLine
{
    public float timeline;
    public bool meta;
    public string TrkName;
    public string nPartGuitar;
    public string vPartGuitar;
}
