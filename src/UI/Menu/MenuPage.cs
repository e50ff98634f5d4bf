using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework.Content;
using VALLALIN.Core.UI2;
using VALLALIN.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Input;

namespace VALLALIN.UI.Menu
{
    /// <summary>
    /// Basisklasse für alle Popup-Seiten 
    /// </summary>
    class MenuPage : Widget2Page
    {
        /// <summary>
        /// Vertical spacing step reserved for menu buttons on a page; no code shown here reads it.
        /// </summary>
        protected const int ButtonOffset = 70;

        /// <summary>
        /// Hintergrundbild
        /// </summary>
        private Texture2D background;

        /// <summary>
        /// Gibt an ob vom Menu aus zu einer 
        /// anderen Seite navigiert werden darf
        /// </summary>
        protected bool canNavigate;

        /// <summary>
        /// Schriftart für Hintergrundbildüberschrift
        /// </summary>
        internal SpriteFont fontCaption;

        /// <summary>
        /// Elternmenu
        /// </summary>
        protected MainMenu menu;

        /// <summary>
        /// Alle Buttons auf der Seite
        /// </summary>
        private List<Widget2> controls = new List<Widget2>();

        /// <summary>
        /// Read by the menu's navigator to decide whether swipes may leave this page; subclasses
        /// set the backing field in their constructors.
        /// </summary>
        public bool CanNavigate
        {
            get { return canNavigate; }
        }

        public string Caption = "";

        /// <summary>
        /// Initialisiert eine neue Instanz der MenuPage Klasse
        /// </summary>
        /// <param name="manager">Instanz des WidgetManagers</param>
        /// <param name="parent">Übergeordnete Widget</param>
        /// <param name="menu">Referenz auf das Elternmenu</param>
        public MenuPage(IWidgetManager manager, IWidget parent, MainMenu menu)
            : base(manager, parent)
        {
            // Must be assigned before CreateControls, because overrides of CreateControls and
            // their click handlers may reach the parent menu.
            this.menu = menu;
            // CreateControls runs from the base constructor, so subclass field initialisers have
            // already run but the subclass constructor body has not yet.
            CreateControls();
        }       

        /// <summary>
        /// Blendet die Seite ein
        /// </summary>
        public void Show()
        {
            // Centres the page horizontally, 30 pixels from the top; Width is only valid once
            // DoLoadContent has read the background size.
            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, 30);

            Widget2ScaleTransition transition = new Widget2ScaleTransition();
            transition.TransitionTime = TimeSpan.FromMilliseconds(300);
            transition.Scale = 1f;
            transition.Widget = this;
            transition.TransitionDirection = 1;
            // Starts from zero scale so the transition grows the page from nothing up to full size
            // over 300 ms.
            Scale = 0;

            ExecuteInTransition(transition);

            manager.SoundManager.PlaySound("overlayopen", false);
        }

        /// <summary>
        /// Blendet die Seite aus
        /// </summary>
        public void Hide()
        {
            Widget2ScaleTransition transition = new Widget2ScaleTransition();
            transition.TransitionTime = TimeSpan.FromMilliseconds(300);
            // Target scale stays 1; direction -1 runs the same scale transition backwards, so the
            // page shrinks out.
            transition.Scale = 1f;
            transition.Widget = this;
            transition.TransitionDirection = -1;
            ExecuteOutTransition(transition);

            manager.SoundManager.PlaySound("overlayclose", false);
        }

        /// <summary>
        /// Menüobjekt nach links bewegen
        /// </summary>
        public virtual void NavigateLeft()
        {            
        }

        /// <summary>
        /// Menüobjekt nach rechts bewegen
        /// </summary>
        public virtual void NavigateRight()
        {            
        }

        public virtual void NavigateBack()
        {
        }

