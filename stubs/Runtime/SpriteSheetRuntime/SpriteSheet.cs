using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

// Stand-in for the SpriteSheetRuntime library: a texture holding several sprites and the source
// rectangle of each, read from content that stubs/SpriteSheetPipeline builds.
namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        private Texture2D texture;
        private List<Rectangle> sprites;

        public SpriteSheet(Texture2D texture, List<Rectangle> sprites)
        {
            this.texture = texture;
            this.sprites = sprites;
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        public int Count
        {
            get { return sprites.Count; }
        }

        public Rectangle SourceRectangle(int index)
        {
            return sprites[index];
        }
    }

    /// <summary>
    /// Reads what SpriteSheetWriter writes: the texture, the number of sprites, their rectangles.
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            int count = input.ReadInt32();
            List<Rectangle> sprites = new List<Rectangle>(count);
            for (int i = 0; i < count; i++)
                sprites.Add(input.ReadObject<Rectangle>());
            return new SpriteSheet(texture, sprites);
        }
    }
}
