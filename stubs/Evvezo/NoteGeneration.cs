// Stand-in for Evvezo.Data's note reader: a note file written with BinaryWriter holds an int count,
// then per note a string difficulty name and a float time.
using System;
using System.Collections.Generic;
using System.IO;

namespace Evvezo.Data
{
    public enum Difficulty { EASY, NORMAL, HARD, PRO }

    public class Note
    {
        public Difficulty difficulty;
        public float timeAppear;
    }

    public static class NoteGeneration
    {
        /// <summary>Returns the notes of the asked difficulty, or calls onError for null, empty or
        /// cut-short bytes.</summary>
        public static void LoadFileContent(byte[] bytes, Difficulty difficulty, Action<List<Note>> onSuccess, Action<string> onError)
        {
            if (bytes == null || bytes.Length == 0)
            {
                onError("empty note file");
                return;
            }
            var notes = new List<Note>();
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(bytes)))
                {
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var name = reader.ReadString();
                        float time = reader.ReadSingle();
                        if (name == difficulty.ToString()) notes.Add(new Note { difficulty = difficulty, timeAppear = time });
                    }
                }
            }
            catch (EndOfStreamException)
            {
                onError("note file cut short");
                return;
            }
            onSuccess(notes);
        }
    }
}
