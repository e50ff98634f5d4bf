/*
 * Tests MultiLanguageSupport: lookup by the thread's UI culture with a fallback to English, number
 * formatting limited to characters a font holds, and removal of characters a font cannot draw.
 * Before each test the constructor initializes the support and adds a "freegame" string for de and
 * en. FontOf builds a font with no texture that holds exactly the characters given.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VALLALIN.Core.Localization;
using Xunit;

namespace VALLALIN.Tests
{
    public class LanguageTests
    {
        public LanguageTests()
        {
            // Initialize runs before the two strings are added, so they sit alongside the built-in
            // ones.
            MultiLanguageSupport.Initialize();
            MultiLanguageSupport.AddLocalizedString("de", "freegame", "{0} von {1}");
            MultiLanguageSupport.AddLocalizedString("en", "freegame", "{0} of {1}");
        }

        static SpriteFont FontOf(string characters)
        {
            var chars = new List<char>(characters);
            chars.Sort();
            var rects = new List<Rectangle>();
            var kerning = new List<Vector3>();
            foreach (char c in chars)
            {
                // Each character gets an 8 by 8 glyph and zero kerning. Only the character set
                // matters to these tests.
                rects.Add(new Rectangle(0, 0, 8, 8));
                kerning.Add(Vector3.Zero);
            }
            return new SpriteFont(null, rects, rects, chars, 10, 0, kerning, null);
        }

        [Fact]
        public void LookupFollowsTheCultureAndFallsBack()
        {
            // de-AT resolves to the "de" strings, including the built-in "dialog_buttonYes".
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
            Assert.Equal("3 von 10", string.Format(MultiLanguageSupport.GetLocalizedString("freegame"), 3, 10));
            Assert.Equal("Ja", MultiLanguageSupport.GetLocalizedString("dialog_buttonYes"));

            // An unsupported language uses the default culture, English.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            // fr-FR is not supported, so the current culture name falls back to "en".
            Assert.Equal("en", MultiLanguageSupport.CurrentCultureName);
            Assert.Equal("No", MultiLanguageSupport.GetLocalizedString("dialog_buttonNo"));

            // Unknown key gives the key, unknown culture gives an empty string.
            Assert.Equal("nokey", MultiLanguageSupport.GetLocalizedString("nokey"));
            // Naming an unknown culture explicitly gives an empty string rather than the key.
            Assert.Equal("", MultiLanguageSupport.GetLocalizedString("fr", "freegame"));
            // The list call formats the key's string with the array as its arguments and returns
            // one string.
            Assert.Equal(new[] { "1 of 2" }, MultiLanguageSupport.GetLocalizedStringList("freegame", new[] { "1", "2" }));
        }

        [Fact]
        public void NumbersUseTheCultureAndOnlyCharactersTheFontHas()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            // en-US groups with ",", which stays when the font has it. Without ",", the separator
            // is replaced by ".", even when the font lacks "." as well.
            Assert.Equal("14,000", MultiLanguageSupport.FormatNumber(14000, FontOf("0123456789.,"), "N0"));
            // A separator the font lacks becomes '.'.
            Assert.Equal("14.000", MultiLanguageSupport.FormatNumber(14000, FontOf("0123456789."), "N0"));
            // Also with a font that lacks '.' itself.
            Assert.Equal("14.000", MultiLanguageSupport.FormatNumber(14000, FontOf("0123456789"), "N0"));

            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            // de-DE groups with ".", which the font has, so the number is unchanged.
            Assert.Equal("1.234.567", MultiLanguageSupport.FormatNumber(1234567, FontOf("0123456789.,"), "N0"));
        }

        [Fact]
        public void CheckStringDropsWhatTheFontCannotDraw()
        {
            // The space and the euro sign are missing from the font and dropped; "A", "n", "a" and
            // "B" stay, giving "AnnaB".
            Assert.Equal("AnnaB", MultiLanguageSupport.CheckString("Anna B€", FontOf("ABan")));
        }
    }
}
