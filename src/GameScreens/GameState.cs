/*
 * Phases of the slot game screen, from normal play and game start through gambling, collecting,
 * paytable, insufficient funds and the feature's loading, start, end and win stages. Normal is set
 * to 0, so it is the enum's default value.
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

namespace VALLALIN.GameScreens
{
    public enum GameState
    {
        Normal = 0,
        Choose,
        GambleCards,
        GambleCardsLoading,
        GameStarted,
        Collect,
        PayTable,
        PayTableLoading,
        InsufficientFunds,
        FeatureLoading,
        FeatureStartAnimation,
        FeatureStart,
        FeatureStartWait,
        FeatureEnd,
        FeatureEndWait,
        FeatureWin
    }
    
}
