using VALLALIN.Core.Interfaces;
using VALLALIN.Logic;

namespace VALLALIN.Objects
{
    /// <summary>
    /// The animation a winning symbol plays: the scatter stays as it is, the high symbols glow
    /// with their win-alert image, the low symbols cross-fade to their highlighted image, and the
    /// tower pieces flash. The mystery symbol never wins (it is revealed before wins are shown),
    /// so the animation player asks for none.
    /// </summary>
    public static class AnimationFactory
    {
        public static SlotAnimation CreateAnimation(SlotAnimationType type, IWidgetManager manager)
        {
            SlotSymbol symbol = (SlotSymbol)type;

            switch (type)
            {
                case SlotAnimationType.Bonus:
                    return new SymbolDefaultAnimation(symbol);
                case SlotAnimationType.Cap:
                case SlotAnimationType.Diamond:
                case SlotAnimationType.Crown:
                case SlotAnimationType.Shield:
                    return new WinAlertGlowAnimation(SlotInfo.SlotSymbolName(symbol));
                case SlotAnimationType.Tower1:
                case SlotAnimationType.Tower2:
                case SlotAnimationType.Tower3:
                    return new SymbolTowerAnimation(symbol);
                default:
                    return new SymbolGlowScaleAnimation(SlotInfo.SlotSymbolName(symbol));
            }
        }
    }
}
