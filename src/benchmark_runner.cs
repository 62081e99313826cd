/*
 * Times a full simulation for each thread configuration in a fixed list and prints the time for
 * each run and a sorted summary. For each configuration it deletes the state file, builds an
 * RTPTester with fixed round and decision counts, awaits Run under a stopwatch, then pauses for
 * 1.5 s. MainGameSimulator places antes and forces a bet on a round's first request, and asks a
 * StrategyController on every later one. AsyncLogger echoes messages to the console and queues
 * them, and a background task appends the queue to a log file about once a second.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;

/// <summary>
/// Pair of thread counts whose ToString pads each count to two digits: (3, 7) gives "R03 x D07".
/// That text is also the key in the results dictionary.
/// </summary>
public struct ThreadConfiguration
{
    public int RoundThreads { get; }
    public int DecisionThreads { get; }

    public ThreadConfiguration(int roundThreads, int decisionThreads)
    {
        RoundThreads = roundThreads;
        DecisionThreads = decisionThreads;
    }

    public override string ToString()
    {
        return $"R{RoundThreads:D2} x D{DecisionThreads:D2}";
    }
}

public static class BenchmarkRunner
{
    // Define the set of thread configurations to test
    private static readonly List<ThreadConfiguration> Configurations = new List<ThreadConfiguration>
    {
        new ThreadConfiguration(3, 7)
    };

    public static async Task RunAllBenchmarks()
    {
        // These figures are fixed in the text and have to be kept in step with the handsToSimulate
        // and decisionCount values passed below.
        Console.WriteLine($"Starting benchmark with {100} rounds and {5000} decisions per test.");
        Console.WriteLine("====================================================================");

        var results = new Dictionary<string, TimeSpan>();

        foreach (var config in Configurations)
        {
            int roundThreads = config.RoundThreads;
            int decisionThreads = config.DecisionThreads;
            // Used only in the printed line; for 3 and 7 it is 21.
            int totalThreads = roundThreads * decisionThreads;

            Console.WriteLine($"[TESTING] Rounds={roundThreads}, Decisions={decisionThreads} (Total: {totalThreads} threads)");

            // Clean simulation state before each run to ensure fresh results
            if (File.Exists("simulation_state.txt"))
            {
                File.Delete("simulation_state.txt");
            }

            // The stopwatch covers building the tester as well as Run, so setup cost is part of
            // the reported time.
            var stopwatch = Stopwatch.StartNew();

            var tester = new RTPTester(
                handsToSimulate: 100,
                decisionCount: 5000,
                threadsToRun: roundThreads,
                resetState: false,
                cardsInSeat: 6,
                threadsToRunPerDecision: decisionThreads
            );

            // Await the full run
            await tester.Run();

            stopwatch.Stop();
            var elapsedTime = stopwatch.Elapsed;
            // Assigned through the indexer, so two configurations with the same ToString text
            // would keep only the later time.
            results[config.ToString()] = elapsedTime;
            Console.WriteLine($"[RESULT] Time Taken: {elapsedTime.TotalSeconds:F2} seconds.\n");

            // Small delay between runs to let system cool/settle
            await Task.Delay(1500);
        }

        PrintSummary(results);
    }

    private static void PrintSummary(Dictionary<string, TimeSpan> results)
    {
        Console.WriteLine("\n--- BENCHMARK SUMMARY ---");
        Console.WriteLine("Configuration (Rounds x Decisions) | Total Time (s)");
        Console.WriteLine("-----------------------------------|----------------");

        // Sorted by elapsed time, fastest first; the -34 and -14 widths left-align the values
        // under the header columns.
        foreach (var result in results.OrderBy(r => r.Value))
        {
            Console.WriteLine($"{result.Key,-34} | {result.Value.TotalSeconds,-14:F2}");
        }

        // First throws InvalidOperationException on an empty dictionary, which happens only if
        // Configurations is empty.
        var bestConfig = results.OrderBy(r => r.Value).First();
        Console.WriteLine("\n====================================================================");
        Console.WriteLine($"🏆 Optimal configuration: {bestConfig.Key} ({bestConfig.Value.TotalSeconds:F2} seconds)");
        Console.WriteLine("====================================================================");
    }

    /// <summary>
    /// Accumulator for Welford's online algorithm.
    /// Partial accumulations can be merged with Aggregate.
    /// </summary>
    public class ActionStats
    {
        /// <summary>
        /// _m2 is the sum of squared deviations from the running mean. Variance divides it by n - 1
        /// to give the sample variance, and returns 0 with fewer than two values.
        /// </summary>
        private long _n = 0;
        private double _mean = 0.0;
        private double _m2 = 0.0;

        public long N => _n;
        public double Mean => _mean;
        public double Variance => _n > 1 ? _m2 / (_n - 1) : 0.0;
        public double StdDev => Math.Sqrt(Variance);

        // Fast add for thread-local updates
        public void Update(double newValue)
        {
            // Example: adding 2 gives n 1, mean 2, m2 0. Adding 4 then gives delta 2, mean 3,
            // delta2 1 and m2 2, so Variance is 2 / 1 = 2.
            _n++;
            double delta = newValue - _mean;
            _mean += delta / _n;
            double delta2 = newValue - _mean;
            _m2 += delta * delta2;
        }

        // Parallel update for merging thread-local accumulations into the total
        public void Aggregate(ActionStats other)
        {
            // An empty other changes nothing, and an empty receiver simply takes the other's three
            // values.
            if (other._n == 0) return;
            if (_n == 0)
            {
                _n = other._n;
                _mean = other._mean;
                _m2 = other._m2;
                return;
            }

            // Example: merging {2, 4} (n 2, mean 3, m2 2) with {6} (n 1, mean 6, m2 0) gives delta
            // 3, mean 3 + 3 · 1/3 = 4 and m2 2 + 0 + 9 · 2/3 = 8, the same as adding 2, 4 and 6
            // one at a time.
            long totalN = _n + other._n;
            double delta = other._mean - _mean;

            // The cast to double stops other._n / totalN from being integer division, which would
            // give 0 whenever other._n is smaller than totalN.
            double newMean = _mean + delta * (other._n / (double)totalN);
            double newM2 = _m2 + other._m2 + (delta * delta * (_n * other._n) / (double)totalN);

            _n = totalN;
            _mean = newMean;
            _m2 = newM2;
        }
    }
}

/// <summary>
/// Feeds main-game choices into each request. Antes and a forced bet go on the first request, and
/// later requests take their bet flag from the strategy controller.
/// </summary>
internal class MainGameSimulator : ISimulator
{
    private decimal totalBet = 0;
    private StrategyController strategyController;
    private readonly int decisionCount;
    private readonly int threadsToRunPerDecision;
    
    public MainGameSimulator(int decisionCount, int threadsToRunPerDecision)
    {
        this.decisionCount = decisionCount;
        this.threadsToRunPerDecision = threadsToRunPerDecision; 
    }

    /// <summary>
    /// Must run before any request that has engine state, or strategyController is still null when
    /// WrapRequest awaits it.
    /// </summary>
    public void Init()
    {
        strategyController = new StrategyController(threadsToRunPerDecision);
    }

    public async Task WrapRequest(ClientExtraData clientExtraData, EngineStateData engineStateData)
    {
        //First round - init with ante bets
        if (engineStateData == null)
        {
            FirstRoundClientExtraData(clientExtraData);
            
            //play all the rounds
            clientExtraData.IsBetAction = true;

            return;
        }
        
        // Every later request awaits the controller with decisionCount, and its answer becomes
        // IsBetAction.
        clientExtraData.IsBetAction = await strategyController.ShouldPlaceBet(engineStateData, decisionCount);
    }
    
    private void FirstRoundClientExtraData(ClientExtraData clientExtraData)
    {
        var anteBets = GameConfiguration.AnteBets;
        clientExtraData.PlacedAnteBets = anteBets;
        // totalBet grows by the ante sum once for each first request.
        totalBet += anteBets.Sum();
    }

    public void ParseResults(RoundData roundData) { }
}

public static class AsyncLogger
{
    private const string LOG_FILE_PATH = "simulation_log.txt";
    private static readonly System.Collections.Concurrent.ConcurrentQueue<string> _logQueue = new System.Collections.Concurrent.ConcurrentQueue<string>();
    private static readonly Task _writerTask;
    private static readonly System.Threading.CancellationTokenSource _cancellationTokenSource = new System.Threading.CancellationTokenSource();

    /// <summary>
    /// The static constructor starts the writer the first time the class is touched, and it loops
    /// until ShutdownAsync cancels it.
    /// </summary>
    static AsyncLogger()
    {
        // Start background writer task
        _writerTask = Task.Run(ProcessQueue, _cancellationTokenSource.Token);
    }

    public static void Log(string message)
    {
        _logQueue.Enqueue(message);
        Console.WriteLine(message); // Keep console output as well
    }

    public static async Task ShutdownAsync()
    {
        // The loop checks for cancellation only after its one-second wait and any write in
        // progress. Messages queued after that last drain stay in the queue and are never written.
        _cancellationTokenSource.Cancel();
        await _writerTask;
    }

    private static async Task ProcessQueue()
    {
        while (!_cancellationTokenSource.IsCancellationRequested)
        {
            await Task.Delay(1000); // Batch writes every second

            if (_logQueue.IsEmpty) continue;

            var messagesToWrite = new List<string>();
            // Drains what is queued right now; a message enqueued during the drain lands in this
            // batch or the next.
            while (_logQueue.TryDequeue(out string message))
            {
                messagesToWrite.Add(message);
            }

            if (messagesToWrite.Count > 0)
            {
                // The file is opened in append mode for each batch and closed after the flush.
                // FileShare.None refuses other openers while the batch is written.
                using (var stream = new FileStream(LOG_FILE_PATH, FileMode.Append, FileAccess.Write, FileShare.None, 4096, useAsync: true))
                using (var writer = new StreamWriter(stream))
                {
                    foreach (var message in messagesToWrite)
                    {
                        await writer.WriteLineAsync(message);
                    }
                    await writer.FlushAsync();
                }
            }
        }
    }
}
