/*
 * One reel column of three visible cells: it keeps the three landed symbol ids plus a longer
 * symbol strip, and hands the strip to a VirtualReel that renders it scrolled by a pixel offset.
 * Spin builds a strip with the previous symbols at its end and the new ones at rows 3 to 5, then
 * starts the view at the end. Update scrolls the view toward offset 384, where the new symbols
 * fill the window, then runs a short bounce and raises OnStop. Draw, DrawOverlay and DrawScatter
 * are three drawing passes: ordinary symbols, scatter animation frames on symbol 0, and symbol 14
 * drawn 29 px above its cell. Once landed, all three draw from stops directly instead of from the
 * strip.
 */
using System;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Widgets;
using VALLALIN.Logic;
using VALLALIN.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Reels
{
    public class SlotLine : Widget
    {
        #region Constants
        /// <summary>
        /// Cell size in pixels; three rows of SlotHeight make the 384-pixel window that is written
        /// out as a literal throughout both files.
        /// </summary>
        internal const int SlotWidth = 148;
        internal const int SlotHeight = 128;
        #endregion





        #region Variables
        Slotmachine slotMachine;
        /// <summary>
        /// Symbol ids of the three visible cells, top to bottom.
        /// </summary>
        int[] stops = new int[3];
        /// <summary>
        /// After Spin, indices 3 to 5 hold the new stops and the last three hold the previous ones.
        /// Index 2 is the cell just above the landed window and index 6 the one just below it.
        /// </summary>
        int[] slots;
        /// <summary>
        /// Cells flagged here are skipped by the draw passes. When the reel is not spinning, any
        /// flag also forces the path that draws stops directly.
        /// </summary>
        bool[] animated = new bool[3];
        bool[] light = new bool[3];

        /// <summary>
        /// spinningFlag covers the constant-speed scroll and stopFlag the landing bounce that
        /// follows; IsSpinning is true during either.
        /// </summary>
        bool spinningFlag;
        bool stopFlag;
        bool breakFlag;

        /// <summary>
        /// Target SpinPosition; Spin sets it to 384, which puts strip row 3 at the top of the
        /// window.
        /// </summary>
        int stopValue;

        /// <summary>
        /// Pixels left to scroll before landing. speed is subtracted from both this and
        /// SpinPosition on each update, so a positive speed moves the view toward the start of the
        /// strip.
        /// </summary>
        int distance;
        int speed;

        /// <summary>
        /// Makes OnStop fire once per spin; Spin clears it.
        /// </summary>
        bool stopEventTriggered;
        bool stopped;

        int lineIndex;
        /// <summary>
        /// Passed by ref to GenerateStripe; Spin reloads it from StopValues.ReelIndex.
        /// </summary>
        int reelIndex = -1;
        int reelLength = 3;

        protected int x;
        protected int y;
        #endregion





        #region Debug Vars
        VirtualReel virtualReel;
        /// <summary>
        /// -1 during the scroll, then 1 to 10 through the landing bounce in Update.
        /// </summary>
        int state;
        /// <summary>
        /// blur asks the VirtualReel for the blurred trail; spinEnd switches that trail to its
        /// fainter end-of-spin alpha.
        /// </summary>
        bool blur;
        bool spinEnd;
        #endregion





        #region Properties
        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        public int SlotX { get { return x; } }
        /// <summary>
        /// Screen Y of a cell; for example, index 2 lies 256 px below Y.
        /// </summary>
        public int SlotY(int index) { return Y + index * SlotHeight; }
        public SlotSymbol Symbol(int index) { return (SlotSymbol)stops[index]; }
        /// <summary>
        /// Indices 0 to 2 replace a visible symbol. Any other index writes the strip at reelLength
        /// + index, so -1 targets slots[2] above the window and 3 targets slots[6] below it. Only
        /// this copy changes; the VirtualReel keeps the strip it was last given.
        /// </summary>
        public void SwitchSymbol(int index, SlotSymbol symbol) { if (index >= reelLength || index < 0) slots[reelLength + index] = (int)symbol; else stops[index] = (int)symbol; }
        /// <summary>
        /// Reads the strip relative to the landed window: -1 gives slots[2], and 0 to 2 give
        /// slots[3] to slots[5].
        /// </summary>
        public SlotSymbol ReelSymbol(int index) { return (SlotSymbol)slots[reelLength + index]; }
        public bool IsSpinning { get { return spinningFlag || stopFlag; } }
        public int LineIndex { get { return lineIndex; } }
        public bool Stopped { get { return stopped; } }
        public bool Light(int slot) { return light[slot]; }
        #endregion




        public SlotLine(IWidgetManager manager, IWidget parent, int lineIndex) : base(manager, parent)
        {
            scatterAnimation = new VALLALIN.Objects.SymbolScatterAnimation();

            this.slotMachine = (Slotmachine)parent;

            this.lineIndex = lineIndex;

            for (int index = 0; index < 3; index++) light[index] = true;

            // Sized to match the VirtualReel created below, because SetSlots copies into the
            // reel's existing array.
            slots = new int[12 + lineIndex * 6];

            this.virtualReel = new VirtualReel(12 + lineIndex * 6, this.slotMachine, scatterAnimation);
        }





        #region Events
        public event EventHandler OnStop;

        internal VALLALIN.Objects.SymbolScatterAnimation scatterAnimation;
        #endregion


        


        public override void LoadContent(ContentManager content)
        {
            scatterAnimation.LoadContent(content);

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            scatterAnimation.ReleaseContent();

            base.UnLoadContent();
        }

        /// <summary>
        /// Works in two phases. While state is -1, each call moves distance and SpinPosition by
        /// speed until distance reaches zero. The landing step then snaps to stopValue and starts
        /// the bounce, which the state switch drives one step per call.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (spinningFlag || stopFlag)
            {
                // Bounce traced from the snap to 384 minus 24, which gives 360. Steps of 15 and 9
                // take it to 336, and the negative steps bring it back through 345, 354, 364, 374,
                // 381 and 383. State 10 then snaps to 384 and clears the flags.
                if (stopFlag && !breakFlag)
                {
                    switch (state)
                    {
                        case 0: speed = 24; state = 1; break;
                        case 1: speed = 15; state = 2; spinEnd = true; blur = false; break;
                        case 2: speed = 9; state = 3; break;
                        case 3: speed = -9; state = 4; break;
                        case 4: speed = -9; state = 5; break;
                        case 5: speed = -10; state = 6; break;
                        case 6: speed = -10; state = 7; break;
                        case 7: speed = -7; state = 8; break;
                        case 8: speed = -2; state = 9; break;
                        case 9: speed = 0; state = 10; break;
                        case 10: stopFlag = spinningFlag = breakFlag = false; virtualReel.SpinPosition = stopValue; stopped = true; speed = 0; break;
                    }

                    // Runs on the first bounce step, so OnStop fires once per spin.
                    if (!stopEventTriggered)
                    {
                        stopEventTriggered = true;

                        StopReelRunAnimation();
                            
                        if (OnStop != null) OnStop(this, EventArgs.Empty);
                    }
                }

                // state == -1 keeps this landing step from running again during the bounce, when
                // distance stays negative.
                if (distance <= 0 && state == -1)
                {
                    virtualReel.SpinPosition = stopValue;
                    stopFlag = true;
                    spinningFlag = false;
                    speed = 24;
                    // A negative distance sends later calls to the else branch below, which
                    // applies the bounce speeds.
                    distance = -46;
                    virtualReel.SpinPosition -= speed;

                    if (!this.slotMachine.Feature && PlayScatterAnimation)
                    {
                        scatterAnimation.Enabled = true;
                    }

                    if (!this.PlayScatterSound() && !this.slotMachine.Feature) // scatter sound
                        if (!(lineIndex == 2 && this.slotMachine.StopValues.ScatterAt(1)))
                            manager.SoundManager.PlaySoundNew("reelstop");

                    // Goes straight to bounce step 1, because the first 24 px of overshoot were
                    // already applied above.
                    state = 1;
                }

                else
                {
                    distance -= speed;
                    virtualReel.SpinPosition -= speed;

                    if (virtualReel.SpinPosition < 0) virtualReel.SpinPosition = (virtualReel.SlotCount - 3) * SlotLine.SlotHeight - Math.Abs(virtualReel.SpinPosition);
                }
            }

            // The scatter animation advances whether or not the reel is moving.
            if (scatterAnimation.Enabled) scatterAnimation.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Second pass with its own Begin and End, so the caller must not have a batch open; the
        /// finally block makes End run even if a draw throws. While spinning, the VirtualReel draws
        /// the animation on strip cells holding 0. When landed, it is drawn on each non-animated
        /// stop that is 0, which are the cells Draw leaves empty.
        /// </summary>
        public void DrawOverlay(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            try
            {
                Rectangle source = new Rectangle(0, this.virtualReel.SpinPosition, SlotWidth, 384);
                Rectangle destRect = new Rectangle(x, y, SlotWidth, 384);

                if ((spinningFlag || stopFlag) && !breakFlag)
                {
                    // spin
                    virtualReel.DrawOverlay(spriteBatch, destRect, blur, this.FadeColor, speed, spinEnd);
                }

                else
                {
                    bool anim = false;
                    for (int index = 0; index < 3; index++)
                    {
                        if (animated[index])
                        {
                            anim = true;
                            break;
                        }
                    }

                    if (anim || (virtualReel.SpinPosition == stopValue && !breakFlag))
                    {
                        Vector2 tempPos = new Vector2(x, y);
                        for (int index = 0; index < 3; index++)
                        {
                            if (!animated[index])
                            {
                                int id = stops[index];

                                if (scatterAnimation.Enabled && id == 0) scatterAnimation.Draw(spriteBatch, tempPos, false);
                            }

                            tempPos.Y += SlotHeight;
                        }
                    }

                    else
                    {
                        // spin
                        virtualReel.DrawOverlay(spriteBatch, destRect, false, this.FadeColor, speed, spinEnd);
                    }
                }
            }

            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Base pass into a batch the caller has begun. While moving it draws the strip. Once
        /// landed exactly at stopValue, or while any cell is animated, it draws stops directly, so
        /// SwitchSymbol changes to stops appear only in that state.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
		{
            Rectangle source = new Rectangle(0, this.virtualReel.SpinPosition, SlotWidth, 384);
            Rectangle destRect = new Rectangle(x, y, SlotWidth, 384);

            if ((spinningFlag || stopFlag) && !breakFlag)
            {
                // spin
                virtualReel.Draw(spriteBatch, destRect, blur, this.FadeColor, speed, spinEnd);
            }

            else
            {
                bool anim = false;
                for (int index = 0; index < 3; index++)
                {
                    if (animated[index])
                    {
                        anim = true;
                        break;
                    }
                }

                if (anim || (virtualReel.SpinPosition == stopValue && !breakFlag))
                {
                    Vector2 tempPos = new Vector2(x, y);
                    for (int index = 0; index < 3; index++)
                    {
                        if (!animated[index])
                        {
                            Texture2D texture;

                            int id = stops[index];

                            // Symbol 0 is left to the overlay while the scatter animation runs,
                            // and 14 is always left to DrawScatter.
                            if (!scatterAnimation.Enabled || id != 0)
                                if(id != 14)
                                {
                                    texture = slotMachine.Texture_SlotSymbols[id];

                                    spriteBatch.Draw(texture, tempPos, FadeColor);
                                }

                            if (!light[index]) DrawLight(spriteBatch, index, false);
                        }

                        tempPos.Y += SlotHeight;
                    }
                }

                else
                {
                    // spin
                    virtualReel.Draw(spriteBatch, destRect, false, this.FadeColor, speed, spinEnd);
                }
            }

            base.Draw(spriteBatch);
		}

        /// <summary>
        /// Third pass, for symbol 14 only, drawn 29 px above its cell top at full texture size. It
        /// draws only when the reel is not moving; during the spin, VirtualReel.DrawMystery does
        /// the same job from inside Draw.
        /// </summary>
        public void DrawScatter(SpriteBatch spriteBatch)
        {
            Rectangle source = new Rectangle(0, this.virtualReel.SpinPosition, SlotWidth, 384);
            Rectangle destRect = new Rectangle(x, y - SlotHeight, SlotWidth, 384);

            if (!(spinningFlag || stopFlag) || breakFlag)
            {
                bool anim = false;
                for (int index = 0; index < 3; index++)
                {
                    if (animated[index])
                    {
                        anim = true;
                        break;
                    }
                }

                if (anim || (virtualReel.SpinPosition == stopValue && !breakFlag))
                {
                    // The landed window can also show a 14 from the cell above (slots[2]) and the
                    // cell below (slots[6]). The one above is skipped when the top stop is 11, and
                    // the one below when the bottom stop is 13.
                    if (slots[2] == 14 && stops[0] != 11)
                        spriteBatch.Draw(slotMachine.Texture_SlotSymbols[slots[2]], new Vector2(x, y - SlotHeight - 29), FadeColor);

                    Vector2 tempPos = new Vector2(x, y);
                    for (int index = 0; index < 3; index++)
                    {
                        if (!animated[index])
                        {
                            Texture2D texture;

                            int id = stops[index];

                            if (id == 14)
                            {
                                texture = slotMachine.Texture_SlotSymbols[id];

                                spriteBatch.Draw(texture, new Vector2(tempPos.X, tempPos.Y - 29), FadeColor);
                            }
                        }

                        tempPos.Y += SlotHeight;
                    }

                    // tempPos now sits one cell below the window, at the slots[6] cell.
                    if (slots[6] == 14 && stops[2] != 13)
                        spriteBatch.Draw(slotMachine.Texture_SlotSymbols[slots[6]], new Vector2(tempPos.X, tempPos.Y - 29), FadeColor);
                }
            }
        }

        /// <summary>
        /// Default start: GenerateSlots fills the strip and takes the visible symbols from its last
        /// three cells, which are the cells the VirtualReel shows at its initial position.
        /// </summary>
        public override void Initialize()
        {
            GenerateSlots();
        }

        /// <summary>
        /// The matrix symbols go only into stops, not the strip, so they appear only when Draw
        /// takes its landed path.
        /// </summary>
        public  void Initialize(SlotMatrix matrix)
        {
            slotMachine.PARSheet.GenerateStripe(slots, LineIndex, reelLength, ref this.reelIndex, slotMachine.Feature);
            for (int index = 0; index < 3; index++) stops[index] = (int)matrix.GetValues(lineIndex, index);

            virtualReel.SetSlots(slots);
        }

        public override void AddedToManager()
        {
            base.AddedToManager();
        }

        public override void RemovedFromManager()
        {
            base.RemovedFromManager();
        }

        public void SwitchLight(int index, bool value)
        {
            this.light[index] = value;
        }

        public void DrawLight(SpriteBatch batch, int slot, bool batchDraw)
        {
        }

        /// <summary>
        /// With batchDraw false the caller's batch is used. The tint is multiplied by fade, which
        /// scales colour and alpha together, so 0 makes the cell overlay invisible.
        /// </summary>
        public void DrawLight(SpriteBatch batch, int slot, bool batchDraw, float fade)
        {
            if (batchDraw) batch.Begin(SpriteSortMode.Deferred);

            try
            {
                Rectangle destRect = new Rectangle(x, y + slot * SlotHeight, SlotWidth, SlotHeight);

                batch.Draw(slotMachine.Texture_Light, destRect, new Color(57, 9, 85) * fade);
            }

            finally
            {
                if (batchDraw) batch.End();
            }
        }

        public void PlayReelRunAnimation()
        {
        }

        public void StopReelRunAnimation()
        {
        }

        protected void GenerateSlots()
        {

            // Reset before generating, so this call does not start from whatever value a previous
            // stripe left behind.
            reelIndex = 0;
            slotMachine.PARSheet.GenerateStripe(slots, LineIndex, reelLength, ref this.reelIndex, slotMachine.Feature);
  
            int index = reelLength;
            // index runs 3, 2, 1, so stops 0 to 2 take the last three strip cells in order.
            for (int n = stops.GetLowerBound(0); n <= stops.GetUpperBound(0); n++)
            {
                stops[n] = slots[virtualReel.SlotCount - index];
                index--;
            }

            virtualReel.SetSlots(slots);

        }

        /// <summary>
        /// Builds a non-feature strip and forces its last three cells to the matrix symbols. The
        /// reel then shows them both at the initial strip position and through stops.
        /// </summary>
        public void Restore(SlotMatrix matrix)
        {
            this.slotMachine.PARSheet.GenerateStripe(slots, LineIndex, reelLength, ref this.reelIndex, false);
            slots[virtualReel.SlotCount - 3] = (int)matrix.GetValues(lineIndex, 0);
            slots[virtualReel.SlotCount - 2] = (int)matrix.GetValues(lineIndex, 1);
            slots[virtualReel.SlotCount - 1] = (int)matrix.GetValues(lineIndex, 2);

            stops[0] = slots[virtualReel.SlotCount - 3];
            stops[1] = slots[virtualReel.SlotCount - 2];
            stops[2] = slots[virtualReel.SlotCount - 1];

            virtualReel.SetSlots(slots);
        }

        public bool PlayScatterSound()
        {
            int count = slotMachine.StopValues.ScatterCount;
            bool scatterStop = slotMachine.StopValues.LineIsScatter(this.lineIndex);

            if (count > 0 && lineIndex == 1)
                if (scatterStop)
                {
                    slotMachine.StopReelRunSound();
                    
                    manager.SoundManager.PlayMusic("Teaser", false);
                    manager.SoundManager.PlayMusic("Teaser1", false);

                    return true;
                }

            if (count > 1 && lineIndex == 3)
                if (scatterStop)
                {
                    manager.SoundManager.PlayMusic("Teaser1", false);
                    manager.SoundManager.PlayMusic("Teaser2", false);

                    return true;
                }

            return false;
        }

        public bool PlayScatterAnimation
        {
            get
            {
                SlotMatrix stopValues = this.slotMachine.StopValues;
                bool scatterStop = stopValues.LineIsScatter(this.lineIndex);
                int count = stopValues.ScatterCount;

                if (count > 1 || this.lineIndex == 1)
                    if(scatterStop) return true;

                return false;
            }
        }

        public void SetAnimation(int index, bool value)
        {
            this.animated[index] = value;
        }

        /// <summary>
        /// Builds the strip for one spin and starts the scroll. order lengthens the strip: outside
        /// the feature, order 0 gives 13 cells and order 2 gives 19; in the feature, the length is
        /// 12 + 5 * order.
        /// </summary>
        public void Spin(SlotMatrix matrix, int order)
        {
            if (this.slotMachine.Feature) virtualReel.Init(12 + 5 * order);
            else virtualReel.Init(12 + 3 * order + 1);

            // Reallocated to the new length so that the copy into the VirtualReel below matches
            // its size.
            slots = new int[virtualReel.SlotCount];
            
            // stops at the moment
            int[] tempStops = new int[reelLength];
            for (int index = 0; index < reelLength; index++) tempStops[index] = stops[index];

            // get the new stops
            for (int n = 0; n < reelLength; n++) stops[n] = (int)matrix.GetValues(LineIndex, n);

            int[] stripe = new int[virtualReel.SlotCount];

            reelIndex = this.slotMachine.StopValues.ReelIndex[lineIndex];

            this.slotMachine.PARSheet.GenerateStripe(stripe, lineIndex, this.reelLength, ref this.reelIndex, this.slotMachine.Feature);

            for (int n = slots.GetLowerBound(0); n <= slots.GetUpperBound(0); n++) slots[n] = stripe[n];

            // New stops go to indices 3 to 5, the window shown at stopValue 384.
            int index0 = reelLength;
            for (int n = stops.GetLowerBound(0); n <= stops.GetUpperBound(0); n++)
            {
                slots[index0] = stops[n];
                index0++;
            }

            // Old stops go to the last three cells, the window shown at the starting position, so
            // the spin begins on what was on screen.
            index0 = reelLength;
            for (int n = tempStops.GetLowerBound(0); n <= tempStops.GetUpperBound(0); n++)
            {
                slots[virtualReel.SlotCount - index0] = tempStops[n];
                index0--;
            }

            this.spinningFlag = true;
            this.stopFlag = false;

            virtualReel.SetSlots(slots);

            // Starts at the end of the strip; with 13 cells this gives 1280.
            virtualReel.SpinPosition = SlotHeight * (virtualReel.SlotCount - 3);

            stopValue = 384;


            // With 13 cells: 1280 - 384 = 896 px, which takes 14 updates at speed 64 before
            // landing.
            distance = virtualReel.SpinPosition - stopValue;

            speed = 64;

            stopEventTriggered = false;

            stopped = false;
            blur = true;
            state = -1;
            spinEnd = false;
        }

        /// <summary>
        /// Cuts the scroll short: the next Update sees distance 0 with state -1 and runs the
        /// landing step. Has no effect once the bounce has begun.
        /// </summary>
        public void Stop()
        {
            if (spinningFlag)
            {
                this.virtualReel.SpinPosition = stopValue;
                distance = 0;
            }
        }
    }
}
