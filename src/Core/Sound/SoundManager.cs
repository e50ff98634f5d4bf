/*
 * Plays game audio from three kinds of content loaded under "Sounds/": short effects and music
 * clips, both played through SoundEffectInstance objects, and songs played through MediaPlayer.
 * The Load methods register content under a short name, and LoadContent itself only raises
 * OnLoading, whose handlers get this manager in the args. Play calls either reuse the one instance
 * per name kept in soundBank or musicBank, or create extra instances kept in cache. Outside
 * removal and unloading, stopped instances are disposed only when UpdateSoundObjects runs. One
 * looping music instance and the current song are tracked separately, so switching MusicOn pauses
 * and resumes them together with the music bank.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Logic;

namespace VALLALIN.Core.Sound
{

    /// <summary>
    /// Keeps sound effects, music instances and MediaPlayer songs keyed by name. Every play call
    /// does nothing while its switch is off (SoundOn for effects, MusicOn for music and songs), and
    /// the pause and resume calls and StopSong are gated the same way.
    /// </summary>
    internal class SoundManager : ISoundManager
    {
        /// <summary>
        /// One reusable instance per effect name, created on the first PlaySound;
        /// UpdateSoundObjects removes it once stopped, so a later PlaySound builds a fresh one.
        /// </summary>
        private volatile Dictionary<string, SoundEffectInstance> soundBank;
        /// <summary>
        /// Loaded effects keyed by short name; AddSound keeps the first effect registered under a
        /// name and ignores later ones.
        /// </summary>
        private volatile Dictionary<string, SoundEffect> soundEffects;
        /// <summary>
        /// Music counterpart of soundBank, filled by PlayMusic; PausePlayQueue and ResumePlayQueue
        /// walk its values.
        /// </summary>
        private volatile Dictionary<string, SoundEffectInstance> musicBank;
        private volatile Dictionary<string, SoundEffect> music;
        private volatile Dictionary<string, Song> songBank;
        /// <summary>
        /// Song last started by PlaySong; while it is set, pausing and resuming the play queue act
        /// on MediaPlayer, and StopSong clears it.
        /// </summary>
        private volatile Song activeSong;
        /// <summary>
        /// Song loaded by LoadCoreContent and handed to MediaPlayer by SwitchMusic before the queue
        /// is resumed.
        /// </summary>
        private volatile Song empty;
        /// <summary>
        /// The single looping music instance started by PlayMusicLoop; whether it is also in
        /// musicBank decides whether StopMusicLoop disposes it.
        /// </summary>
        private volatile SoundEffectInstance activeLoop;
        private bool soundOn = false;
        private bool musicOn = false;

        public bool SoundOn
        {
            get
            {
                return soundOn;
            }
            // Writing false stops nothing already playing; it only makes later sound play calls do
            // nothing. Every write is copied to GameSettings.
            set
            {
                soundOn = value;

                GameSettings.SoundOn = soundOn;
            }
        }

        public bool MusicOn
        {
            get
            {
                return musicOn;
            }
            set
            {
                // Only a change does anything, so writing the current value again neither resumes
                // nor pauses the queue.
                if (musicOn != value)
                {
                    if (value)
                    {
                        musicOn = value;
                        ResumePlayQueue();
                    }
                    else
                    {
                        musicOn = value;
                        PausePlayQueue();
                    }

                    // GameSettings is written only when the value actually changed.
                    GameSettings.MusicOn = musicOn;
                }
            }
        }

        private bool userRequest = false;
        public bool UserRequest
        {
            get
            {
                return userRequest;
            }
        }

        /// <summary>
        /// Duplicate names are ignored, so the first loaded content wins; AddMusic and AddSong
        /// follow the same rule.
        /// </summary>
        protected void AddSound(string name, SoundEffect sound)
        {
            if (!soundEffects.ContainsKey(name))
                soundEffects.Add(name, sound);
        }
        protected void AddMusic(string name, SoundEffect song)
        {
            if (!music.ContainsKey(name))
                music.Add(name, song);
        }
        protected void AddSong(string name, Song song)
        {
            if (!songBank.ContainsKey(name))
                songBank.Add(name, song);
        }

        /// <summary>
        /// Pauses the current song, the active loop and every playing musicBank instance; instances
        /// in cache are not touched. Any exception ends the pass silently, and items after the
        /// failing one keep their state.
        /// </summary>
        protected void PausePlayQueue()
        {
            try
            {
                if (activeSong != null)
                    MediaPlayer.Pause();
                if (activeLoop != null)
                    activeLoop.Pause();
                foreach (SoundEffectInstance instance in musicBank.Values)
                {
                    if (instance.State == SoundState.Playing)
                        instance.Pause();
                }
            }
            catch
            {
            }
        }

        protected void ResumePlayQueue()
        {
            try
            {
                if (activeSong != null)
                {
                    // If the player is not paused, for example after SwitchMusic played the empty
                    // song, the stored song is started again with Play instead of being resumed.
                    if (MediaPlayer.State == MediaState.Paused)
                        MediaPlayer.Resume();
                    else
                        MediaPlayer.Play(activeSong);
                }
                if (activeLoop != null)
                    activeLoop.Resume();
                foreach (SoundEffectInstance instance in musicBank.Values)
                {
                    if (instance.State == SoundState.Paused)
                        instance.Resume();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raised by LoadContent; handlers get this manager and the direct flag through
        /// SoundManagerLoadingArgs and can register content with the Load methods.
        /// </summary>
        public event EventHandler<SoundManagerLoadingArgs> OnLoading;

        /// <summary>
        /// Instances from PlaySoundNew and PlayMusicNew that may overlap with the banked instance
        /// of the same name; UpdateSoundObjects disposes and removes them once stopped.
        /// </summary>
        private volatile List<SoundEffectInstance> cache = new List<SoundEffectInstance>();
        /// <summary>
        /// Scratch list of keys reused by UpdateSoundObjects, since entries cannot be removed from
        /// a Dictionary while it is being enumerated.
        /// </summary>
        private volatile List<string> deleteList = new List<string>();

        /// <summary>
        /// Base volumes; per-call factors multiply them, so with 0.3 and a factor of 0.5 an
        /// instance plays at 0.15.
        /// </summary>
        public float SoundVolume = 0.3f;
        public float MusicVolume = 0.3f;

        /// <summary>
        /// Set by UnloadContent and cleared by LoadContent; while true, UpdateSoundObjects returns
        /// at once.
        /// </summary>
        private bool unloading = false;

        public SoundManager()
        {
            soundBank = new Dictionary<string, SoundEffectInstance>();
            soundEffects = new Dictionary<string, SoundEffect>();
            musicBank = new Dictionary<string, SoundEffectInstance>();
            music = new Dictionary<string, SoundEffect>();
            songBank = new Dictionary<string, Song>();

            // Global settings applied once here; later writes to SoundVolume or MusicVolume do not
            // reach them, only new per-instance volumes. The effect master stays at full volume,
            // because every instance volume already carries SoundVolume or MusicVolume.
            SoundEffect.MasterVolume = 1.0f;
            MediaPlayer.Volume = MusicVolume;
        }

        public void LoadContent(ContentManager content, bool direct)
        {

            // Clearing the flag re-enables cleanup in UpdateSoundObjects after an earlier
            // UnloadContent.
            unloading = false;

            // Loading is left to the event's handlers; with none attached, nothing is loaded.
            if (OnLoading != null)
            {
                SoundManagerLoadingArgs args = new SoundManagerLoadingArgs();
                args.SoundManager = this;
                args.LoadDirect = direct;
                OnLoading(this, args);
            }
        }

        public void UnloadContent()
        {
            // Set first so UpdateSoundObjects skips its pass while the collections are being
            // disposed and cleared.
            unloading = true;

            // The loop and the song are stopped before any instance is disposed; StopSong only
            // acts while music is on.
            StopMusicLoop();

            StopSong();

            // Walked backwards so RemoveAt leaves the indices still to be visited unchanged.
            // Instances already stopped are disposed but left in the list; the Clear below empties
            // it anyway.
            int c = cache.Count;
            for (int i = c - 1; i >= 0; i--)
            {
                SoundEffectInstance sound = cache[i];
                if (sound.IsDisposed)
                {
                    cache.RemoveAt(i);
                    sound = null;
                }
                else
                {
                    if (sound.State != SoundState.Stopped)
                    {
                        sound.Stop();
                        if (!sound.IsDisposed)
                            sound.Dispose();
                        cache.RemoveAt(i);
                        sound = null;
                    }
                    else
                        sound.Dispose();
                }
            }

            // Instances are disposed before the SoundEffect objects they were created from, which
            // the next loops dispose.
            foreach (KeyValuePair<string, SoundEffectInstance> pair
                in soundBank)
            {
                if (!pair.Value.IsDisposed)
                    pair.Value.Dispose();
            }

            foreach (KeyValuePair<string, SoundEffectInstance> pair
                in musicBank)
            {
                if (!pair.Value.IsDisposed)
                    pair.Value.Dispose();
            }

            foreach (KeyValuePair<string, SoundEffect> pair
                in soundEffects)
            {
                if (!pair.Value.IsDisposed)
                    pair.Value.Dispose();
            }

            foreach (KeyValuePair<string, SoundEffect> pair
                in music)
            {
                if (!pair.Value.IsDisposed)
                    pair.Value.Dispose();
            }

            // With every collection cleared, play calls find nothing until content is loaded
            // again.
            soundBank.Clear();
            soundEffects.Clear();
            musicBank.Clear();
            music.Clear();
            songBank.Clear();
            cache.Clear();
            deleteList.Clear();

            if (empty != null)
                empty.Dispose();
            empty = null;

            if (activeLoop != null)
            {
                if (!activeLoop.IsDisposed)
                    activeLoop.Dispose();
            }
            activeLoop = null;

            if (activeSong != null)
            {
                activeSong.Dispose();
            }
            activeSong = null;
        }

        /// <summary>
        /// Loads "Sounds/" plus the given path, then registers the effect under the part after the
        /// last slash: "ui/click" is loaded from "Sounds/ui/click" and stored as "click".
        /// </summary>
        public void LoadSound(ContentManager content, string name)
        {
            SoundEffect sound = content.Load<SoundEffect>("Sounds/" + name);

            if (name.IndexOf("/") >= 0)
            {
                name = name.Remove(0, name.LastIndexOf("/") + 1);
            }

            AddSound(name, sound);
        }

        public void LoadMusic(ContentManager content, string name)
        {
            SoundEffect song = content.Load<SoundEffect>("Sounds/" + name);

            if (name.IndexOf("/") >= 0)
            {
                name = name.Remove(0, name.LastIndexOf("/") + 1);
            }

            AddMusic(name, song);
        }

        /// <summary>
        /// Loads from source but registers under the caller's name, so one asset can be kept under
        /// a chosen key; no slash is stripped here.
        /// </summary>
        public void LoadMusic(ContentManager content, string source, string name)
        {
            SoundEffect song = content.Load<SoundEffect>("Sounds/" + source);
            AddMusic(name, song);
        }

        /// <summary>
        /// Same naming rule as LoadSound, applied to MediaPlayer songs.
        /// </summary>
        public void LoadSong(ContentManager content, string name)
        {
            Song song = content.Load<Song>("Sounds/" + name);

            if (name.IndexOf("/") >= 0)
            {
                name = name.Remove(0, name.LastIndexOf("/") + 1);
            }

            AddSong(name, song);
        }

        /// <summary>
        /// The banked instance is stopped and disposed and the effect dropped, so a later PlaySound
        /// with this name does nothing until it is loaded again. Instances of this name in cache
        /// are left playing.
        /// </summary>
        public void RemoveSound(string name)
        {
            SoundEffectInstance instance;
            StopSound(name);
            soundEffects.Remove(name);
            if (soundBank.TryGetValue(name, out instance))
                instance.Dispose();
            soundBank.Remove(name);
        }

        public void RemoveMusic(string name)
        {
            SoundEffectInstance instance;
            StopMusic(name);
            music.Remove(name);
            if (musicBank.TryGetValue(name, out instance))
                instance.Dispose();
            musicBank.Remove(name);
        }

        /// <summary>
        /// The song is stopped only if it is the current one, and StopSong acts only while music is
        /// on.
        /// </summary>
        public void RemoveSong(string name)
        {
            Song song;
            if (songBank.TryGetValue(name, out song) && song == activeSong)
                StopSong();
            songBank.Remove(name);
        }

        /// <summary>
        /// An instance already playing is left alone, not restarted. For an existing instance the
        /// loop flag is only ever turned on, never off. A name that is not loaded is ignored.
        /// </summary>
        public void PlaySound(string name, bool loop)
        {
            if (SoundOn)
            {
                SoundEffectInstance instance;
                if (soundBank.TryGetValue(name, out instance))
                {
                    if (loop && !instance.IsLooped)
                        instance.IsLooped = true;
                    // Volume is applied again on every restart, so a changed SoundVolume takes
                    // effect from the next play.
                    if (instance.State != SoundState.Playing)
                    {
                        instance.Volume = SoundVolume;
                        instance.Play();
                    }
                }
                else
                {
                    SoundEffect sound;
                    if (soundEffects.TryGetValue(name, out sound))
                    {
                        instance = sound.CreateInstance();
                        instance.IsLooped = loop;
                        // Only an instance that started is kept in the bank; one that failed is
                        // disposed at once.
                        if (SafePlaySound(instance, false))
                            soundBank.Add(name, instance);
                        else
                            instance.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// If the banked instance is idle it is replayed. If it is playing or absent, a new
        /// instance is created and put in cache, so the same effect can sound several times at
        /// once. That new instance is never added to soundBank.
        /// </summary>
        public void PlaySoundNew(string name)
        {
            if (SoundOn)
            {
                bool play = true;
                SoundEffectInstance sound;
                if (soundBank.TryGetValue(name, out sound))
                {
                    if (sound.State != SoundState.Playing)
                    {
                        sound.Volume = SoundVolume;
                        sound.Play();
                        play = false;
                    }
                }

                if (play)
                {
                    SoundEffect effect;
                    if (soundEffects.TryGetValue(name, out effect))
                    {
                        sound = effect.CreateInstance();
                        if (SafePlaySound(sound, false))
                            cache.Add(sound);
                        else
                            sound.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Same as PlaySoundNew with the volume scaled by the factor: SoundVolume 0.3 times 0.5
        /// gives 0.15.
        /// </summary>
        public void PlaySoundNew(string name, float volume)
        {
            if (SoundOn)
            {
                bool play = true;
                SoundEffectInstance sound;
                if (soundBank.TryGetValue(name, out sound))
                {
                    if (sound.State != SoundState.Playing)
                    {
                        sound.Volume = SoundVolume * volume;
                        sound.Play();
                        play = false;
                    }
                }

                if (play)
                {
                    SoundEffect effect;
                    if (soundEffects.TryGetValue(name, out effect))
                    {
                        sound = effect.CreateInstance();
                        if (SafePlaySound(sound, false, volume))
                            cache.Add(sound);
                        else
                        {
                            sound.Dispose();
                            sound = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like PlaySound(name, loop) but at SoundVolume times the factor; a call while the
        /// instance plays keeps its old volume.
        /// </summary>
        public void PlaySound(string name, bool loop, float volume)
        {
            if (SoundOn)
            {
                SoundEffectInstance instance;
                if (soundBank.TryGetValue(name, out instance))
                {
                    if (loop && !instance.IsLooped)
                        instance.IsLooped = true;
                    if (instance.State != SoundState.Playing)
                    {
                        instance.Volume = SoundVolume * volume;
                        instance.Play();
                    }
                }
                else
                {
                    SoundEffect sound;
                    if (soundEffects.TryGetValue(name, out sound))
                    {
                        instance = sound.CreateInstance();
                        instance.IsLooped = loop;
                        if (SafePlaySound(instance, false, volume))
                            soundBank.Add(name, instance);
                        else
                            instance.Dispose();
                    }
                }
            }
        }

        public void StopSound(string name)
        {
            SoundEffectInstance instance;
            // Not gated on SoundOn: a loop still playing after sound was switched off stops here
            // as well.
            if (soundBank.TryGetValue(name, out instance))
            {
                if (instance.State == SoundState.Playing)
                    instance.Stop();
            }
        }

        public void PlayMusic(string name, bool loop)
        {
            if (musicOn)
            {
                SoundEffectInstance instance;
                if (musicBank.TryGetValue(name, out instance))
                {
                    if (loop && !instance.IsLooped)
                        instance.IsLooped = true;
                    if (instance.State != SoundState.Playing)
                    {
                        // A paused instance resumes where it stopped and keeps its earlier volume;
                        // only a stopped one is reset to MusicVolume and restarted.
                        if (instance.State == SoundState.Paused)
                            instance.Resume();
                        else
                        {
                            instance.Volume = MusicVolume;
                            instance.Play();
                        }
                    }
                }
                else
                {
                    SoundEffect sound;
                    if (music.TryGetValue(name, out sound))
                    {
                        instance = sound.CreateInstance();
                        instance.IsLooped = loop;
                        if (SafePlaySound(instance, true))
                            musicBank.Add(name, instance);
                        else
                            instance.Dispose();
                    }
                }
            }
        }

        public void PlayMusic(string name, bool loop, float volume)
        {
            if (musicOn)
            {
                SoundEffectInstance instance;
                if (musicBank.TryGetValue(name, out instance))
                {
                    if (loop && !instance.IsLooped)
                        instance.IsLooped = true;
                    if (instance.State != SoundState.Playing)
                    {
                        // The scaled volume is set before resuming, so a paused instance comes
                        // back at the new level: MusicVolume 0.3 times 0.5 gives 0.15.
                        instance.Volume = MusicVolume * volume;
                        if (instance.State == SoundState.Paused)
                        {
                            instance.Resume();
                        }
                        else
                            instance.Play();
                    }
                }
                else
                {
                    SoundEffect sound;
                    if (music.TryGetValue(name, out sound))
                    {
                        instance = sound.CreateInstance();
                        instance.IsLooped = loop;
                        if (SafePlaySound(instance, true, volume))
                            musicBank.Add(name, instance);
                        else
                            instance.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// MediaPlayer plays one song at a time, so this replaces whatever was playing; an unknown
        /// name leaves the current song running. With MusicVolume 0.3 and a factor of 0.8 the
        /// player volume becomes 0.24.
        /// </summary>
        public void PlaySong(string name, bool loop, float volume)
        {
            if (musicOn)
            {
                Song song;
                if (songBank.TryGetValue(name, out song))
                {
                    MediaPlayer.IsRepeating = loop;
                    MediaPlayer.Volume = MusicVolume * volume;
                    MediaPlayer.Play(song);
                    // Recorded so PausePlayQueue, ResumePlayQueue and RemoveSong know which song
                    // is current.
                    activeSong = song;
                }
            }
        }

        public void PlayMusicLoop(string name)
        {
            if (MusicOn)
            {
                // The previous loop is stopped first, so only one loop is tracked at a time.
                StopMusicLoop();

                SoundEffectInstance instance;
                if (musicBank.TryGetValue(name, out instance))
                {
                    if (!instance.IsLooped)
                        instance.IsLooped = true;
                    if (instance.State != SoundState.Playing)
                    {
                        instance.Volume = MusicVolume;
                        instance.Play();
                    }
                    // A banked instance is reused and stays in musicBank, so StopMusicLoop stops
                    // it but does not dispose it.
                    activeLoop = instance;
                }
                else
                {
                    SoundEffect sound;
                    if (music.TryGetValue(name, out sound))
                    {
                        instance = sound.CreateInstance();
                        instance.IsLooped = true;
                        // An instance built here is not put in musicBank. activeLoop is its only
                        // reference, and UpdateSoundObjects never sees it.
                        if (SafePlaySound(instance, true))
                            activeLoop = instance;
                        else
                            instance.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while music is on; otherwise the loop keeps whatever state PausePlayQueue left
        /// it in.
        /// </summary>
        public void PauseMusicLoop()
        {
            if (MusicOn)
            {
                if (activeLoop != null)
                    activeLoop.Pause();
            }
        }

        public void ResumeMusicLoop()
        {
            if (MusicOn)
            {
                if (activeLoop != null)
                    activeLoop.Resume();
            }
        }

        public void StopMusicLoop()
        {
            // Also while music is off, when the loop is paused. A loop outside musicBank has no
            // other owner, so it is disposed here.
            if (activeLoop != null)
            {
                activeLoop.Stop();
                if (!musicBank.ContainsValue(activeLoop))
                    activeLoop.Dispose();
            }

            activeLoop = null;
        }

        /// <summary>
        /// The value is set as given, not multiplied by MusicVolume. It only applies to an instance
        /// that is playing; a paused or stopped one keeps its volume.
        /// </summary>
        public void AdjustMusicVolume(string name, float volume)
        {
            SoundEffectInstance instance;
            if (MusicOn)
            {
                if (musicBank.TryGetValue(name, out instance))
                {
                    if (instance.State == SoundState.Playing)
                        instance.Volume = volume;
                }
            }
        }

        /// <summary>
        /// Sets the player volume directly and only while a song is playing; the next PlaySong
        /// overwrites it with MusicVolume times its factor.
        /// </summary>
        public void AdjustSongVolume(float volume)
        {
            if (musicOn)
            {
                if (MediaPlayer.State == MediaState.Playing)
                    MediaPlayer.Volume = volume;
            }
        }

        /// <summary>
        /// Music counterpart of PlaySoundNew. New instances go to cache, so PausePlayQueue and
        /// ResumePlayQueue do not reach them.
        /// </summary>
        public void PlayMusicNew(string name)
        {
            if (MusicOn)
            {
                bool play = true;
                SoundEffectInstance sound;
                if (musicBank.TryGetValue(name, out sound))
                {
                    if (sound.State != SoundState.Playing)
                    {
                        sound.Volume = MusicVolume;
                        sound.Play();
                        play = false;
                    }
                }

                if (play)
                {
                    SoundEffect effect;
                    if (music.TryGetValue(name, out effect))
                    {
                        sound = effect.CreateInstance();
                        if (SafePlaySound(sound, true))
                            cache.Add(sound);
                        else
                            sound.Dispose();
                    }
                }
            }
        }

        public void StopMusic(string name)
        {
            SoundEffectInstance instance;
            // Not gated on MusicOn, so music paused by switching it off stays stopped.
            if (musicBank.TryGetValue(name, out instance))
            {
                // Also stops paused instances, which makes them eligible for cleanup in
                // UpdateSoundObjects; a stopped active loop is no longer tracked.
                if (instance.State != SoundState.Stopped)
                    instance.Stop();
                if (instance == activeLoop)
                    activeLoop = null;
            }
        }

        /// <summary>
        /// While music is off, neither the player nor activeSong changes.
        /// </summary>
        public void StopSong()
        {
            if (musicOn)
            {
                MediaPlayer.Stop();
                activeSong = null;
            }
        }

        /// <summary>
        /// Acts only on a playing instance, so pausing a paused or stopped one does nothing.
        /// </summary>
        public void PauseMusic(string name)
        {
            SoundEffectInstance instance;
            if (MusicOn)
            {
                if (musicBank.TryGetValue(name, out instance))
                {
                    if (instance.State == SoundState.Playing)
                        instance.Pause();
                }
            }
        }

        /// <summary>
        /// Only a paused instance is resumed; a stopped one stays stopped.
        /// </summary>
        public void ResumeMusic(string name)
        {
            SoundEffectInstance instance;
            if (MusicOn)
            {
                if (musicBank.TryGetValue(name, out instance))
                {
                    if (instance.State == SoundState.Paused)
                        instance.Resume();
                }
            }
        }

        /// <summary>
        /// Checks the player state, so a call while nothing plays leaves the player as it is.
        /// </summary>
        public void PauseSong()
        {
            if (musicOn)
            {
                if (MediaPlayer.State == MediaState.Playing)
                    MediaPlayer.Pause();
            }
        }

        public void ResumeSong()
        {
            if (musicOn)
            {
                if (MediaPlayer.State == MediaState.Paused)
                    MediaPlayer.Resume();
            }
        }

        /// <summary>
        /// Turning on sets the flag, plays the empty song and then resumes the queue. Because the
        /// player is not paused after that, ResumePlayQueue restarts activeSong with Play. Unlike
        /// the MusicOn setter, neither branch writes GameSettings, and turning off pauses nothing.
        /// </summary>
        public void SwitchMusic(bool value)
        {
            if (value)
            {
                musicOn = value;
                MediaPlayer.Play(empty);
                ResumePlayQueue();
            }
            else
                musicOn = false;
        }

        public void UpdateSoundObjects(GameTime gameTime)
        {
            if (unloading)
                return;

            int c = cache.Count;
            // Walked backwards so RemoveAt does not shift entries still to be checked; stopped
            // instances are disposed and dropped, and playing or paused ones stay.
            for (int i = c - 1; i >= 0; i--)
            {
                SoundEffectInstance sound = cache[i];
                if (sound.IsDisposed)
                    cache.RemoveAt(i);
                else
                {
                    if (sound.State == SoundState.Stopped)
                    {
                        if (!sound.IsDisposed)
                            sound.Dispose();
                        cache.RemoveAt(i);
                    }
                }
            }

            deleteList.Clear();
            // Keys are collected first because removing from soundBank inside the foreach would
            // break the enumeration. Paused instances are kept, and a looping one only reaches
            // Stopped after an explicit stop.
            foreach (KeyValuePair<string, SoundEffectInstance> pair in soundBank)
            {
                if (pair.Value.State == SoundState.Stopped)
                {
                    pair.Value.Dispose();
                    deleteList.Add(pair.Key);
                }
            }

            foreach (string s in deleteList)
            {
                soundBank.Remove(s);
            }

            deleteList.Clear();
            // Same two-pass removal for musicBank; StopMusic clears activeLoop before its instance
            // can be disposed here.
            foreach (KeyValuePair<string, SoundEffectInstance> pair in musicBank)
            {
                if (pair.Value.State == SoundState.Stopped)
                {
                    pair.Value.Dispose();
                    deleteList.Add(pair.Key);
                }
            }

            foreach (string s in deleteList)
            {
                musicBank.Remove(s);
            }
        }

        /// <summary>
        /// The empty song is loaded only when direct is true; otherwise empty keeps its current
        /// value.
        /// </summary>
        internal void LoadCoreContent(ContentManager content, bool direct)
        {
            if (direct)
            {
                empty = content.Load<Song>("Sounds/empty");
            }
        }

        /// <summary>
        /// Any exception from Play yields false, and the callers then dispose the instance instead
        /// of storing it.
        /// </summary>
        protected bool SafePlaySound(SoundEffectInstance sound)
        {
            try
            {
                sound.Play();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The base volume, chosen by the music flag, is set inside the try, so a failing setter
        /// also yields false.
        /// </summary>
        protected bool SafePlaySound(SoundEffectInstance sound, bool music)
        {
            try
            {
                sound.Volume = (music ? MusicVolume : SoundVolume);
                sound.Play();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The factor multiplies the base volume after it is set: music with MusicVolume 0.3 and a
        /// factor of 0.5 plays at 0.15.
        /// </summary>
        protected bool SafePlaySound(SoundEffectInstance sound, bool music, float volume)
        {
            try
            {
                sound.Volume = (music ? MusicVolume : SoundVolume);
                sound.Volume *= volume;
                sound.Play();
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
