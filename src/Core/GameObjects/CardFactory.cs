using System.Collections.Generic;
using System.Linq;

using VALLALIN.Core.RNG;

namespace VALLALIN.Core.GameObjects
{
    /// <summary>
    /// Owns a single 52-card deck, generated and shuffled once on construction.
    /// </summary>
    class CardFactory
    {
        List<Card> items;

        public CardFactory()
        {
            items = new List<Card>();
            this.GenerateDeck();
            this.Shuffle();
        }

        public void Shuffle()
        {
            // Each position is swapped with a random index from itself to the end, so every order
            // of the deck is equally likely. The upper bound 52 is fixed, so this relies on
            // GenerateDeck always producing exactly 52 cards.
            for (int i = 0; i < items.Count; i++)
            {
                int x = CasinoRNG.GetNumberRange(i, 52);

                Card c1 = items[i];
                Card c2 = items[x];

                items[i] = c2;
                items[x] = c1;
            }
        }

        public List<Card> GetCards()
        {
            // Returns a copy of the list, so callers can reorder or trim it without changing the
            // deck. The Card objects themselves are shared.
            List<Card> returns = new List<Card>();
            foreach (Card card in this.items)
            {
                returns.Add(card);
            }
            return returns;
        }
        
        protected void GenerateDeck()
        {
            items.Clear();
            // Builds 4 symbols times 13 values, both starting at 1, giving 52 cards.
            for (int o = 1; o <= 4; o++)
            {
                for (int i = 1; i <= 13; i++)
                {
                    Card c = new Card((CardValue)i, (CardSymbol)o);
                    items.Add(c);
                }
            }
        }
    }
}
