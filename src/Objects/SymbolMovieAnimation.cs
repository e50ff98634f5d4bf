using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

namespace VALLALIN.Objects
{
    /// <summary>
    /// A movie of the sprites of the sheet "SlotAnimation/" + name, one per frame, drawn scaled
    /// and rotated about its middle. A movie that runs once disables itself after its last frame.
    /// StartIndex moves the first frame shown, so several copies of one movie need not run in step.
    /// </summary>
    public class SymbolMovieAnimation : SlotAnimation
    {
        private string name;

        public SpriteSheet sheet;
        public int StartIndex;
        public float Rotation;
        public Color Color = Color.White;

        public SymbolMovieAnimation(string name, int frameCount, int framesPerSecond)
            : base(frameCount)
        {
            this.name = name;
            animationFramesPerSecond = framesPerSecond;
        }

        public override void LoadContent(ContentManager content)
        {
            sheet = content.Load<SpriteSheet>("SlotAnimation/" + name);
            isLoaded = true;
        }

        public override void ReleaseContent()
        {
            sheet = null;
            base.ReleaseContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Enabled && !animation)
                Enabled = false;
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
            if (!Enabled || sheet == null)
                return;

            Rectangle source = sheet.SourceRectangle((StartIndex + animationIndex) % sheet.Count);
            Vector2 origin = new Vector2(source.Width, source.Height) / 2;

            if (batch)
                spriteBatch.Begin();
            try
            {
                spriteBatch.Draw(sheet.Texture, drawPosition + origin, source, Color, Rotation, origin, Scale, SpriteEffects.None, 0);
            }
            finally
            {
                if (batch)
                    spriteBatch.End();
            }
        }
    }
}
