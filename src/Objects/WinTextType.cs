/*
 * Three tiers of big-win text: big, super big and mega.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.UI2;

namespace VALLALIN.Objects
{
    public enum WinTextType { BigWin, SuperBigWin, MegaBigWin }    
}
