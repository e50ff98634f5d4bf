using Microsoft.Xna.Framework;

namespace VALLALIN.Core.SpriteBatchExt
{
    /// <summary>
    /// Lets a touch position be mapped to the virtual screen as position.Transform().
    /// </summary>
    internal static class Vector2Extension
    {
        public static Vector2 Transform(this Vector2 v)
        {
            return SpriteBatchExtension.Transform(v);
        }
    }
}
