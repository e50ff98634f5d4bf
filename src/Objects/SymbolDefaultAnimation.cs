/*
 * Draws one symbol's low-detail texture unscaled at a given position and adds no motion of its
 * own. The texture path comes from SlotInfo.SlotSymbolName for the symbol given to the
 * constructor. Draw shows it only while both Enabled and the inherited animation flag are true.
 */
#region Using Directives


using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Logic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace VALLALIN.Objects
{
    public class SymbolDefaultAnimation : SlotAnimation
    {
        #region Fields

        private SlotSymbol symbol;
        private Texture2D texture;

        #endregion

        #region Initialization

        public SymbolDefaultAnimation(SlotSymbol symbol)
            : base(15)
        {
            this.symbol = symbol;
        }

        #endregion

        #region Implementation

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Symbols/Low/" + SlotInfo.SlotSymbolName(symbol));
        }

        public override void ReleaseContent()
        {
            texture = null;
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
            if (Enabled && animation)
            {
                // With batch true this method opens and closes its own batch; with false the
                // caller's batch must already be open.
                if (batch)
                    spriteBatch.Begin();

                // The finally block makes End run even if the draw throws, so a batch begun here
                // is never left open.
                try
                {
                    spriteBatch.Draw(texture, drawPosition, Color.White);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }

        #endregion
    }
}
