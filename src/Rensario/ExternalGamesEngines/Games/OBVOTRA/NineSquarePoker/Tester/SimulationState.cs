/*
 * Holds running figures for one simulation: the main-game bet and win, the current round, cards
 * per seat, a bet and win pair for each of four side bets, and elapsed time. It has no logic, so
 * each value is only what its callers set.
 */
namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    internal class SimulationState
    {
        public decimal PlayerBet { get; set; }
        public decimal PlayerWin { get; set; }
        public int CurrentRound { get; set; }
        public int CardsInSeat { get; set; }

        // Side bet tracking
        public decimal TwoBetTotalBet { get; set; }
        public decimal TwoBetTotalWin { get; set; }
        public decimal ThreeBetTotalBet { get; set; }
        public decimal ThreeBetTotalWin { get; set; }
        public decimal ThreeCardComboTotalBet { get; set; }
        public decimal ThreeCardComboTotalWin { get; set; }
        public decimal NineCardsComboTotalBet { get; set; }
        public decimal NineCardsComboTotalWin { get; set; }

        // Timing for average time
        public double ElapsedMilliseconds { get; set; }
    }
}
