/*
 * Immutable value pairing a hand's numeric rank with three display strings, all set once by the
 * constructor.
 */
namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    public struct HandRank
    {
        /// <summary>
        /// Public readonly fields, so no copy of this struct can be altered after construction.
        /// </summary>
        public readonly int rank;
        public readonly string rankString;
        public readonly string combinationString;
        public readonly string strength;

        public HandRank(int rank, string rankString, string combinationString, string strength)
        {
            this.rank = rank;
            this.rankString = rankString;
            this.combinationString = combinationString;
            this.strength = strength;
        }
    }
}
