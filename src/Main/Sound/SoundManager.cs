/*
 * Loads one SFML sound per SoundEvent value, from a WAV named after that value, into a lazily
 * created shared instance, then plays them by event. PreloadSounds must run first: PlaySound
 * indexes the dictionary and throws on an event not yet loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SFML.Audio;

namespace YourBeatingHeart.Main.Sound
{
  public class SoundManager
  {
    private static SoundManager instance;

    public static SoundManager Instance
    {
      get { return instance ?? (instance = new SoundManager()); }
    }

    private Dictionary<SoundEvent, SFML.Audio.Sound> sounds = new Dictionary<SoundEvent, SFML.Audio.Sound>();

    public void PreloadSounds()
    {
      foreach (SoundEvent soundEvent in Enum.GetValues(typeof(SoundEvent)))
      {
        if (this.sounds.ContainsKey(soundEvent))
          continue; // each sound holds one of OpenAL's few sources: load it once
        // A file that cannot be loaded throws here and leaves the later events unloaded.
        SoundBuffer buffer = new SoundBuffer(Path.Combine(Constants.FOLDER_SOUNDS, soundEvent + ".wav"));
        this.sounds[soundEvent] = new SFML.Audio.Sound(buffer);
      }
    }

    public void PlaySound(SoundEvent soundEvent)
    {
      this.sounds[soundEvent].Play();
    }
  }
}
