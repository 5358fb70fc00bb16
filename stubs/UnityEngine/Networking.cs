// Stand-in for Unity's web loading: UnityWebRequest, WWW and AssetBundle. http goes through
// HttpClient on a background task; file:// and plain paths are read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>One load of a url on a background task.</summary>
    internal sealed class Loader
    {
        static readonly HttpClient http = new HttpClient();
        internal static readonly List<Loader> running = new List<Loader>();
        internal volatile float progress;
        internal volatile bool done;
        internal byte[] data;
        internal string error;
        internal readonly string url;
        Task task;

        internal Loader(string url)
        {
            this.url = url;
            lock (running) running.Add(this);
            task = Task.Run(Load);
        }

        async Task Load()
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if ((int)response.StatusCode >= 400)
                        {
                            error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                            return;
                        }
                        long total = response.Content.Headers.ContentLength ?? 0;
                        var buffer = new MemoryStream();
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            var chunk = new byte[16384];
                            int read;
                            while ((read = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
                            {
                                buffer.Write(chunk, 0, read);
                                if (total > 0) progress = (float)buffer.Length / total;
                            }
                        }
                        data = buffer.ToArray();
                    }
                }
                else
                {
                    var path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
                    if (!File.Exists(path))
                    {
                        error = "Cannot open file " + path;
                        return;
                    }
                    data = File.ReadAllBytes(path);
                }
                progress = 1;
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            finally
            {
                done = true;
            }
        }

        /// <summary>Gives loads in flight a moment to finish, so frames stepped without pause still
        /// see a local load complete.</summary>
        internal static void Settle()
        {
            Loader[] now;
            lock (running)
            {
                running.RemoveAll(l => l.done);
                now = running.ToArray();
            }
            foreach (var l in now) l.task.Wait(200);
        }
    }

    public sealed class WWW
    {
        readonly Loader loader;
        AssetBundle bundle;

        public WWW(string url) { loader = new Loader(url); }

        public bool isDone => loader.done;
        public string error => loader.done ? loader.error : null;

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) =>
            AudioClip.FromMpeg(Path.GetFileNameWithoutExtension(loader.url), loader.data);

        /// <summary>Opened once per WWW.</summary>
        public AssetBundle assetBundle => bundle ?? (bundle = AssetBundle.Open(loader.url, loader.data));
    }

    /// <summary>A bundle is a zip file whose entries are the assets' bytes. As in Unity, the same
    /// bundle cannot be opened again until it is unloaded.</summary>
    public sealed class AssetBundle : Object
    {
        internal static readonly HashSet<string> loaded = new HashSet<string>();
        readonly string source;
        readonly byte[] zip;

        AssetBundle(string source, byte[] zip)
        {
            this.source = source;
            this.zip = zip;
        }

        internal static AssetBundle Open(string source, byte[] zip)
        {
            if (!loaded.Add(source))
            {
                Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            return new AssetBundle(source, zip);
        }

        /// <summary>
        /// The flag is ignored and only the bundle's source is freed for reopening, whereas Unity
        /// destroys the assets loaded from the bundle when unloadAllLoadedObjects is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => loaded.Remove(source);

        public Object LoadAsset(string name, Type type)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                var entry = archive.Entries.FirstOrDefault(e => Path.GetFileNameWithoutExtension(e.Name) == name);
                // Any requested type other than TextAsset gives null here, while Unity's LoadAsset
                // returns assets of any type stored in the bundle.
                if (entry == null || type != typeof(TextAsset)) return null;
                var buffer = new MemoryStream();
                using (var stream = entry.Open()) stream.CopyTo(buffer);
                return new TextAsset(name, buffer.ToArray());
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal Loader loader;
        public bool isDone => loader != null && loader.done;
        public byte[] data => loader?.data;
    }

    /// <summary>Holds its settings; the scripts read the bytes through the request's own handler.</summary>
    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public readonly string url;
        public readonly AudioType audioType;
        public bool compressed;
        public bool streamAudio;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            this.url = url;
            this.audioType = audioType;
        }
    }

    /// <summary>
    /// Unity's version is a yieldable AsyncOperation with isDone, progress and a completed event;
    /// this one is empty, so callers can only poll the request itself.
    /// </summary>
    public class UnityWebRequestAsyncOperation { }

    public class UnityWebRequest
    {
        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; private set; } = new DownloadHandler();

        public static UnityWebRequest Get(string url) => new UnityWebRequest { url = url };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            downloadHandler.loader = new Loader(url);
            return new UnityWebRequestAsyncOperation();
        }

        public bool isDone => downloadHandler.isDone;
        public float downloadProgress => downloadHandler.loader?.progress ?? 0;
        public string error => isDone ? downloadHandler.loader.error : null;
    }
}
