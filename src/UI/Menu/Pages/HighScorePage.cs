/*
 * Shows the highscore list inside the menu window. When data sending is off, it takes the list
 * straight from the player account; otherwise it fetches it with an asynchronous network query.
 * DoInitWidget decides before each showing whether a reload is needed, DoAfterInTransition starts
 * the query, the OnQueryHighscore handler sets the result flags, and DoUpdate takes the list over
 * once the result is in and the loading timer check passes. Rows are drawn through a stencil mask
 * so only the list area shows them. Touch drags and flicks move a scroll target that the scroll
 * position eases toward every update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Interfaces;
using Microsoft.Xna.Framework.Content;
using VALLALIN.Core.Animation;
using VALLALIN.Core.UI;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.SpriteBatchExt;

namespace VALLALIN.UI.Menu.Pages
{
    /// <summary>
    /// Darstellung der Highscores
    /// </summary>
    class HighScorePage : MenuPage
    {
        /// <summary>
        /// Local copy of the list that is drawn. It is refilled from
        /// PlayerAccount.Instance.CurrentHighscore, and cleared in DoInitWidget when an online
        /// reload is due.
        /// </summary>
        private HighscoreItems items = new HighscoreItems();

        /// <summary>
        /// Animiert die Texte
        /// </summary>
        private TimeBasedAnimation aniFadeItems = new TimeBasedAnimation();

        /// <summary>
        /// Schriftart für Highscore
        /// </summary>
        private SpriteFont font;

        /// <summary>
        /// Sterne der Highcore
        /// </summary>
        private Texture2D textureStars;

        /// <summary>
        /// Plain texture used both to write the stencil rectangle and to draw the scrollbar.
        /// </summary>
        private Texture2D textureMask;

        /// <summary>
        /// Glod Farbe
        /// </summary>
        private Color textColorGold = Color.Yellow;

        /// <summary>
        /// Silber Farbe
        /// </summary>
        private Color textColorSilver = Color.LightGray;        

        /// <summary>
        /// Orange Farbe
        /// </summary>
        private Color textColorBronce = Color.Orange;

        /// <summary>
        /// Status-Flag
        /// </summary>
        private bool needupdate = true;

        /// <summary>
        /// Anzeige für Laden
        /// </summary>
        private bool loading;

        /// <summary>
        /// Status-Flag
        /// </summary>
        private bool error;        

        /// <summary>
        /// Localized lines shown while loading and after a failed query; they are loaded in
        /// DoLoadContent and released in UnLoadContent.
        /// </summary>
        private string[] loadingText;

        private string[] errorText;

        private string emptyText;

        /// <summary>
        /// True when the list has no entries; DrawEmpty is used only when neither loading nor error
        /// is set.
        /// </summary>
        private bool empty;

        /// <summary>
        /// Set in DoInitWidget when sending data is turned off; in that case no query runs and
        /// DoUpdate skips the loading check entirely.
        /// </summary>
        private bool offline;

        /// <summary>
        /// Set by the query handler once the result has arrived; DoUpdate waits for it before
        /// leaving the loading state.
        /// </summary>
        private bool loadingDone;

        /// <summary>
        /// Vertical offset of the first row relative to Position. 50 is the top of the list, and
        /// lower values scroll the rows up. It eases toward scrollTarget every update.
        /// </summary>
        private float scrollPosition;

        private float scrollTarget;
        /// <summary>
        /// Limits for scrollTarget: maxScroll is always 50, and minScroll is negative only with
        /// more than 12 items.
        /// </summary>
        private float maxScroll;
        private float minScroll;
        /// <summary>
        /// Height of the scrollbar in steps of 42 pixels, so 2 gives an 84 pixel bar.
        /// </summary>
        private int pageCount = 2;
        private int pageLength;
        private Rectangle scrollbarRect = Rectangle.Empty;

        private bool scrollbar;
        /// <summary>
        /// Built in InitRenderStateObjects: the first state writes the mask, and the second draws
        /// only where the mask was written.
        /// </summary>
        private DepthStencilState stencilMask;
        private DepthStencilState stencilTexture;

        /// <summary>
        /// Initialisiert eine neue Instanz der HighScorePage Klasse
        /// </summary>
        /// <param name="manager">Instanz des WidgetManagers</param>
        /// <param name="parent">Übergeordnetes Widget</param>
        public HighScorePage(IWidgetManager manager, IWidget parent, MainMenu menu)
            : base(manager, parent, menu)
        {
            canNavigate = true;
            Caption = "HIGHSCORE";
            // The handler reports the query result only through flags, which DoUpdate reads on a
            // later update.
            PlayerAccount.OnQueryHighscore += new EventHandler<QueryHighScoreEventArgs>(PlayerAccount_OnQueryHighscore);

            // Registers the timer that LoadHighscore restarts and DoUpdate checks before a loaded
            // result is shown.
            manager.Timer.AddTimer("tmr_highscore_loading", TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Fügt Inhalte der Seite hinzu
        /// </summary>        
        protected override void DoLoadContent(ContentManager defaultContent)
        {
            font = defaultContent.Load<SpriteFont>("Fonts/fontHighscore");
            textureStars = defaultContent.Load<Texture2D>("Textures/Menu/stars");
            textureMask = defaultContent.Load<Texture2D>("Textures/blank");
                        
            loadingText = MultiLanguageSupport.GetLocalizedStringList("highscore_loading");
            errorText = MultiLanguageSupport.GetLocalizedStringList("highscore_error");
            emptyText = MultiLanguageSupport.GetLocalizedString("highscore_empty");

            // The stencil states are created here and disposed in UnLoadContent, so they exist
            // only while content is loaded.
            InitRenderStateObjects();
            
            base.DoLoadContent(defaultContent);
        }

        /// <summary>
        /// Entlädt den Inhalt der Seite aus dem Speicher
        /// </summary>
        public override void UnLoadContent()
        {
            font = null;
            textureStars = null;
            textureMask = null;

            loadingText = null;
            errorText = null;
            emptyText = null;

            ReleaseRenderStateObjects();

            base.UnLoadContent();
        }

        /// <summary>
        /// Zeichnet die Menüseite
        /// </summary>        
        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // Resets the stencil buffer to 0 each frame, so only this frame's mask rectangle holds
            // the value 1.
            manager.GraphicsDevice.Clear(ClearOptions.Stencil, Color.Transparent, 1.0f, 0);

            base.DoDraw(spriteBatch, color);

            font.Spacing = -3;

            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, stencilMask, null);
            try
            {
                // Draws the list area in a transparent color, so nothing visible appears, but the
                // mask state sets the stencil to 1 under every covered pixel. The rectangle's size
                // follows Scale, so the mask shrinks with the page during transitions.
                spriteBatch.Draw(textureMask, new Rectangle((int)Position.X + 9, (int)Position.Y + 38, (int)(648 * Scale), (int)(343 * Scale)), Color.Transparent);                
            }
            finally
            {
                spriteBatch.End();
            }

            // From here on, pixels are written only where the stencil equals 1, so rows scrolled
            // above or below the list area are cut off.
            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, stencilTexture, null);
            
            try
            {
                // At most one status text is drawn, checked in the order loading, error, empty.
                // DrawItems runs in every case and draws no rows when items is empty.
                if (loading)
                {
                    DrawLoading(spriteBatch);
                }
                else if (error)
                {
                    DrawError(spriteBatch);
                }
                else if (empty)
                {
                    DrawEmpty(spriteBatch);                    
                }
                                
                DrawItems(spriteBatch, color);
            }
            finally
            {
                spriteBatch.End();
            }
        }
        

        /// <summary>
        /// Aktualisiert die Menüseite
        /// </summary>        
        protected override void DoUpdate(GameTime gameTime)
        {
            // The fade animation advances every update; its Position is the alpha factor for rows
            // and stars.
            aniFadeItems.Update(gameTime);

            if (!offline)
            {
                // A loaded result is taken over only on an update where the timer check passes,
                // the page is still loading, and the handler has set loadingDone.
                if (manager.Timer.CheckTimer("tmr_highscore_loading"))
                {
                    if (loading)
                    {
                        if (loadingDone)
                        {
                            loading = false;
                            // Copies the account's list into the local one, then derives empty and
                            // the scroll limits from it. The 300 ms fade-in starts only when there
                            // are rows.
                            PlayerAccount.Instance.CurrentHighscore.CopyTo(items);
                            empty = items.Count == 0;
                            if (!empty)
                            {
                                FadeItems(TimeSpan.FromMilliseconds(300));
                            }

                            UpdateScrollBounds();
                        }
                    }
                }
            }

            // Moves 20 percent of the remaining distance per update; for example, position 50 with
            // target -50 gives 30, then 14.
            scrollPosition = MathHelper.Lerp(scrollPosition, scrollTarget, 0.2f);

            if (scrollbar)
            {
                // The bar follows the eased position, not the target.
                CalculateScrollbarRect();
            }

            base.DoUpdate(gameTime);
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {            
            foreach (var gesture in gestures)
            {
                if (gesture.GestureType == GestureType.VerticalDrag)
                {
                    // A drag moves the target by the finger's movement so the list follows the
                    // finger, and the target is clamped right after.
                    scrollTarget += gesture.Delta.Y;
                    CheckScrollTarget();
                }
                if (gesture.GestureType == GestureType.Flick)
                {
                    if (gesture.Delta.Y != 0)
                    {
                        // The flick delta is a velocity, so it is scaled down by 45; a flick of
                        // -900 moves the target up by 20 pixels.
                        scrollTarget += gesture.Delta.Y / 45;
                        CheckScrollTarget();
                    }
                }
                
            }
        }

        protected void CheckScroll()
        {
            if (scrollPosition < minScroll)
            {
                scrollPosition = minScroll;
            }
            if (scrollPosition > maxScroll)
            {
                scrollPosition = maxScroll;
            }
        }

        /// <summary>
        /// Clamps the target between minScroll and maxScroll. With fewer than 12 items minScroll is
        /// above maxScroll (5 items give 224), and the second check wins, so the target ends at 50.
        /// </summary>
        protected void CheckScrollTarget()
        {
            if (scrollTarget <= minScroll)
            {
                scrollTarget = minScroll;
            }
            if (scrollTarget > maxScroll)
            {
                scrollTarget = maxScroll;
            }
        }

        protected void ResetScroll()
        {
            // 50 is the top position and equals maxScroll.
            scrollPosition = 50;
            scrollTarget = scrollPosition;
        }

        protected void UpdateScrollBounds()
        {
            // Each row is 32 pixels high and 12 rows fit in the list area. For example, 20 items
            // give minScroll -256, which brings the last 8 rows into view.
            minScroll = (32 * (items.Count - 12)) * -1;
            maxScroll = 50;

            // The scrollbar shows only where scrolling starts, so minScroll is below 0 for it.
            if (items.Count > 12)
            {
                // Scrollbar travel is the 343 pixel list height minus the bar (pageCount * 42) and
                // 15 pixels at each end; with pageCount 2 this is 229.
                pageLength = (int)Math.Round(343f - (pageCount * 42) - (15f * 2f));
                scrollbar = true;
            }
            else
            {
                scrollbar = false;
            }
        }

        /// <summary>
        /// Wird vor dem Einblenden aufgerufen
        /// </summary>        
        internal protected override void DoInitWidget()
        {            
            // A reload is due if the last query failed or the account marks its highscore as
            // outdated. Clearing error hides the error text until a new query fails.
            needupdate = error || PlayerAccount.Instance.HighscoreNeedUpdate;
            error = false;

            offline = !PlayerAccount.Instance.SendData;

            // Offline, the stored list is shown as is and no query follows. Online with a reload
            // due, the old rows are cleared so they do not show while loading.
            if (offline)
            {
                PlayerAccount.Instance.CurrentHighscore.CopyTo(items);
                empty = items.Count == 0;
            }
            else
            {
                if (needupdate)
                {
                    items.Clear();
                    empty = false;
                }
            }

            if (!PlayerAccount.Instance.SendData)
            {
                Caption = "HIGHSCORE - OFFLINE";
            }
            else
            {
                Caption = "HIGHSCORE";
            }

            // Each showing starts at the top of the list, with scroll bounds taken from the
            // current items.
            UpdateScrollBounds();
            ResetScroll();
            FadeItems(TimeSpan.Zero);
            
            base.DoInitWidget();
        }

        /// <summary>
        /// Wird nach der Einblendung aufgerufen
        /// </summary>        
        internal protected override void DoAfterInTransition()
        {
            if (!offline)
            {
                // The query starts only after the show transition ends, and LoadHighscore does
                // nothing unless needupdate is set.
                LoadHighscore();
            }
            base.DoAfterInTransition();
        }        

        protected void DrawStar(SpriteBatch batch, Vector2 pos, int index)
        {
            // Stars are 40x40 cells side by side in one texture; rank index 0, 1 or 2 picks the
            // cell at x 0, 40 or 80.
            Rectangle position = new Rectangle(index * 40, 0, 40, 40);
            batch.Draw(textureStars, Position + pos * Scale, position, Color.White * aniFadeItems.Position, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
        }

        protected void DrawLoading(SpriteBatch batch)
        {            
            TextHelper.DrawTextMultiline(batch, font, loadingText, 25,
                Position + new Vector2(340, 170) * Scale, TextAlignment.taCenter, Scale, Color.White);
        }

        protected void DrawError(SpriteBatch batch)
        {            
            TextHelper.DrawTextMultiline(batch, font, errorText, 25, 
                Position + new Vector2(340, 170) * Scale, TextAlignment.taCenter, Scale, Color.White);
        }

        protected void DrawEmpty(SpriteBatch batch)
        {            
            TextHelper.DrawTextEx(batch, font, emptyText,
                Position + new Vector2(340, 180) * Scale, TextAlignment.taCenter, Scale, Color.White);
        }


        protected void DrawItems(SpriteBatch spriteBatch, Color color)
        {
            // The scrollbar is left out during show and hide transitions, because its rectangle
            // does not scale with the page.
            if (scrollbar && !InTransition)
            {
                spriteBatch.Draw(textureMask, scrollbarRect, Color.White * 0.8f);
            }

            float y = scrollPosition;
            // Skips rows above the visible area: top is the row just before the one at the top
            // edge. For example, scrollPosition -14 gives 64 / 32 = 2, so top is 1 and y starts at
            // 18.
            int top = Math.Max((int)Math.Round((Math.Abs(scrollPosition - 50) / 32)) - 1, 0);
            y += top * 32f;
            
            for (int i = top; i < items.Count; i++)
            {
                // At most 15 rows, top through top + 14, are drawn; the stencil clips the partial
                // ones.
                if (i > top + 14)
                {
                    break;
                }
                // The first three ranks get gold, silver and bronze. From rank 4 on, the player's
                // own row is highlighted and the rest are white. The color passed in is
                // overwritten for each row.
                if (i == 0)
                {
                    color = textColorGold;
                }
                else
                if (i == 1)
                {
                    color = textColorSilver;
                }
                else
                if (i == 2)
                {
                    color = textColorBronce;
                }
                else
                if (items[i].PlayerID == PlayerAccount.Instance.PlayerID)
                {
                    color = new Color(255, 255, 77);
                }
                else
                {
                    color = Color.White;
                }

                // Multiplying by the fade position fades both color and alpha.
                color *= aniFadeItems.Position;

                // Ranks from 4 on show a right-aligned number such as "4."; the first three show a
                // star instead.
                if (i > 2)
                {
                    TextHelper.DrawTextEx(spriteBatch, font, (i + 1).ToString() + ".",
                                                            Position + new Vector2(70, y) * Scale, TextAlignment.taRight, Scale, color);
                }
                else
                {
                    DrawStar(spriteBatch, new Vector2(40, y - 8), i);
                }
                
                TextHelper.DrawTextEx(spriteBatch, font, items[i].Name,
                                    Position + new Vector2(90, y) * Scale, TextAlignment.taLeft, Scale, color);
                TextHelper.DrawTextEx(spriteBatch, font, items[i].Date.ToShortDateString(),
                    Position + new Vector2(360, y) * Scale, TextAlignment.taCenter, Scale, color);
                TextHelper.DrawTextEx(spriteBatch, font, MultiLanguageSupport.FormatNumber(items[i].Credits, font, "N0"),
                    Position + new Vector2(620, y) * Scale, TextAlignment.taRight, Scale, color);

                y += 32;
            }
        }
        
        /// <summary>
        /// Menuseite nach rechts drehen und aktuelle Seite nach links
        /// </summary>
        public override void NavigateLeft()
        {
            // The pages form a ring of main menu, highscore and settings.
            menu.Navigator.NavigateToPage(typeof(MainMenuPage), true);
        }

        /// <summary>
        /// Menuseite nach links drehen und aktuelle Seite nach rechts
        /// </summary>
        public override void NavigateRight()
        {
            menu.Navigator.NavigateToPage(typeof(SettingsPage), false);
        }

        protected void PlayerAccount_OnQueryHighscore(object sender, QueryHighScoreEventArgs e)
        {
            error = e.Error;
            // A failed query leaves needupdate set, so the next LoadHighscore tries again.
            needupdate = error;
            empty = !error && PlayerAccount.Instance.CurrentHighscore.Count == 0;

            // Set last, so DoUpdate never takes the result over before the flags above.
            loadingDone = true;
        }

        protected void LoadHighscore()
        {
            if (needupdate)
            {
                // Clearing the account's flag means a later showing queries again only if the
                // account sets the flag again or this query fails.
                PlayerAccount.Instance.HighscoreNeedUpdate = false;                
                StartLoadingAnimation();                                
                needupdate = false;
                empty = false;
                loading = true;
                loadingDone = false;

                // The result arrives through PlayerAccount_OnQueryHighscore.
                PlayerAccount.Instance.Net_QueryHighscore ();                
            }
        }

        protected void StartLoadingAnimation()
        {
            // Resetting before starting makes DoUpdate's check count from the start of this query.
            manager.Timer.ResetTimerState("tmr_highscore_loading");
            manager.Timer.StartTimer("tmr_highscore_loading");
        }

        protected void FadeItems(TimeSpan duration)
        {
            aniFadeItems.Start(duration, 1);
        }

        protected void InitRenderStateObjects()
        {
            stencilMask = new DepthStencilState();
            stencilMask.StencilEnable = true;
            stencilMask.StencilFunction = CompareFunction.Always;
            // Always passes, and replaces the stencil with 1 wherever the mask is drawn.
            stencilMask.StencilPass = StencilOperation.Replace;
            stencilMask.ReferenceStencil = 1;
            stencilMask.DepthBufferEnable = false;

            stencilTexture = new DepthStencilState();
            stencilTexture.StencilEnable = true;
            stencilTexture.StencilPass = StencilOperation.Keep;
            // Passes only where the mask wrote 1, and keeps the stencil unchanged.
            stencilTexture.StencilFunction = CompareFunction.Equal;
            stencilTexture.ReferenceStencil = 1;
            stencilTexture.DepthBufferEnable = false;
        }

        protected void ReleaseRenderStateObjects()
        {
            // Disposes only live objects and then nulls the fields, so a second call does nothing.
            if ((stencilMask != null) && (!stencilMask.IsDisposed))
            {
                stencilMask.Dispose();
            }
            stencilMask = null;

            if ((stencilTexture != null) && (!stencilTexture.IsDisposed))
            {
                stencilTexture.Dispose();
            }
            stencilTexture = null;            
        }

        protected void CalculateScrollbarRect()
        {
            // Fraction scrolled from 0 to about 1, clamped to 1.05; it only runs with more than 12
            // items, so minScroll is below 0.
            float y =  Math.Abs(scrollPosition - 50) / Math.Abs(minScroll);
            if (y > 1.05f)
            {
                y = 1.05f;
            }
            else
            if (y < 0)
            {
                y = 0;
            }

            if (pageCount < 0)
            {
                scrollbarRect = Rectangle.Empty;
            }
            else
            {
                // The bar sits 635 pixels right of the page and 80 pixels below the screen top,
                // moved down by the scrolled fraction of pageLength. For example, scrollPosition
                // -78 with minScroll -256 gives 0.5 and a top of 80 + 114.
                scrollbarRect = new Rectangle((int)Position.X + 635, 80 + (int)(y * pageLength), 10, (int)(pageCount * 42f));
            }
        }        
    }
}
