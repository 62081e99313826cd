/*
 * Prints the logo and runs the unit tests, then either runs every benchmark or one resumable RTP
 * simulation configured from the arguments. Either way it waits for the logger to shut down before
 * exiting.
 */
using System.Threading.Tasks;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester;

public static class Program
{
    private const int DEFAULT_HANDS_TO_SIMULATE = 100;
    private const int DEFAULT_CARDS_IN_SEAT = 4;
    /// <summary>
    /// Passed to RTPTester as decisionCount, the sample budget of each bet-or-check decision.
    /// </summary>
    private const int DECISIONS_PER_BET = 2000;
    /// <summary>
    /// Number of tasks that share out the rounds still to be played.
    /// </summary>
    private const int ROUND_THREADS = 2;
    private const int DECISION_THREADS = 2;

    // Arguments: "benchmark", or [hands to reach in all] [cards in seat] [reset].
    public static async Task Main(string[] args)
    {
        LogoPrinter.Print();
        NineSquareUnitTester.RunTests();

        if (args.Length > 0 && args[0] == "benchmark")
        {
            await BenchmarkRunner.RunAllBenchmarks();
        }
        else
        {
            // The hand count is the total to reach, counting rounds already saved. For example,
            // "500 6 reset" asks for 500 rounds with 6 cards in seat, starting from zero. A
            // non-numeric first argument other than "benchmark" makes int.Parse throw.
            int handsToSimulate = args.Length > 0 ? int.Parse(args[0]) : DEFAULT_HANDS_TO_SIMULATE;
            int cardsInSeat = args.Length > 1 ? int.Parse(args[1]) : DEFAULT_CARDS_IN_SEAT;
            bool resetState = args.Length > 2 && args[2] == "reset";

            var tester = new RTPTester(
                handsToSimulate: handsToSimulate,
                decisionCount: DECISIONS_PER_BET,
                threadsToRun: ROUND_THREADS,
                resetState: resetState,
                cardsInSeat: cardsInSeat,
                threadsToRunPerDecision: DECISION_THREADS
            );
            await tester.Run();
        }

        // Lets the logger's last batch reach simulation_log.txt.
        await AsyncLogger.ShutdownAsync();
    }
}
