/*
 * Lets the player turn sound, music and data sending on or off and change the player name, using
 * four check buttons on the menu window. The buttons are built in CreateControls while the base
 * constructor runs, and get their localized captions in DoLoadContent. Their checked state is
 * refreshed from the sound manager on every update and from the account each time the page is
 * shown. Clicks write a button's state back to the sound manager or the account. The name button
 * instead opens the system keyboard, whose callback stores the new name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.GamerServices;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework.Content;
using VALLALIN.Core.Localization;
using VALLALIN.Core.SpriteBatchExt;

namespace VALLALIN.UI.Menu.Pages
{
    /// <summary>
    /// Einstellungsseite
    /// </summary>
    class SettingsPage : MenuPage
    {
        /// <summary>
        /// Made by CreateCheckButton, so they are not in the base page's control list and
        /// AlignControls does not center them; their positions stay as set in CreateControls.
        /// </summary>
        private MenuCheckButton btnSound;
        private MenuCheckButton btnMusic;
        private MenuCheckButton btnPlayername;
        private MenuCheckButton btnSendData;

        /// <summary>
        /// Initialisiert eine neue Instanz der SettingsPage Klasse
        /// </summary>
        /// <param name="manager">Instanz des WidgetManagers</param>
        /// <param name="parent">Übergeordnetes Widget</param>
        /// <param name="menu">Referenz auf das Elternmenu</param>
        public SettingsPage(IWidgetManager manager, IWidget parent, MainMenu menu)
            : base(manager, parent, menu)
        {
            // CreateControls has already run from the base constructor by the time this line
            // executes.
            canNavigate = true;
        }

        /// <summary>
        /// Fügt Controls auf der Seite hinzu
        /// </summary>        
        protected override void DoLoadContent(ContentManager defaultContent)
        {
            // The buttons already exist here because the constructor created them, so their
            // captions can be set before the base loads the window.
            Caption = MultiLanguageSupport.GetLocalizedString("menu_settings").ToUpper();

            btnSound.CheckedCaption = MultiLanguageSupport.GetLocalizedString("menu_settings_soundon");
            btnSound.UnCheckedCaption = MultiLanguageSupport.GetLocalizedString("menu_settings_soundoff");
            btnMusic.CheckedCaption = MultiLanguageSupport.GetLocalizedString("menu_settings_musicon");
            btnMusic.UnCheckedCaption = MultiLanguageSupport.GetLocalizedString("menu_settings_musicoff");
            btnSendData.CheckedCaption = MultiLanguageSupport.GetLocalizedString("menu_settings_sending_on");
            btnSendData.UnCheckedCaption = MultiLanguageSupport.GetLocalizedString("menu_settings_sending_off");
            // The name button gets a single caption, not a checked and an unchecked one.
            btnPlayername.Caption = MultiLanguageSupport.GetLocalizedString("menu_settings_playername");

            base.DoLoadContent(defaultContent);
        }


        internal protected override void DoInitWidget()
        {
            // Read each time the page is shown, so a change made elsewhere is reflected.
            btnSendData.Checked = PlayerAccount.Instance.SendData;
            
            base.DoInitWidget();
        }


        /// <summary>
        /// Erzeugt alle Controls einer Seite
        /// </summary>
        protected override void CreateControls()
        {
            btnSound = CreateCheckButton();
            btnSound.Button = (int)MainButtons.bvSound;
            btnSound.TopLeft = new Vector2(30, 215);
            btnSound.OnClick += new EventHandler(DoButtonClick);

            btnMusic = CreateCheckButton();
            btnMusic.Button = (int)MainButtons.bvMusic;
            btnMusic.TopLeft = new Vector2(240, 215);
            btnMusic.OnClick += new EventHandler(DoButtonClick);

            btnPlayername = CreateCheckButton();
            btnPlayername.Button = (int)MainButtons.bvPlayername;
            btnPlayername.SimpleButton = true;
            btnPlayername.TopLeft = new Vector2(460, 215);
            btnPlayername.OnClick += new EventHandler(DoButtonClick);

            btnSendData = CreateCheckButton();
            btnSendData.Button = (int)MainButtons.bvSend;
            btnSendData.TopLeft = new Vector2(240, 40);
            btnSendData.OnClick += new EventHandler(DoButtonClick);                       
        }
        

        /// <summary>
        /// Aktualisiert interne Controls
        /// </summary>
        protected override void UpdateControls()
        {
            // Refreshed on every update, so sound or music changes made elsewhere show on the
            // buttons.
            btnSound.Checked = manager.SoundManager.SoundOn;
            btnMusic.Checked = manager.SoundManager.MusicOn;

            base.UpdateControls();
        }


        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {            
            base.DoDraw(spriteBatch, color);
        }
        
        /// <summary>
        /// Menuseite nach rechts drehen und aktuelle Seite nach links
        /// </summary>
        public override void NavigateLeft()
        {
            menu.Navigator.NavigateToPage(typeof(HighScorePage), true);
        }


        /// <summary>
        /// Menuseite nach links drehen und aktuelle Seite nach rechts
        /// </summary>
        public override void NavigateRight()
        {
            menu.Navigator.NavigateToPage(typeof(MainMenuPage), false);
        }

        /// <summary>
        /// One handler serves all four buttons. Each branch copies the button's Checked state into
        /// the matching setting, except the name button, which opens the keyboard.
        /// </summary>
        protected void DoButtonClick(object sender, EventArgs args)
        {
            if (sender == btnSound)
            {
                manager.SoundManager.SoundOn = btnSound.Checked;
            }

            if (sender == btnMusic)
            {
                manager.SoundManager.MusicOn = btnMusic.Checked;
            }

            if (sender == btnPlayername)
            {
                UpdatePlayerName();
            }

            if (sender == btnSendData)
            {
                PlayerAccount.Instance.SendData = btnSendData.Checked;
            }
        }

        protected void UpdatePlayerName()
        {
            // Disabled while the keyboard is open so another click cannot start a second input;
            // PlayerNameCallback enables it again.
            btnPlayername.Enabled = false;
            Guide.BeginShowKeyboardInput(PlayerIndex.One, btnPlayername.Caption, 
                MultiLanguageSupport.GetLocalizedString("playername_query"), 
                PlayerAccount.Instance.PlayerName, PlayerNameCallback, null);
        }


        protected void PlayerNameCallback(IAsyncResult r)
        {
            // Null means the input was cancelled. A null, empty or unchanged name leaves the
            // account as it is.
            string res = Guide.EndShowKeyboardInput(r);            

            if ((res != null) && (res != "") &&
                (!PlayerAccount.Instance.PlayerName.Equals(res)))
            {
                // The name is cut to 15 characters (a 20-character entry keeps its first 15),
                // passed through CheckString with the caption font, then stored and sent with
                // Net_UpdateUserName.
                PlayerAccount.Instance.PlayerName = MultiLanguageSupport.CheckString(res.Length > 15 ? res.Substring(0, 15) : res, fontCaption);

                PlayerAccount.Instance.Net_UpdateUserName();
            }

            // Re-enabled on every path, including a cancelled input.
            btnPlayername.Enabled = true;
        }
    }
}
