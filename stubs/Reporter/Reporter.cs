// Stand-in for the Reporter log viewer asset: keeps itself across scene loads, keeps the log lines it
// sees and draws the recent ones with GUI.Label when ReporterGUI hands it the GUI pass.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    const int shown = 5;
    readonly List<string> lines = new List<string>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Application.logMessageReceived += Keep;
    }

    void OnDestroy() => Application.logMessageReceived -= Keep;

    void Keep(string condition, string stackTrace, LogType type) => lines.Add(condition);

    public void OnGUIDraw()
    {
        int first = System.Math.Max(0, lines.Count - shown);
        for (int i = first; i < lines.Count; i++)
            GUI.Label(new Rect(0, 40 + (i - first) * 30, Screen.width, 30), "log: " + lines[i], new GUIStyle());
    }
}
