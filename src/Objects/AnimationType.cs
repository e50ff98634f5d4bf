using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using VALLALIN.Core.Interfaces;

namespace VALLALIN.Objects
{
    /// <summary>
    /// This is a separate type from the AnimationType in VALLALIN.Core.GameObjects, even though the
    /// members have the same names.
    /// </summary>
    public enum AnimationType { RunOnce, Loop }    
}
