// Stand-in for the game's engine (a separate program, not in this repository): hand ranking.
using System;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.Engine;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses
{
    public class HandComparer
    {
        public readonly string[] indexToHandType =
        {
            "High card", "Pair", "Two pairs", "Three of a kind", "Straight",
            "Flush", "Full house", "Four of a kind", "Straight flush", "Royal flush"
        };

        /// <summary>
        /// The table's eight lines as (row, column) cells: rows top to bottom, columns left to right,
        /// the diagonal from the top left, then the one from the top right.
        /// </summary>
        internal static readonly (int row, int column)[][] Lines =
        {
            new[] { (0, 0), (0, 1), (0, 2) },
            new[] { (1, 0), (1, 1), (1, 2) },
            new[] { (2, 0), (2, 1), (2, 2) },
            new[] { (0, 0), (1, 0), (2, 0) },
            new[] { (0, 1), (1, 1), (2, 1) },
            new[] { (0, 2), (1, 2), (2, 2) },
            new[] { (0, 0), (1, 1), (2, 2) },
            new[] { (0, 2), (1, 1), (2, 0) },
        };

        public int GetHandNum(Card[] cards)
        {
            return Score(cards) >> 20;
        }

        public void GetBestHandOmaha(omahaPlayer player, Table table)
        {
            BestScore(player, table);
        }

        public void GetBestDealerHandOmaha(omahaPlayer dealer, Table table)
        {
            BestScore(dealer, table);
        }

        /// <summary>
        /// Returns (int)HandResolution for the player against the dealer on this table.
        /// </summary>
        public int CompareOmahaPlayerHands(omahaPlayer player, omahaPlayer dealer, Table table)
        {
            int playerScore = BestScore(player, table);
            int dealerScore = BestScore(dealer, table);
            if (playerScore > dealerScore) return (int)HandResolution.win;
            if (playerScore < dealerScore) return (int)HandResolution.lose;
            return (int)HandResolution.tie;
        }

        /// <summary>
        /// The best hand of exactly two of the seat's cards and the dealt cells of one line; the chosen
        /// cards go into Hand, unused slots null.
        /// </summary>
        private int BestScore(omahaPlayer player, Table table)
        {
            var candidate = new Card[5];
            var best = new Card[5];
            int bestScore = -1;
            foreach (var line in Lines)
            {
                for (int cell = 0; cell < 3; cell++)
                {
                    candidate[cell + 2] = table.communityCards[line[cell].row, line[cell].column];
                }
                for (int first = 0; first < player.Cards.Length; first++)
                {
                    for (int second = first + 1; second < player.Cards.Length; second++)
                    {
                        candidate[0] = player.Cards[first];
                        candidate[1] = player.Cards[second];
                        int score = Score(candidate);
                        if (score > bestScore)
                        {
                            bestScore = score;
                            Array.Copy(candidate, best, 5);
                        }
                    }
                }
            }
            player.Hand = best;
            player.HandNum = bestScore >> 20;
            player.BestHandStr = indexToHandType[player.HandNum];
            return bestScore;
        }

        /// <summary>
        /// Ranks the non-null cards: HandNum above bit 20, below it five 4-bit ranks that break ties in
        /// one category (the groups by size, then the kickers; a straight's top card).
        /// </summary>
        private static int Score(Card[] cards)
        {
            Span<int> rankCounts = stackalloc int[15];
            Span<int> suitMasks = stackalloc int[4];
            int rankMask = 0;
            foreach (var card in cards)
            {
                if (card == null) continue;
                rankCounts[card.Rank]++;
                rankMask |= 1 << card.Rank;
                suitMasks["HDCS".IndexOf(card.Suit)] |= 1 << card.Rank;
            }

            int flushMask = 0;
            int straightFlushHigh = 0;
            foreach (int suitMask in suitMasks)
            {
                if (int.PopCount(suitMask) < 5) continue;
                flushMask = suitMask;
                straightFlushHigh = Math.Max(straightFlushHigh, StraightHigh(suitMask));
            }
            if (straightFlushHigh > 0)
            {
                return ((straightFlushHigh == 14 ? 9 : 8) << 20) | (straightFlushHigh << 16);
            }

            int groupedRanks = 0;
            int packed = 0;
            int largestGroup = 0;
            int pairs = 0;
            for (int count = 4; count >= 1; count--)
            {
                for (int rank = 14; rank >= 2; rank--)
                {
                    if (rankCounts[rank] != count) continue;
                    largestGroup = Math.Max(largestGroup, count);
                    if (count >= 2) pairs++;
                    for (int i = 0; i < count && packed < 5; i++, packed++)
                    {
                        groupedRanks = (groupedRanks << 4) | rank;
                    }
                }
            }
            groupedRanks <<= 4 * (5 - packed);

            int handNum;
            if (largestGroup == 4) handNum = 7;
            else if (largestGroup == 3 && pairs >= 2) handNum = 6;
            else if (flushMask != 0) return (5 << 20) | TopRanks(flushMask);
            else if (StraightHigh(rankMask) > 0) return (4 << 20) | (StraightHigh(rankMask) << 16);
            else if (largestGroup == 3) handNum = 3;
            else if (pairs >= 2) handNum = 2;
            else handNum = largestGroup == 2 ? 1 : 0;
            return (handNum << 20) | groupedRanks;
        }

        /// <summary>
        /// The top card of the highest five ranks in a row in the mask, the ace also counting low; 0 for
        /// none.
        /// </summary>
        private static int StraightHigh(int rankMask)
        {
            if ((rankMask & (1 << 14)) != 0) rankMask |= 1 << 1;
            for (int high = 14; high >= 5; high--)
            {
                if (((rankMask >> (high - 4)) & 0x1F) == 0x1F) return high;
            }
            return 0;
        }

        private static int TopRanks(int rankMask)
        {
            int ranks = 0;
            int packed = 0;
            for (int rank = 14; rank >= 2 && packed < 5; rank--)
            {
                if ((rankMask & (1 << rank)) == 0) continue;
                ranks = (ranks << 4) | rank;
                packed++;
            }
            return ranks;
        }
    }
}
