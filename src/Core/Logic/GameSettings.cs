namespace VALLALIN.Core.Logic
{
    /// <summary>
    /// Beinhaltet statische Einstellungen des Spiels.
    /// </summary>
    public class GameSettings
    {
        /// <summary>Ob der Sound an ist.</summary>
        public static bool SoundOn = true;

        /// <summary>Ob die Musik an ist.</summary>
        public static bool MusicOn = true;
    }
}
