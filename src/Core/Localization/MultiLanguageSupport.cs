using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;
using System.Globalization;

namespace VALLALIN.Core.Localization
{
    //Eine Version einer Sprachkultur.
    public class AppCulture
	{
        private string culture;

        private CultureInfo info;

        public CultureInfo CultureInfo
        {
            get { return info; }
        }

        private Dictionary<string, string> strings = new Dictionary<string, string>();
        
        public AppCulture(string culture)
		{
            this.culture = culture;
            this.info = new CultureInfo(culture);
        }

        public void AddLocalizedString(string name, string text)
        { strings.Add(name, text); }

        /// <summary>
        /// An unknown key returns the key itself, so missing translations show as their key instead
        /// of blank text.
        /// </summary>
        public string GetLocalizedString(string name)
        {
            string text;
            if (strings.TryGetValue(name, out text))
                return text;
            else
                return name;
        }

        /// <summary>
        /// Liefert den aktuelle Kultur zurück, z.B. en
        /// </summary>
        public string Culture { get { return culture; } }
	}

    /// <summary>
    /// Fügt spreachunterstützung für das Spiel hinzu.
    /// </summary>
    public class MultiLanguageSupport
    {
        private static Dictionary<string,AppCulture> cultures = 
            new Dictionary<string,AppCulture>();
        private static string defaultCulture = "";

        #region Kultur Management

        /// <summary>
        /// Prüft ob die Kultur verfügbar ist.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected static bool SupportsCulture(string culture)
        { return cultures.ContainsKey(culture); }

        /// <summary>
        /// Liefert die aktuelle Kultur zurück, falls die Kultur verfügbar ist.
        /// </summary>
        public static string CurrentCultureName
        {
            get 
            {
                // Only the two-letter language code is matched, so "de-AT" and "de-DE" both map to
                // "de"; unsupported languages use the default culture.
                string culture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                if (!SupportsCulture(culture))
                    return defaultCulture;
                return culture;
            }
        }

        public static AppCulture CurrentCulture
        {
            get
            {
                AppCulture appCulture = null;

                // Gives null if no cultures are registered, which makes callers such as
                // FormatNumber fail.
                cultures.TryGetValue(CurrentCultureName, out appCulture);
                return appCulture;
            }
        }

        /// <summary>
        /// Fügt Kulturunterstützung hinzu.
        /// </summary>
        /// <param name="culture"></param>
        public static void RegisterCultureSupport(string culture, bool isDefault)
        {
            // Registering a culture again replaces it and drops all strings already added to it.
            cultures[culture] = new AppCulture(culture);
            if (isDefault)
                defaultCulture = culture;
        }

        #endregion

        #region Initialisierung

        /// <summary>
        /// Initialisiert die Sprachunterstützung.
        /// </summary>
        public static void Initialize()
        {
            //Lösche alle Cultures
            UnInitialize();
            //Füge Sprachen hinzu
            RegisterCultureSupport("en",true);
            RegisterCultureSupport("de", false);            

            // Strings laden.
            MultiLanguageSupport.AddLocalizedString("de", "dialog_buttonYes", "Ja");
            MultiLanguageSupport.AddLocalizedString("en", "dialog_buttonYes", "Yes");

            MultiLanguageSupport.AddLocalizedString("de", "dialog_buttonNo", "Nein");
            MultiLanguageSupport.AddLocalizedString("en", "dialog_buttonNo", "No");
            
            MultiLanguageSupport.AddLocalizedString("de", "dialog_titel", "Musik unterbrechen");
            MultiLanguageSupport.AddLocalizedString("en", "dialog_titel", "Can play game music?");
            
            MultiLanguageSupport.AddLocalizedString("de", "dialog_query", "Möchtest du die Musik unterbrechen, um die Hintergrundmusik des Spiels zu hören?");
            MultiLanguageSupport.AddLocalizedString("en", "dialog_query", "Is it ok to stop currently playing music and play the game music?");
        }

        /// <summary>
        /// Gibt die aktuelle Sprachunterstützung frei.
        /// </summary>
        public static void UnInitialize()
        {
            cultures.Clear();
        }

