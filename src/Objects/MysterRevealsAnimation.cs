/*
 * Reveals mystery symbols on a grid of 5 reels by 4 rows. Start records which cells hold
 * SlotSymbol.Mystery and shows a static symbol texture on them for 200 ms. It then replaces those
 * cells with the Symbol field and plays a one-shot movie over each replaced cell. Update advances
 * a small state machine and Draw renders according to that state, so both must be called every
 * frame while Enabled is true. Symbol must be set before the 200 ms wait ends, because
 * SwitchSymbols reads it at that moment.
 */
#region Using Directives

using System;

using VALLALIN.Core.Timer;
using VALLALIN.Logic;
using VALLALIN.Reels;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace VALLALIN.Objects
{
    public class MysterRevealsAnimation
    {
        #region Fields

        private SymbolMovieAnimation animation;
        /// <summary>
        /// Cells to reveal, indexed [reel, row]: 1 marks a cell, 0 leaves it alone.
        /// </summary>
        private byte[,] map = new byte[5, 4];
        /// <summary>
        /// -1 idle, 0 waiting on the timer, 1 movie playing, 2 one last frame before disabling.
        /// </summary>
        private int state = -1;
        private SimpleTimer timer = new SimpleTimer();
        private Slotmachine slotmachine;
        private bool enabled;

        public SlotSymbol Symbol;

        #endregion

        #region Properties

        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        #endregion

        #region Initialization

        public MysterRevealsAnimation(Slotmachine slotmachine)
        {
            this.slotmachine = slotmachine;

            animation = new SymbolMovieAnimation("animation_mystery", 7, 15);
            // With RunOnce, state 1 of Update waits for the movie to clear its own Enabled flag.
            animation.Type = AnimationType.RunOnce;
        }

        #endregion

        #region Implementation

        public void LoadContent(ContentManager content)
        {
            animation.LoadContent(content);
        }

        public void ReleaseContent()
        {
            animation.ReleaseContent();
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                for (int i = map.GetLowerBound(0); i <= map.GetUpperBound(0); ++i)
                {
                    for (int j = map.GetLowerBound(1); j <= map.GetUpperBound(1); ++j)
                    {                        
                        if (map[i, j] != 0)
                        {
                            // Uses the reel's SlotX and row j's SlotY, then raises the point 29
                            // pixels.
                            Vector2 pos = new Vector2(slotmachine.SlotLines[i].SlotX, slotmachine.SlotLines[i].SlotY(j));
                            pos.Y -= 29;

                            if (animation.Enabled)
                            {
                                // Passes false, so the caller must already have begun spriteBatch.
                                animation.Draw(spriteBatch, pos, false);
                            }
                            else if (state == 0)
                            {
                                // While waiting, each marked cell shows entry 14 of the slot
                                // machine's symbol textures.
                                spriteBatch.Draw(slotmachine.Texture_SlotSymbols[14], pos, Color.White);
                            }
                        }
                    }
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                switch (state)
                {
                    case 0:
                        // UpdateTimer returns false once the 200 ms timer has run out.
                        if (!UpdateTimer(gameTime))
                        {
                            // Symbols are swapped before the movie starts, so the reels already
                            // hold the revealed symbol under it.
                            SwitchSymbols();
                        
                            state = 1;
                            animation.Enabled = true;
                        }
                        break;
                    case 1:
                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        {
                            state = 2;
                        }
                        break;
                    // One extra Update passes between the end of the movie and Enabled turning
                    // false.
                    case 2:
                        state = -1;
                        enabled = false;
                        break;
                }
            }
        }

        public void Start()
        {
            // The map is captured from the reels at Start; later reel changes do not alter which
            // cells are revealed.
            FillMap();

            timer.Start(TimeSpan.FromMilliseconds(200));
            state = 0;
            enabled = true;
        }

        protected void FillMap()
        {
            for (int i = map.GetLowerBound(0); i <= map.GetUpperBound(0); ++i)
            {
                for (int j = map.GetLowerBound(1); j <= map.GetUpperBound(1); ++j)
                {
                    if (slotmachine.SlotLines[i].ReelSymbol(j) == SlotSymbol.Mystery)
                    {
                        map[i, j] = 1;
                    }
                    else
                    {                        
                        map[i, j] = 0;
                    }

                    // This switch runs after every row, so a row marked above is cleared again
                    // whenever the reel's key row is not Mystery, and the last pass decides the
                    // result. Reels 0 and 4 keep rows 1..3 only if row 0 is Mystery. Reels 1 and 3
                    // keep rows 2..3 only if row 1 is Mystery. Reel 2 keeps row 3 only if row 2 is
                    // Mystery. Example: reel 1 with Mystery in rows 0, 2 and 3 but not row 1 ends
                    // with only row 0 marked.
                    switch (i)
                    {
                        case 0:
                        case 4:
                            if (slotmachine.SlotLines[i].ReelSymbol(0) != SlotSymbol.Mystery)
                            {
                                map[i, 1] = 0;
                                map[i, 2] = 0;
                                map[i, 3] = 0;
                            }
                            break;
                        case 1:
                        case 3:
                            if (slotmachine.SlotLines[i].ReelSymbol(1) != SlotSymbol.Mystery)
                            {
                                map[i, 2] = 0;
                                map[i, 3] = 0;
                            }
                            break;
                        case 2:
                            if (slotmachine.SlotLines[i].ReelSymbol(2) != SlotSymbol.Mystery)
                            {
                                map[i, 3] = 0;
                            }
                            break;
                    }

                }
            }
        }

        protected bool UpdateTimer(GameTime gameTime)
        {
            timer.Update(gameTime);

            // Returns the timer's Enabled flag after advancing it; callers treat false as expired.
            return timer.Enabled;
        }
        
        protected void SwitchSymbols()
        {
            for (int i = map.GetLowerBound(0); i <= map.GetUpperBound(0); ++i)
            {               
                for (int j = map.GetLowerBound(1); j <= map.GetUpperBound(1); ++j)
                {
                    if (map[i, j] != 0)
                        slotmachine.SlotLines[i].SwitchSymbol(j, Symbol);
                }               
            }

            // Row -1 is outside map, so it is handled here and switched only when both it and row
            // 0 of the same reel are Mystery.
            for (int i = map.GetLowerBound(0); i <= map.GetUpperBound(0); ++i)
            {
                if (slotmachine.SlotLines[i].ReelSymbol(-1) == SlotSymbol.Mystery &&
                    slotmachine.SlotLines[i].ReelSymbol(0) == SlotSymbol.Mystery)
                {
                    slotmachine.SlotLines[i].SwitchSymbol(-1, Symbol);                    
                }
            }
        }

        #endregion
    }
}
