/*
 * Keeps one optional animation per cell of a 5-reel, 3-slot grid and draws the enabled ones at
 * positions taken from the reels' slot lines. Animate fills cells, either one at a time or from a
 * pay line's slot map, and Reset empties them all. Each cell's overlay flag picks its pass: both
 * Draw methods draw only non-overlay cells and DrawOverlay only overlay cells, so no cell is drawn
 * twice. Nothing here sets Enabled to true, so drawing stays off until a caller sets it.
 */
namespace VALLALIN.Objects
{
  using VALLALIN.Core.Interfaces;
  using VALLALIN.Core.SpriteBatchExt;
  using VALLALIN.Core.Widgets;
  using VALLALIN.Logic;
  using VALLALIN.Reels;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using System.Collections.Generic;

  public class SlotAnimations : Widget
  {
    // animations (reel,slot)
    private SlotAnimation[,] animations = new SlotAnimation[5, 3];
    
    // draw positions (reel,slot)
    private Vector2[,] drawPositions = new Vector2[5, 3];
    
    // static animations basse class
    private AnimationPlayer aniPlayer;

    // overlay flags used for custom overlay
    private bool[,] overlay = new bool[5, 3];

    // parent line
    private List<SlotLine> slotLines;
    
    /// <summary>
    /// initialize slot animations
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="aniPlayer"></param>
    /// <param name="slotLines"></param>
    public SlotAnimations(IWidgetManager manager, IWidget parent,
      AnimationPlayer aniPlayer, List<SlotLine> slotLines)
      : base(manager,parent)
    {
      // set vars
      this.aniPlayer = aniPlayer;
      // slotLines must be assigned before InitDrawPositions runs, and it must hold at least five
      // entries indexed like the grid's reels.
      this.slotLines = slotLines;

      // init diemnsion stuff
      this.InitDrawPositions();
    }

    /// <summary>
    /// With batch false the caller must already have begun the SpriteBatch. Unlike the override,
    /// this pass never draws slot-line lights.
    /// </summary>
    public void Draw(SpriteBatch spriteBatch, bool batch)
    {
      if (this.Enabled)
      {
        if (batch)
          spriteBatch.Begin();
        try
        {
          for (int reel = 0; reel < 5; reel++)
          {
            for (int slot = 0; slot < 3; slot++)
            {
              if ((this.animations[reel, slot] != null)
                  && this.animations[reel, slot].Enabled
                  && (!this.overlay[reel, slot]))
              {
                this.animations[reel, slot].Draw(spriteBatch, this.drawPositions[reel, slot], false);
              }
            }
          }
        }
        finally
        {
          if (batch)
            spriteBatch.End();
        }
      }
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      if (this.Enabled)
      {
        spriteBatch.Begin();
        try
        {
          for (int reel = 0; reel < 5; reel++)
          {
            for (int slot = 0; slot < 3; slot++)
            {
              if ((this.animations[reel, slot] != null)
                  && this.animations[reel, slot].Enabled
                  && (!this.overlay[reel, slot]))
              {
                // After each drawn cell, the reel's slot-line light for that slot is drawn in the
                // same batch, but only when Light(slot) returns false.
                this.animations[reel, slot].Draw(spriteBatch, this.drawPositions[reel, slot], false);

                // avoid that the slotline is overlaying the slotanimation
                if (!this.slotLines[reel].Light(slot))
                  this.slotLines[reel].DrawLight(spriteBatch, slot, false);
              }
            }
          }
        }
        finally
        {
          spriteBatch.End();
        }
      }
    }

    /// <summary>
    /// Opens no batch of its own, so the caller must have begun the SpriteBatch, as
    /// SlotAnimationsOverlay does.
    /// </summary>
    public void DrawOverlay(SpriteBatch spriteBatch)
    {
      if (this.Enabled)
      {
        for (int reel = 0; reel < 5; reel++)
        {
          for (int slot = 0; slot < 3; slot++)
          {
            if ((this.animations[reel, slot] != null)
                && this.animations[reel, slot].Enabled
                && this.overlay[reel, slot])
            {
              this.animations[reel, slot].Draw(spriteBatch, this.drawPositions[reel, slot], false);              
            }
          }
        }
      }
    }

    /// <summary>
    /// set slot position to play an animation
    /// </summary>
    /// <param name="line"></param>
    /// <param name="slot"></param>
    public void Animate(int line, int slot, SlotAnimationType aniType, bool overlay, bool winalert)
    {
      // generate if new
      this.animations[line, slot] = this.aniPlayer.GetAnimation(aniType);
      
      // init animation player if stopped
      if (!this.animations[line, slot].Enabled)
        this.animations[line, slot].Enabled = true;
  
      // The parameter named line is used as the reel index. The cell's previous animation is
      // replaced by whatever the player returns, and the overlay flag moves the cell between Draw
      // and DrawOverlay.
      this.overlay[line, slot] = overlay;
    }

    public void Animate(PayLine winLine)
    {
      int wps = 0;
      
      // init lines
      int[,] slotLine = new int[5, 3];
      // In the map, cells holding 0 or -2 are skipped, and values above 1 select the alternate
      // animation type.
      winLine.ToSlotMap(ref slotLine, true);

      // loops are required because of 2x Jux Symbols or 
      // if horizontal line starts with wild on reel 2
      for (int reel = slotLine.GetLowerBound(0); reel <= slotLine.GetUpperBound(0); reel++)
      {
        for (int slot = slotLine.GetLowerBound(1); slot <= slotLine.GetUpperBound(1); slot++)
        {
          if ((slotLine[reel, slot] != 0) && (slotLine[reel, slot] != -2))
          {
            SlotAnimationType swpType = AnimationHelper.WinPatternToType(winLine.Symbol(wps), slotLine[reel, slot] > 1);

            this.Animate(reel, slot, swpType, false, (slotLine[reel, slot] > 1));
            // The slot is also marked as animated on the reel's slot line, and Reset does not undo
            // this.
            this.slotLines[reel].SetAnimation(slot, true);
            
            if (winLine.Line < 11)
              ++wps;
          }
          // skip wp for ways (we interate each symbol from left to right)
          if (winLine.Line == 11)
            ++wps;
        }
      }

    }

    /// <summary>
    /// reset and disable animation
    /// </summary>
    public void Reset()
    {
      this.Enabled = false;

      for (int reel = 0; reel < 5; reel++)
      {
        for (int slot = 0; slot < 3; slot++)
        {
          if (this.animations[reel, slot] != null)
          {
            this.animations[reel, slot].Enabled = false;
            this.animations[reel, slot] = null;

          }
          this.overlay[reel, slot] = false;
        }
      }

    }

    public bool Enabled
    {
      get; set;
    }

    // init all draw positions based an parent slotline
    protected void InitDrawPositions()
    {
      Vector2 dp;

      for (int reel = 0; reel < 5; reel++)
      {
        // get bared line
        dp = new Vector2(this.slotLines[reel].SlotX, this.slotLines[reel].SlotY(0));

        for (int slot = 0; slot < 3; slot++)
        {
          this.drawPositions[reel, slot] = dp;
          // Slots are 128 px apart below slot 0 at the reel's SlotX: if SlotY(0) is 100, slots 1
          // and 2 draw at y 228 and 356.
          dp.Y += 128f;
        }
      }
    }

    protected Slotmachine Slotmachine
    {
      get
      {
        // Throws InvalidCastException if the parent is not a Slotmachine.
        return (Slotmachine)this.Parent;
      }
    }
  }
}
