/*
 * Reel machine states: ready, starting, spinning, finished, animation and mystery. Ready is the
 * first member, so it is the default value of a new field of this type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using VALLALIN.Core.Widgets;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI;

using VALLALIN.Logic;
using VALLALIN.Reels;
using VALLALIN.Core.UI2;
using VALLALIN.Core.Logic;
using VALLALIN.GameScreens;

namespace VALLALIN.Reels
{
    public enum SlotMachineState { Ready, Starting, Spinning, Finished, Animation, Mystery }    
}
