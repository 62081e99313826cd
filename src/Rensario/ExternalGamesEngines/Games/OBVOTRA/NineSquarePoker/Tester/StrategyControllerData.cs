/*
 * Holds a fixed table of doubles between 0 and 1, keyed by card count and then hand rank, and
 * looks values up in it, returning 0 for any pair it lacks.
 */
using System.Collections.Generic;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    public partial class StrategyControllerData
    {
        /// <summary>
        /// Outer key is cardsInHand, 3 through 7; inner key is handRank, 0 through 9. Filled only
        /// in the constructor.
        /// </summary>
        readonly Dictionary<int, Dictionary<int, double>> winningProbabilities;
        Dictionary<int, HandRank> allCombinationsDict;
        public double GetWinningProbability(int cardsInHand, int handRank)
        {
            // Both keys are checked so a missing pair returns 0 instead of throwing; (4, 3)
            // returns 0.640255945, (8, 3) returns 0.
            if (winningProbabilities.ContainsKey(cardsInHand) && winningProbabilities[cardsInHand].ContainsKey(handRank))
            {
                return winningProbabilities[cardsInHand][handRank];
            }
            return 0;
        }

        public StrategyControllerData()
        {
            // In each row values fall as rank drops, reaching 0 at rank 0; rank 3 also falls from
            // 0.744538511 at 3 cards to 0.368820233 at 7.
            winningProbabilities = new Dictionary<int, Dictionary<int, double>> {
                { 3, new Dictionary<int, double> { { 9, 1D },{ 8, 0.999802254D },{ 7, 0.997957637D },{ 6, 0.96896933D },{ 5, 0.924098323D },{ 4, 0.867707461D },{ 3, 0.744538511D },{ 2, 0.524344702D },{ 1, 0.178804426D },{ 0, 0D } } },
                { 4, new Dictionary<int, double> { { 9, 0.999758104D },{ 8, 0.99927232D },{ 7, 0.99640339D },{ 6, 0.945217889D },{ 5, 0.863694148D },{ 4, 0.773775326D },{ 3, 0.640255945D },{ 2, 0.360442723D },{ 1, 0.087775376D },{ 0, 0D } } },                
                { 5, new Dictionary<int, double> { { 9, 1D },{ 8, 0.999024772D },{ 7, 0.994256165D },{ 6, 0.918391382D },{ 5, 0.795450747D },{ 4, 0.679551015D },{ 3, 0.537426183D }, { 2, 0.247574732D }, { 1, 0.041476787D }, { 0, 0D } } },
                { 6, new Dictionary<int, double> { { 9, 0.999934662D },{ 8, 0.998421657D },{ 7, 0.991587634D },{ 6, 0.890468293D },{ 5, 0.725257216D },{ 4, 0.592139774D },{ 3, 0.445457657D },{ 2, 0.173825878D },{ 1, 0.021446248D },{ 0, 0D } } },
                { 7, new Dictionary<int, double> { { 9, 1D },{ 8, 0.998033493D },{ 7, 0.988172445D },{ 6, 0.862741224D },{ 5, 0.655666776D },{ 4, 0.514176838D },{ 3, 0.368820233D },{ 2, 0.124860188D },{ 1, 0.012715496D },{ 0, 0D } } },                
            };
        }
    }
}
