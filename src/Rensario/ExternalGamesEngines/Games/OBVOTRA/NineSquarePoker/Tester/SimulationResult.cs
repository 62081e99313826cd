/*
 * Mutable totals of bet, win and completed rounds; the copy constructor takes a snapshot of
 * another instance, and Reset zeroes all three values so one object can be reused.
 */
namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    public class SimulationResult
    {
        public decimal PlayerBet { get; set; }
        public decimal PlayerWin { get; set; }
        public int RoundsCompleted { get; set; }

        public SimulationResult() { }

        // Copy constructor to help with aggregation
        public SimulationResult(SimulationResult source)
        {
            // Copies the three values one by one; a null source throws NullReferenceException.
            this.PlayerBet = source.PlayerBet;
            this.PlayerWin = source.PlayerWin;
            this.RoundsCompleted = source.RoundsCompleted;
        }

        public void Reset()
        {
            this.PlayerBet = decimal.Zero;
            this.PlayerWin = decimal.Zero;
            this.RoundsCompleted = 0;
        }
    }
}
