using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

// Stand-in for the pipeline part of the SpriteSheetRuntime library: a texture strip of equal
// frames side by side becomes a sprite sheet of Frames sprites.
namespace SpriteSheetPipeline
{
    public class SpriteSheetContent
    {
        public TextureContent Texture;
        public List<Rectangle> Sprites = new List<Rectangle>();
    }

    [ContentProcessor(DisplayName = "Sprite Sheet (frame strip)")]
    public class SpriteSheetProcessor : ContentProcessor<TextureContent, SpriteSheetContent>
    {
        public int Frames { get; set; } = 1;

        public override SpriteSheetContent Process(TextureContent input, ContentProcessorContext context)
        {
            SpriteSheetContent sheet = new SpriteSheetContent();
            sheet.Texture = context.Convert<TextureContent, TextureContent>(input, "TextureProcessor");

            BitmapContent bitmap = sheet.Texture.Faces[0][0];
            int width = bitmap.Width / Frames;
            for (int i = 0; i < Frames; i++)
                sheet.Sprites.Add(new Rectangle(i * width, 0, width, bitmap.Height));
            return sheet;
        }
    }

    [ContentTypeWriter]
    public class SpriteSheetWriter : ContentTypeWriter<SpriteSheetContent>
    {
        protected override void Write(ContentWriter output, SpriteSheetContent value)
        {
            output.WriteObject(value.Texture);
            output.Write(value.Sprites.Count);
            foreach (Rectangle sprite in value.Sprites)
                output.WriteObject(sprite);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheet, VALLALIN.Stubs";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheetReader, VALLALIN.Stubs";
        }
    }
}
