// Stand-in for Unity's audio: clips know their length (MP3 through NLayer) and sources keep a play
// position that advances with the frames. No sound is made.
using System;
using System.IO;
using NLayer;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN, ACC, AIFF, MOD, MPEG, OGGVORBIS, WAV }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A clip of silence: a blank placeholder where no sound ships.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };

        internal static AudioClip FromMpeg(string name, byte[] data)
        {
            using (var mpeg = new MpegFile(new MemoryStream(data)))
                return new AudioClip { name = name, length = (float)mpeg.Duration.TotalSeconds };
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool mute;
        public float time;
        public bool isPlaying { get; private set; }

        /// <summary>The last clip played with PlayOneShot.</summary>
        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            if (time >= clip.length) time = 0;
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        public void Pause() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot) => lastOneShot = oneShot;

        internal static void StepAll(float dt)
        {
            foreach (var source in Object.FindObjectsOfType<AudioSource>())
            {
                if (!source.isPlaying || !source.enabled) continue;
                source.time += dt * source.pitch;
                if (source.clip == null || source.time >= source.clip.length)
                {
                    source.isPlaying = false;
                    source.time = 0;
                }
            }
        }
    }
}
