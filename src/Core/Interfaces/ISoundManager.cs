/*
 * Audio contract in which sounds, music and songs are each loaded from a ContentManager and then
 * played, paused, stopped, re-volumed or removed by a string name. PlayMusicLoop takes a name,
 * while PauseMusicLoop, ResumeMusicLoop, StopMusicLoop, PauseSong, ResumeSong and StopSong take
 * none, so those act without naming a track. In this game, OnLoading hands its handler a
 * SoundManagerLoadingArgs whose SoundManager loads the assets, and UserRequest is polled to hold
 * the start screen open.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace VALLALIN.Core.Interfaces
{
    public interface ISoundManager
    {
        bool SoundOn { get; set; }
        bool MusicOn { get; set; }
        bool UserRequest { get; }
        event EventHandler<SoundManagerLoadingArgs> OnLoading;

        void LoadSound(ContentManager content, string name);
        void LoadMusic(ContentManager content, string name);        
        void LoadMusic(ContentManager content, string source, string name);

        void LoadSong(ContentManager content, string name);

        void RemoveSound(string name);
        void RemoveMusic(string name);        
        void RemoveSong(string name);

        void PlaySound(string name, bool loop);
        void PlaySoundNew(string name);
        void PlaySoundNew(string name, float volume);
        void PlaySound(string name, bool loop, float volume);
        void StopSound(string name);

        void PlayMusic(string name, bool loop);
        void PlayMusic(string name, bool loop, float volume);        
        void PlaySong(string name, bool loop, float volume);

        void PlayMusicLoop(string name);
        void PauseMusicLoop();
        void ResumeMusicLoop();
        void StopMusicLoop();

        void StopSong();

        void AdjustMusicVolume(string name, float volume);
        void AdjustSongVolume(float volume);
        void PlayMusicNew(string name);

        void StopMusic(string name);
        void PauseMusic(string name);
        void ResumeMusic(string name);

        void PauseSong();
        void ResumeSong();

        /// <summary>
        /// Takes the frame's GameTime, so it is meant to be called once per update.
        /// </summary>
        void UpdateSoundObjects(GameTime gameTime);        
    }
}
