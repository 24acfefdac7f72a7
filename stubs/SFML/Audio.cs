// Replacement for SFML.Net (namespace SFML.Audio), which no registry serves, over Debian's CSFML 2.5.
// Only what Blood Trial calls.
using System;
using System.Runtime.InteropServices;
using SFML.Window;

namespace SFML.Audio
{
    public enum SoundStatus { Stopped, Paused, Playing }

    public class Music : IDisposable
    {
        [DllImport(Native.Audio)] private static extern IntPtr sfMusic_createFromFile(string filename);
        [DllImport(Native.Audio)] private static extern void sfMusic_play(IntPtr music);
        [DllImport(Native.Audio)] private static extern void sfMusic_stop(IntPtr music);
        [DllImport(Native.Audio)] private static extern void sfMusic_setLoop(IntPtr music, bool loop);
        [DllImport(Native.Audio)] private static extern SoundStatus sfMusic_getStatus(IntPtr music);
        [DllImport(Native.Audio)] private static extern void sfMusic_destroy(IntPtr music);

        private readonly IntPtr music;

        public Music(string filename)
        {
            music = sfMusic_createFromFile(filename);
            if (music == IntPtr.Zero)
                throw new Exception("Failed to open music from file " + filename);
        }

        public void Play() { sfMusic_play(music); }
        public void Stop() { sfMusic_stop(music); }
        public void Dispose() { sfMusic_destroy(music); }
        public SoundStatus Status { get { return sfMusic_getStatus(music); } }

        /// <summary>
        /// Write-only in this stub; SFML.Net's Music.Loop can also be read.
        /// </summary>
        public bool Loop
        {
            set { sfMusic_setLoop(music, value); }
        }
    }

    public class SoundBuffer
    {
        [DllImport(Native.Audio)] private static extern IntPtr sfSoundBuffer_createFromFile(string filename);

        internal IntPtr CPointer { get; private set; }

        public SoundBuffer(string filename)
        {
            CPointer = sfSoundBuffer_createFromFile(filename);
            // A failed load throws a plain Exception here, where SFML.Net throws its
            // LoadingFailedException; Music does the same.
            if (CPointer == IntPtr.Zero)
                throw new Exception("Failed to load sound buffer from file " + filename);
        }
    }

    /// <summary>
    /// Not disposable here, unlike SFML.Net's Sound, so the native sound is never freed.
    /// </summary>
    public class Sound
    {
        [DllImport(Native.Audio)] private static extern IntPtr sfSound_create();
        [DllImport(Native.Audio)] private static extern void sfSound_setBuffer(IntPtr sound, IntPtr buffer);
        [DllImport(Native.Audio)] private static extern void sfSound_play(IntPtr sound);

        private readonly IntPtr sound;

        public Sound(SoundBuffer buffer)
        {
            sound = sfSound_create();
            sfSound_setBuffer(sound, buffer.CPointer);
        }

        public void Play() { sfSound_play(sound); }
    }
}
