using VALLALIN.Core.Interfaces;

namespace VALLALIN.Core.Sound
{
    /// <summary>
    /// Plays a sound effect or music once, without looping.
    /// </summary>
    internal static class SoundManagerExtension
    {
        public static void PlaySound(this ISoundManager soundManager, string name)
        {
            soundManager.PlaySound(name, false);
        }

        public static void PlayMusic(this ISoundManager soundManager, string name)
        {
            soundManager.PlayMusic(name, false);
        }
    }
}
