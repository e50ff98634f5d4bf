/*
 * The reel symbols, from Bonus through Mystery, numbered from zero.
 */
namespace VALLALIN.Logic
{
    public enum SlotSymbol { Bonus, Cap, Diamond, Crown, Shield, Ace, King, Queen, Jack, Ten, Nine, Tower1, Tower2, Tower3, Mystery }   
}
