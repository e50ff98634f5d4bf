using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework.Content;
using VALLALIN.Core.Localization;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI;

namespace VALLALIN.UI.Menu.Pages
{
    /// <summary>
    /// Höheres Hauptmenu
    /// </summary>
    class MainMenuPage : MenuPage
    {
        /// <summary>
        /// Spiel-Button
        /// </summary>
        private MenuGameButton btnPlay;

        /// <summary>
        /// Spiellogo
        /// </summary>
        Texture2D logo;

        /// <summary>
        /// Initialisiert eine neue Instanz der MainMenuPage Klasse 
        /// </summary>
        /// <param name="manager">Instanz des WidgetManagers</param>
        /// <param name="parent">Übergeordnetes Widget</param>
        /// <param name="menu">Referenz auf das Elternmenu</param>
        public MainMenuPage(IWidgetManager manager, IWidget parent, MainMenu menu)
            : base(manager, parent, menu)
        {
            canNavigate = true;
            Caption = "GAMES";
        }

        /// <summary>
        /// Fügt Controls auf der Seite hinzu
        /// </summary>        
        protected override void DoLoadContent(ContentManager defaultContent)
        {
            // The base load must come first, because it sets Width and Height from the background.
            base.DoLoadContent(defaultContent);

            logo = defaultContent.Load<Texture2D>("Textures/Menu/logo");
        }

        /// <summary>
        /// Zeichnet grafische Inhalte auf der Seite
        /// </summary>        
        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            base.DoDraw(spriteBatch, color);

            spriteBatch.Begin();
            try
            {
                // The same logo is drawn four times, in the corners at (18,40), (18,260), (532,40)
                // and (532,260), scaled with the page.
                spriteBatch.Draw(logo, Position + new Vector2(18, 40) * Scale,
                    null, color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);

                spriteBatch.Draw(logo, Position + new Vector2(18, 260) * Scale,
                    null, color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);

                spriteBatch.Draw(logo, Position + new Vector2(532, 40) * Scale,
                    null, color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);

                spriteBatch.Draw(logo, Position + new Vector2(532, 260) * Scale,
                    null, color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Erzeugt alle Controls einer Seite
        /// </summary>
        protected override void CreateControls()
        {

            // X 0 is a placeholder; AlignControls centres this button horizontally after content
            // has loaded.
            btnPlay = CreateMenuButton(new Vector2(0, 105));
            base.CreateControls();
        }

        /// <summary>
        /// Wird nach dem herausschieben ausgeführt
        /// </summary>        
        internal protected override void DoAfterOutTransition()
        {
            // Returns the play button to its idle state so it doesn't show as pressed when the
            // page comes back.
            btnPlay.Reset();

            base.DoAfterOutTransition();
        }

        /// <param name="sender">InteralButton</param>
        /// <param name="args">EventArgs</param>
        protected override void MenuButtonClick(object sender, EventArgs args)
        {
            if (sender == btnPlay)
            {
                // Leaves the menu and starts play.
                menu.ShowMenu(false);
            }
        }
        

        protected override void UpdateControls()
        {
            base.UpdateControls();
        }


        protected override void AlignControls()
        {
            base.AlignControls();
        }


        /// <summary>
        /// Menuseite nach rechts drehen und aktuelle Seite nach links
        /// </summary>
        public override void NavigateLeft()
        {
            // The three pages form a ring: Main, Highscore, Settings; left and right step through
            // it in opposite directions.
            menu.Navigator.NavigateToPage(typeof(SettingsPage), true);
        }


        /// <summary>
        /// Menuseite nach links drehen und aktuelle Seite nach rechts
        /// </summary>
        public override void NavigateRight()
        {
            menu.Navigator.NavigateToPage(typeof(HighScorePage), false);
        }
    }
}
