/*
 * Buttons of the slot game bar: start, paytable, gamble, collect, bet up and down, autostart, stop
 * and more info, numbered from zero in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.UI;
using VALLALIN.Core.UI2;
using VALLALIN.Reels;
using VALLALIN.Logic;
using VALLALIN.GameScreens;
using VALLALIN.Core.Logic;

namespace VALLALIN.UI
{
    public enum SlotGameBarButton { Start, Paytable, Gamble, Collect, BetInc, BetDec, Autostart, Stop, MoreInfo }   
}
