namespace VALLALIN.Logic
{
    public static class SlotInfo
    {
        /// <summary>
        /// The asset name of a symbol, as used under Symbols/Low and Symbols/High: the enum name.
        /// </summary>
        public static string SlotSymbolName(SlotSymbol symbol)
        {
            return symbol.ToString();
        }
    }
}
