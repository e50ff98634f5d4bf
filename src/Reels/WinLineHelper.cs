using VALLALIN.Logic;

namespace VALLALIN.Reels
{
    public static class WinLineHelper
    {
        /// <summary>
        /// WinLines shows the first won line after FirstLineDelay and each line for LineDuration.
        /// </summary>
        private const double FirstLineDelay = 1000;
        private const double LineDuration = 800;

        /// <summary>
        /// Milliseconds from WinLines.PlayAnimation until every won line has been shown once; 0
        /// without a win.
        /// </summary>
        public static double GetWinAnimationTotalLength(PayLines lines)
        {
            int count = lines.WinCount;
            if (count == 0)
                return 0;

            return FirstLineDelay + LineDuration * count;
        }
    }
}