        public static string FormatLocalizedTexture(string root, string name)
        {
            // "Content" is the content root itself, so only the culture folder is put in front of
            // the name.
            if (root.Equals("Content"))
            {
                return CurrentCultureName + "/" + name;
            }
            else
            {
                return root + "/" + CurrentCultureName + "/" + name;
            }            
        }

        #endregion

        #region Unterstützung für String

        /// <summary>
        /// Fügt einen lokalisierten String hinzu.
        /// </summary>
        /// <param name="culture">Die Kultur z.B. "de".</param>
        /// <param name="name">Der Name des Strings.</param>
        /// <param name="value">Der Wert.</param>
        public static void AddLocalizedString(string culture, string name, string value)
        {
            // A key that already exists for the same culture makes Dictionary.Add throw.
            AppCulture appCulture;
            if (cultures.TryGetValue(culture,out appCulture))
            {
                appCulture.AddLocalizedString(name, value);
            }
        }

        /// <summary>
        /// Liefert einen String für die angegebene Kultur zurück.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetLocalizedString(string culture, string name)
        {
            AppCulture appCulture;
            if (cultures.TryGetValue(culture, out appCulture))
            {
                return appCulture.GetLocalizedString(name);
            }
            // An unknown culture gives an empty string, while an unknown key within a known
            // culture gives the key.
            return "";
        }

        /// <summary>
        /// Liefert einen String für die aktuelle Kultur zurück.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetLocalizedString(string name)
        {
            return GetLocalizedString(CurrentCultureName, name);
        }

        /// <summary>
        /// Ermöglicht Listen als Strings zurückzugeben.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string[] GetLocalizedStringList(string name)
        {
            string text = GetLocalizedString(name);
            return text.Split(new string[] { "\n" }, StringSplitOptions.None);
        }

        /// <summary>
        /// Ermöglicht Listen als Strings zurückzugeben.
        /// z.B. ((*1*))
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string[] GetLocalizedStringList(string name, string[] args)
        {
            // Arguments are filled in before splitting, so a value containing a line break also
            // creates extra lines.
            string text = GetLocalizedString(name);
            text = string.Format(text, args);
            return text.Split(new string[] { "\n" }, StringSplitOptions.None);
        }
        #endregion

        #region Weitere Unterstützung
        /// <summary>
        /// Formatiert eine Zahl.
        /// </summary>
        /// <param name="number">Enthält die Zahl, die formatiert werden soll</param>
        /// <param name="font">Enthält den Font, in welchem die Zahl später angezeigt werden soll</param>
        /// <param name="format">Enthält das Anzeigeformat, z.B. N0, d, c</param>
        /// <returns>Die formatierte Zeichenkette</returns>
        public static string FormatNumber(float number, SpriteFont font, string format)
        {
            // Characters the font cannot draw, and whitespace such as a non-breaking group
            // separator, are replaced by "."; for example 14000 as "14 000" becomes "14.000".
            string formattedNumber = number.ToString(format, CurrentCulture.CultureInfo);
            int i = 0;
            while (i < formattedNumber.Length)
            {
                if (!font.Characters.Contains(formattedNumber[i]) ||
                    Convert.ToString(formattedNumber[i]).Trim() == "")
                {
                    formattedNumber = formattedNumber.Remove(i, 1);
                    formattedNumber = formattedNumber.Insert(i, ".");
                }
                i++;
            }
            return formattedNumber;
        }

        /// <summary>
        /// Prüft einen String anhand des verwendeten Fonts,
        /// indem Zeichen, die der Font nicht beinhaltet, entfernt werden
        /// </summary>
        /// <param name="s"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public static string CheckString(string s, SpriteFont font)
        {
            // Unlike FormatNumber, unsupported characters and whitespace are removed instead of
            // replaced, so spaces between words disappear.
            int i = 0;
            while (i < s.Length)
            {
                if (!font.Characters.Contains(s[i]) ||
                    Convert.ToString(s[i]).Trim() == "")
                    s = s.Remove(i, 1);
                else
                    i++;
            }
            return s;
        }
        #endregion
    }
}
