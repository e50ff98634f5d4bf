namespace VALLALIN.Logic
{
    /// <summary>
    /// The PAR sheet: reel strips and pay table. Each reel has a normal strip and a feature strip;
    /// feature strips hold neither Bonus nor Mystery. Bonus sits only on reels 1 and 3, spaced so
    /// at most one shows per reel, and Mysteries are at least 3 stops apart because the symbol is
    /// drawn taller than its cell. The towers never stand on a strip: they come from
    /// SlotMatrix.ApplyWildRow.
    /// </summary>
    public class PARS
    {
        /// <summary>
        /// Strips are written one letter per stop: B Bonus, C Cap, D Diamond, R Crown, S Shield,
        /// A Ace, K King, Q Queen, J Jack, T Ten, N Nine, M Mystery. A letter's position in this
        /// string is its SlotSymbol value.
        /// </summary>
        private const string SymbolCodes = "BCDRSAKQJTN123M";

        private static readonly string[] normalStripCodes =
        {
            "TAJDRQMTKQJSQRQNKJCTANSJNAQTKJCATKADNTNKN",
            "NANTJKAKADQJQNKTJBQRBANKTQNJSQKTJSRACMTJNQT",
            "JADKTQCANJQAJTJMANTKTKMSNTQRJKQNJANTQNQK",
            "KNQBQSQNKTNRJCJAKTQATRJTANTQJSAQMKNKATJNJD",
            "KTNANQCTKATQNJSNTAJAJMJSNTRKTKQKJQAQNDRCD",
        };

        /// <summary>
        /// Reel 2 is not spun in the feature; its strip only fills the stripe behind the tower.
        /// </summary>
        private static readonly string[] featureStripCodes =
        {
            "JDNTKJATCANQSNQCAKTJQJDSKAKNTQNTATRNRKJQ",
            "ATACKTJDQTQJKQNTRSTAKJQNQNJQKNJRJNTNAKAS",
            "JTDCNQTQKTQKQNKTQASKARQAJNJNJKATJATNJN",
            "SNKNDAQTATJTQAJNRQKTJTKCJNSQJAKAQJKNRQTN",
            "ANRKSQCQTKSJDKNTNATJTQRJNQAJTKNTJCDAQNAK",
        };

        /// <summary>
        /// The pay table values are the credits won at a bet of PayUnit; other bets pay
        /// proportionally.
        /// </summary>
        private const int PayUnit = 10;

        /// <summary>
        /// Credits at a bet of PayUnit, indexed [symbol, count]. Bonus is the scatter and pays by
        /// the number shown anywhere; the others need 3 or more from an outer reel inward.
        /// </summary>
        private static readonly int[,] payTable =
        {
            //  0  1   2    3    4     5
            {   0, 0, 20,   0,   0,    0 },  // Bonus
            {   0, 0,  0,  60, 300, 1000 },  // Cap
            {   0, 0,  0,  50, 200,  750 },  // Diamond
            {   0, 0,  0,  40, 150,  500 },  // Crown
            {   0, 0,  0,  30, 100,  400 },  // Shield
            {   0, 0,  0,  20,  60,  200 },  // Ace
            {   0, 0,  0,  20,  50,  150 },  // King
            {   0, 0,  0,  15,  40,  120 },  // Queen
            {   0, 0,  0,  10,  30,  100 },  // Jack
            {   0, 0,  0,  10,  25,   80 },  // Ten
            {   0, 0,  0,   5,  20,   60 },  // Nine
        };

        private SlotSymbol[][] normalStrips;
        private SlotSymbol[][] featureStrips;

        public void Initialize(int reels, int rows)
        {
            normalStrips = new SlotSymbol[reels][];
            featureStrips = new SlotSymbol[reels][];

            for (int reel = 0; reel < reels; reel++)
            {
                normalStrips[reel] = Decode(normalStripCodes[reel]);
                featureStrips[reel] = Decode(featureStripCodes[reel]);
            }
        }

        /// <summary>
        /// Fills the whole stripe from reel lineIndex's strip so that stripe[length + i] is the
        /// strip stop at reelIndex + i; the entries before and after continue the strip in both
        /// directions, wrapping around. reelIndex is left normalised into the strip's range.
        /// </summary>
        public void GenerateStripe(int[] stripe, int lineIndex, int length, ref int reelIndex, bool feature)
        {
            SlotSymbol[] strip = feature ? featureStrips[lineIndex] : normalStrips[lineIndex];

            reelIndex = Wrap(reelIndex, strip.Length);

            for (int i = 0; i < stripe.Length; i++)
                stripe[i] = (int)strip[Wrap(reelIndex - length + i, strip.Length)];
        }

        /// <summary>
        /// Credits a combination of count symbols pays at bet einsatz; 0 where it pays nothing.
        /// </summary>
        public static int Pay(SlotSymbol symbol, int count, int einsatz)
        {
            return PayValue(symbol, count) * einsatz / PayUnit;
        }

        /// <summary>
        /// The pay table entry itself, i.e. the win at a bet of PayUnit.
        /// </summary>
        internal static int PayValue(SlotSymbol symbol, int count)
        {
            if ((int)symbol < 0 || (int)symbol >= payTable.GetLength(0) || count < 0 || count >= payTable.GetLength(1))
                return 0;

            return payTable[(int)symbol, count];
        }

        internal int StripLength(int reel, bool feature)
        {
            return (feature ? featureStrips[reel] : normalStrips[reel]).Length;
        }

        /// <summary>
        /// The symbol at strip position index; any index is wrapped into the strip.
        /// </summary>
        internal SlotSymbol StripSymbol(int reel, int index, bool feature)
        {
            SlotSymbol[] strip = feature ? featureStrips[reel] : normalStrips[reel];
            return strip[Wrap(index, strip.Length)];
        }

        private static int Wrap(int index, int length)
        {
            int result = index % length;
            return result < 0 ? result + length : result;
        }

        private static SlotSymbol[] Decode(string codes)
        {
            SlotSymbol[] strip = new SlotSymbol[codes.Length];
            for (int i = 0; i < codes.Length; i++)
                strip[i] = (SlotSymbol)SymbolCodes.IndexOf(codes[i]);
            return strip;
        }
    }
}
