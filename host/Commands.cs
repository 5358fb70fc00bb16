// The host's typed commands (DESIGN §7): time, input, UI actions, scene loads and the show report.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; false when it asks to quit.</summary>
        public static bool Run(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            string arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "wait":
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "press":
                    Input.SetMouseButton(true);
                    break;
                case "release":
                    Input.SetMouseButton(false);
                    break;
                case "tap":
                    Input.SetMouseButton(true);
                    Engine.Step();
                    Input.SetMouseButton(false);
                    Engine.Step();
                    break;
                case "click":
                    var button = Find(arg)?.GetComponent<Button>();
                    if (button == null || !button.gameObject.activeInHierarchy || !button.interactable) Console.WriteLine("no active button " + arg);
                    else Guard(() => button.onClick.Invoke());
                    break;
                case "toggle":
                    var toggle = Find(arg)?.GetComponent<Toggle>();
                    if (toggle == null) Console.WriteLine("no toggle " + arg);
                    else Guard(() => toggle.isOn = !toggle.isOn);
                    break;
                case "scroll":
                    var scroll = Find(arg)?.GetComponent<ScrollRect>();
                    if (scroll == null) Console.WriteLine("no scroll view " + arg);
                    else Guard(() => scroll.verticalNormalizedPosition = float.Parse(parts[2], CultureInfo.InvariantCulture));
                    break;
                case "drag":
                    var target = Find(arg);
                    if (target == null) Console.WriteLine("no object " + arg);
                    else foreach (var handler in target.GetComponents<IBeginDragHandler>())
                            Guard(() => handler.OnBeginDrag(new PointerEventData(EventSystem.current)));
                    break;
                case "scene":
                    Engine.LoadScene(arg);
                    Engine.Step();
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "look":
                    var looked = Find(arg);
                    Console.WriteLine(looked == null ? "no object " + arg : Look(arg, looked));
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command " + parts[0]);
                    break;
            }
            return true;
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Engine.LogException(e);
            }
        }

        /// <summary>Live objects in hierarchy order: roots in creation order, children depth first.</summary>
        public static IEnumerable<GameObject> Hierarchy()
        {
            IEnumerable<GameObject> Walk(GameObject go) =>
                new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Walk(go.transform.GetChild(i).gameObject)));
            return Engine.LiveObjects.Where(g => g.transform.parent == null).ToList().SelectMany(Walk);
        }

        /// <summary>NAME, or names joined by / each below the one before; NAME#k is the k-th match.</summary>
        public static GameObject Find(string path)
        {
            IEnumerable<GameObject> scope = Hierarchy();
            GameObject found = null;
            foreach (var step in path.Split('/'))
            {
                var nameAndIndex = step.Split('#');
                int k = nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) : 1;
                found = scope.Where(g => g.name == nameAndIndex[0]).Skip(k - 1).FirstOrDefault();
                if (found == null) return null;
                var parent = found.transform;
                scope = Hierarchy().Where(g => g != found && IsBelow(g.transform, parent));
            }
            return found;
        }

        static bool IsBelow(Transform t, Transform ancestor)
        {
            for (var p = t.parent; p != null; p = p.parent)
                if (p == ancestor) return true;
            return false;
        }

        public static string Show()
        {
            var lines = new List<string> { Format("scene {0}  time {1:0.00}", Engine.sceneName, Time.time) };
            var player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
                lines.Add(Format("Player ({0:0.00}, {1:0.00}) heading {2:0}",
                    player.transform.position.x, player.transform.position.y, player.transform.eulerAngles.z));
            var camera = UnityEngine.Object.FindObjectOfType<Camera>();
            if (camera != null)
                lines.Add(Format("camera ({0:0.00}, {1:0.00}) background #{2}", camera.transform.position.x, camera.transform.position.y, Hex(camera.backgroundColor, false)));
            lines.Add(Format("sound volume {0:0.00}", AudioListener.volume));
            foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying))
                lines.Add(Format("music {0} {1} {2:0.00}/{3:0.00}", source.gameObject.name, source.clip.name, source.time, source.clip.length));
            foreach (var go in Hierarchy().Where(g => g.activeInHierarchy))
            {
                var text = go.GetComponent<Text>();
                if (text != null && text.color.a > 0) lines.Add(go.name + ": " + text.text);
                var button = go.GetComponent<Button>();
                if (button != null) lines.Add("[" + go.name + (button.interactable ? "" : " -") + "]");
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null) lines.Add(go.name + (toggle.isOn ? " on" : " off"));
                var image = go.GetComponent<Image>();
                if (image != null && image.sprite != null)
                    lines.Add(go.name + " (" + image.sprite.name + ")" + (image.fillAmount < 1 ? Format(" fill {0:0.00}", image.fillAmount) : ""));
            }
            lines.AddRange(GUI.labels.Select(l => "label: " + l));
            return string.Join("\n", lines) + "\n";
        }

        /// <summary>An object's local and world position, with its sprite and colour when it draws one.</summary>
        public static string Look(string path, GameObject go)
        {
            var t = go.transform;
            var line = Format("{0} local ({1:0.00}, {2:0.00}) world ({3:0.00}, {4:0.00})", path, t.localPosition.x, t.localPosition.y, t.position.x, t.position.y);
            var image = go.GetComponent<Image>();
            var renderer = go.GetComponent<SpriteRenderer>();
            if (image == null && renderer == null) return line;
            var sprite = image != null ? image.sprite : renderer.sprite;
            if (sprite != null) line += " (" + sprite.name + ")";
            return line + " colour #" + Hex(image != null ? image.color : renderer.color, true);
        }

        static string Format(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        static string Hex(Color c, bool alpha) =>
            string.Concat(new[] { c.r, c.g, c.b, c.a }.Take(alpha ? 4 : 3).Select(v => ((int)Math.Round(Math.Clamp(v, 0, 1) * 255)).ToString("X2")));
    }
}
