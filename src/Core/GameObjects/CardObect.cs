using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.Logic;
using VALLALIN.Logic;


namespace VALLALIN.Core.GameObjects
{
    enum AnimationType { RunOnce, Loop }
    enum CardAnimationType { Win, Loose }

    /// <summary>
    /// Red or black, as the German names say; public because other types use it.
    /// </summary>
    public enum CardGameColor { Rot, Schwarz }
    /// <summary>
    /// The values start at 1, so code that works with the numbers must not treat 0 as a valid
    /// symbol.
    /// </summary>
    enum CardSymbol { Pick = 1, Kreuz = 2, Herz = 3, Karo = 4 }
    enum CardValue { Ace = 1, King, Queen, Jack, Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten }

    /// <summary>
    /// The colours by their English names; they are the values of CardGameColor.
    /// </summary>
    static class CardColor
    {
        public const CardGameColor Red = CardGameColor.Rot;
        public const CardGameColor Black = CardGameColor.Schwarz;
    }

    /// <summary>
    /// A playing card; hearts and diamonds are red, spades and clubs black.
    /// </summary>
    class Card
    {
        public Card(CardValue value, CardSymbol symbol)
        {
            Value = value;
            Symbol = symbol;
        }

        public CardValue Value { get; private set; }

        public CardSymbol Symbol { get; private set; }

        public CardGameColor Color
        {
            get { return Symbol == CardSymbol.Herz || Symbol == CardSymbol.Karo ? CardColor.Red : CardColor.Black; }
        }
    }

    
}
