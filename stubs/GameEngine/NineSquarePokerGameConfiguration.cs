// Stand-in for the game's engine (a separate program, not in this repository): the game's pay rules.
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine
{
    public class NineSquarePokerGameConfiguration
    {
        /// <summary>
        /// The blind's return per unit, by HandNum from high card to royal flush.
        /// </summary>
        private static readonly decimal[] BlindMultipliers = { 1, 1, 1, 1, 2, 2.5M, 4, 11, 51, 501 };

        /// <summary>
        /// The dealer qualifies with a pair or better.
        /// </summary>
        public bool IsDealerQualified(omahaPlayer dealer)
        {
            return dealer.HandNum >= 1;
        }

        public decimal GetBlindMultiplier(int handNum, bool isDealerQualified)
        {
            return BlindMultipliers[handNum];
        }
    }
}
