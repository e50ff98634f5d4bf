using VALLALIN.Logic;

namespace VALLALIN.Objects
{
    public static class AnimationHelper
    {
        /// <summary>
        /// SlotSymbol and SlotAnimationType share their order, so each symbol maps to its own type.
        /// large asks for the large (win-alert) variant; there is no separate large type, so it does
        /// not change the result: callers pass the flag on to SlotAnimations.Animate, which draws
        /// the variant.
        /// </summary>
        public static SlotAnimationType WinPatternToType(SlotSymbol symbol, bool large)
        {
            return (SlotAnimationType)(int)symbol;
        }
    }
}