        /// <summary>
        /// Fügt Inhalte einer Seite hinzu
        /// </summary>        
        protected override void DoLoadContent(ContentManager defaultContent)
        {
            fontCaption = defaultContent.Load<SpriteFont>("Fonts/fontDialog");
            background = defaultContent.Load<Texture2D>("Textures/Menu/MenuWindow");

            // The page takes its size from the background texture, so every later layout step
            // depends on this load.
            Width = background.Width;
            Height = background.Height;

            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, 30);
        }

        /// <summary>
        /// Wird nach dem Laden der Inhalte ausgeführt
        /// </summary>
        protected override void AfterLoadContent()
        {
            // Runs after loading because centring the buttons needs the page Width taken from the
            // background.
            AlignControls();

            base.AfterLoadContent();
        }

        /// <summary>
        /// Zeichnet die Menuseite
        /// </summary>        
        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            spriteBatch.Begin();
            try
            {
                spriteBatch.Draw(background, Position, null, color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);

                // Negative spacing tightens the caption glyphs; this is set on the shared font
                // object every frame.
                fontCaption.Spacing = -2;
                // An empty caption skips drawing the text entirely.
                if (Caption != "")
                    TextHelper.DrawTextEx(spriteBatch, fontCaption, Caption, Position + new Vector2(30, 7), TextAlignment.taLeft, Scale, new Color(254, 254, 76));
            }
            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Aktualisiert die Menuseite
        /// </summary>        
        protected override void DoUpdate(GameTime gameTime)
        {
            UpdateControls();

            base.DoUpdate(gameTime);
        }

        /// <summary>
        /// Erzeugt alle Controls einer Seite
        /// </summary>
        protected virtual void CreateControls()
        {
        }

        /// <summary>
        /// Legt die Platzierung aller Controls fest
        /// </summary>
        protected virtual void AlignControls()
        {
            // Only plain and game buttons are centred horizontally, keeping their Y; check buttons
            // are never added to this list, so they keep their own position.
            for (int i = 0; i < controls.Count; i++)
            {
                if ((controls[i] is MenuButton) || (controls[i] is MenuGameButton))
                {
                    // Example: page 680 wide, button 200 wide, gives X = 340 - 100 = 240.
                    controls[i].TopLeft = new Vector2(Width / 2 -
                        controls[i].Width / 2, controls[i].TopLeft.Y);
                }                
            }
        }

        /// <summary>
        /// Aktualisiert interne Controls
        /// </summary>
        protected virtual void UpdateControls()
        {            
        }

        /// <param name="sender">InteralButton</param>
        /// <param name="args">EventArgs</param>
        protected virtual void MenuButtonClick(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Erstelt einen neuen Button und fügt diesen der Liste sichbarer Controls hinzu
        /// </summary>
        /// <param name="position">Position des Button</param>
        /// <returns>neuer Button</returns>
        protected MenuButton CreateButton(Vector2 position)
        {
            MenuButton button = new MenuButton(manager, this);
            button.TopLeft = position;
            // Every button created here reports clicks to the overridable MenuButtonClick, so
            // subclasses tell buttons apart by sender.
            button.OnClick += new EventHandler(MenuButtonClick);
            controls.Add(button);
            return button;
        }

        /// <summary>
        /// Erstellt einen neuen Spiel-button und fügt diesen der Liste sichbarer Controls hinzu
        /// </summary>
        /// <param name="position">Position des Buttons</param>
        /// <returns>neuer Button</returns>
        protected MenuGameButton CreateMenuButton(Vector2 position)
        {
            MenuGameButton button = new MenuGameButton(manager, this);
            button.TopLeft = position;
            button.OnClick += new EventHandler(MenuButtonClick);
            controls.Add(button);
            return button;
        }

        /// <summary>
        /// Erstellt einen neuen Checkbutton
        /// </summary>
        /// <returns>neuer Checkbutton</returns>
        protected MenuCheckButton CreateCheckButton()
        {
            // Unlike CreateButton, this neither adds to the controls list nor wires a click
            // handler; callers must subscribe to OnClick themselves, and the button is not
            // centred.
            return new MenuCheckButton(manager, this, "Textures/Menu/MenuButtons", 4);
        }
        /// <summary>
        /// Gibt einen Button anhand seines Index zurück
        /// </summary>
        /// <param name="index">Indexnummer</param>
        /// <returns>Button</returns>
        protected Widget2 Controls(int index)
        {
            // Throws ArgumentOutOfRangeException when index is outside 0..ControlCount-1.
            return controls[index];
        }

        /// <summary>
        /// Gibt die Anzahl an Buttons zurück
        /// </summary>
        protected int ControlCount
        {
            get { return controls.Count; }
        }
    }
}
