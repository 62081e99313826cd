// Stand-in for the game's engine (a separate program, not in this repository): cards, deck, table and seat.
using System;
using System.Collections.Generic;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses
{
    /// <summary>
    /// Rank 2 to 14 (11 jack, 12 queen, 13 king, 14 ace); suit 'H', 'D', 'C' or 'S'.
    /// </summary>
    public class Card
    {
        public int Rank { get; }
        public char Suit { get; }

        public Card(int rank, char suit)
        {
            Rank = rank;
            Suit = suit;
        }
    }

    public class Deck
    {
        /// <summary>
        /// The cards not dealt yet.
        /// </summary>
        public List<Card> Cards { get; }

        public Deck()
        {
            Cards = new List<Card>();
            foreach (char suit in "HDCS")
            {
                for (int rank = 2; rank <= 14; rank++)
                {
                    Cards.Add(new Card(rank, suit));
                }
            }
        }

        public Deck(IEnumerable<Card> cards)
        {
            Cards = new List<Card>(cards);
        }

        /// <summary>
        /// Takes a random card out of those left; Random.Shared is safe to call from many threads.
        /// </summary>
        public Card Draw()
        {
            int index = Random.Shared.Next(Cards.Count);
            Card card = Cards[index];
            Cards[index] = Cards[Cards.Count - 1];
            Cards.RemoveAt(Cards.Count - 1);
            return card;
        }
    }

    public class Table
    {
        /// <summary>
        /// Row 0 is the top, row 1 the middle and row 2 the bottom; a cell not dealt yet is null.
        /// </summary>
        public Card[,] communityCards = new Card[3, 3];

        public void DealTop(Deck deck) => DealRow(0, deck);
        public void DealMiddle(Deck deck) => DealRow(1, deck);
        public void DealBottom(Deck deck) => DealRow(2, deck);

        private void DealRow(int row, Deck deck)
        {
            for (int column = 0; column < 3; column++)
            {
                communityCards[row, column] = deck.Draw();
            }
        }
    }

    public class omahaPlayer
    {
        public Card[] Cards { get; set; }
        public Card[] Hand { get; set; }
        public int HandNum { get; set; }
        public string BestHandStr { get; set; }

        public void DealNewHand(Deck deck, int cardsInSeat, Table table)
        {
            Cards = new Card[cardsInSeat];
            for (int i = 0; i < cardsInSeat; i++)
            {
                Cards[i] = deck.Draw();
            }
            Hand = new Card[5];
        }
    }
}
