/*
 * Chooses between betting and checking by Monte Carlo simulation. From the current engine state it
 * plays out many random completions of the round for each action and scores each one as total
 * return divided by total wager for seat 0. ShouldPlaceBet drives the loop and RunSimulationRound
 * splits each batch across parallel tasks. RunSingleSimulation finishes the board, deals a fresh
 * dealer hand, ranks every hand, resolves the seats against the dealer and sums the payout. After
 * every batch, a 95% interval on the difference between the two mean returns decides whether to
 * stop or to sample more.
 */
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.Engine;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.States;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    public class StrategyController
    {
        private readonly HandComparer _handComparer;
        /// <summary>
        /// Number of parallel tasks in each simulation round; the batch total is divided evenly
        /// among them.
        /// </summary>
        private readonly int _threadsToRunPerDecision;

        
        /// <summary>
        /// Length of the per-seat arrays that are built and walked below.
        /// </summary>
        protected const int MAXIMUM_PLAYER_SEATS = 4;

        /// <summary>
        /// Batch sizes are totals per action, split across all tasks rather than counted per task.
        /// Integer division drops any remainder: 500 over 3 tasks runs 166 each, 498 in all.
        /// </summary>
        private const int INITIAL_BATCH_SIZE = 500;
        private const int BATCH_SIZE = 250;
        /// <summary>
        /// Only 0.95 and 0.99 map to distinct critical values in GetTCriticalValue.
        /// </summary>
        private const double CONFIDENCE_LEVEL = 0.95;
        /// <summary>
        /// Half-width of a band around zero. When the whole interval lies inside ±0.005, the two
        /// actions count as equal in practice, and the higher mean is taken without further
        /// sampling.
        /// </summary>
        private const double ROPE_THRESHOLD = 0.005;

        public StrategyController(int threadsToRunPerDecision)
        {
            _handComparer = new HandComparer();
            _threadsToRunPerDecision = threadsToRunPerDecision;
        }

        private readonly struct ConfidenceInterval
        {
            public readonly double LowerBound;
            public readonly double UpperBound;

            public ConfidenceInterval(double lower, double upper)
            {
                LowerBound = lower;
                UpperBound = upper;
            }
        }
        private readonly struct SimulationBatchResult
        {
            public readonly BenchmarkRunner.ActionStats BetStats;
            public readonly BenchmarkRunner.ActionStats CheckStats;

            public SimulationBatchResult(BenchmarkRunner.ActionStats bet, BenchmarkRunner.ActionStats check)
            {
                BetStats = bet;
                CheckStats = check;
            }
        }
        /// <summary>
        /// Returns true to bet. Each batch adds the same number of samples to both actions, and
        /// decisionCount caps their combined count. The initial batch runs whatever decisionCount
        /// is.
        /// </summary>
        public async Task<bool> ShouldPlaceBet(EngineStateData engineState, int decisionCount)
        {
            var betStats = new BenchmarkRunner.ActionStats();
            var checkStats = new BenchmarkRunner.ActionStats();

            await RunSimulationRound(engineState, betStats, checkStats, INITIAL_BATCH_SIZE);

            while (betStats.N + checkStats.N < decisionCount)
            {
                // Interval for the bet mean minus the check mean.
                var confidenceInterval = PerformWelchTTest(betStats, checkStats);

                // If the whole interval is above zero, betting is better at the chosen confidence.
                // For example, a difference of 0.02 with a standard error of 0.008 gives a margin
                // of 1.96·0.008 ≈ 0.0157 and an interval of [0.0043, 0.0357], so this returns
                // true.
                if (confidenceInterval.LowerBound > 0.0)
                {
                    return true;
                }

                if (confidenceInterval.UpperBound < 0.0)
                {
                    return false;
                }

                if (confidenceInterval.LowerBound > -ROPE_THRESHOLD && confidenceInterval.UpperBound < ROPE_THRESHOLD)
                {
                    return betStats.Mean > checkStats.Mean;
                }


                await RunSimulationRound(engineState, betStats, checkStats, BATCH_SIZE);
            }

            // The sample cap was reached without a clear answer; equal means lead to checking.
            return betStats.Mean > checkStats.Mean;
        }

        private async Task RunSimulationRound(EngineStateData baseState, BenchmarkRunner.ActionStats betStats, BenchmarkRunner.ActionStats checkStats, int totalSimsToRun)
        {
            var tasks = new List<Task<SimulationBatchResult>>();
            // The guard below means a batch smaller than the task count still runs one simulation
            // per task, which can be more than was requested.
            int simsPerTask = totalSimsToRun / _threadsToRunPerDecision;
            if (simsPerTask == 0) simsPerTask = 1;

            for (int i = 0; i < _threadsToRunPerDecision; i++)
            {
                // Every task starts from the same baseState, and RunSingleSimulation builds its
                // own EngineStateData from it for each run.
                tasks.Add(Task.Run(() => RunSimulationBatch(baseState, simsPerTask)));
            }

            var results = await Task.WhenAll(tasks);

            // Results are merged only after all tasks have finished, so the shared stats objects
            // are updated on this thread alone.
            foreach (var result in results)
            {
                betStats.Aggregate(result.BetStats);
                checkStats.Aggregate(result.CheckStats);
            }
        }

        private SimulationBatchResult RunSimulationBatch(EngineStateData baseState, int batchSize)
        {
            var betStatsBatch = new BenchmarkRunner.ActionStats();
            var checkStatsBatch = new BenchmarkRunner.ActionStats();

            for (int i = 0; i < batchSize; i++)
            {
                // Each iteration adds one sample to each action, so both stats always hold the
                // same count.
                betStatsBatch.Update(RunSingleSimulation(baseState, true));
                checkStatsBatch.Update(RunSingleSimulation(baseState, false));
            }

            return new SimulationBatchResult(betStatsBatch, checkStatsBatch);
        }

        private double RunSingleSimulation(EngineStateData baseState, bool isBetAction)
        {
            // Each run starts from its own EngineStateData filled by ResetFrom, with a new dealer,
            // before the board is completed.
            var simState = new EngineStateData();
            simState.ResetFrom(baseState);
            simState.Dealer = new omahaPlayer();
            decimal extraBetAmount = 0;
            // The remaining board rows are dealt from the state's deck, and the extra bet for the
            // bet action depends on the round: 4 at the flop, 3 at the turn and 1 at the river.
            // preFlop completes the board from the flop as Flop does but bets 1. Any other round
            // deals nothing and bets 0.
            switch (simState.CurrentRound)
            {
                case GameRounds.Flop:
                    CompleteRoundFromFlop(simState);
                    extraBetAmount = isBetAction ? 4 : 0;
                    break;
                case GameRounds.Turn:
                    CompleteRoundFromTurn(simState);
                    extraBetAmount = isBetAction ? 3 : 0;
                    break;
                case GameRounds.River:
                    CompleteRoundFromRiver(simState); 
                    extraBetAmount = isBetAction ? 1 : 0;
                    break;
                case GameRounds.preFlop:
                    CompleteRoundFromFlop(simState);
                    extraBetAmount = isBetAction ? 1 : 0;
                    break;
                default:
                    break;
            }
            // Only seat 0 plays, with a buy-in of 1 and the round's extra bet; seats 1 to 3 stay
            // empty.
            simState.BetPerHand = new decimal[] { extraBetAmount,0,0,0 };
            simState.BuyInPerSeat = new decimal[] { 1,0,0,0 };
            // The dealer is dealt after the board is complete, from the same deck.
            simState.Dealer.DealNewHand(simState.Deck, simState.CardsInSeat, simState.Table);



            
            // The order matters: win states need ranked hands, blind multipliers need HandNum
            // values, and the payout needs both the win states and the multipliers.
            SetBestHands(simState);
            simState.SeatsWinState = CompareSeatsVsDealer(simState);
            SetBlindMultipliers(simState);
            decimal totalReturn = GetTotalWinAmount(simState);
            // A bet at the flop stakes 1·2 + 4 = 6, while a check stakes 2. A bet that wins
            // against a qualified dealer with a blind multiplier of 3 returns 4·2 + 1 + 1 + 3 =
            // 13, a ratio of about 2.17.
            decimal totalWager = simState.BuyInPerSeat[0] * 2 + extraBetAmount;
            if (totalWager == 0)
            {
                return 0.0;
            }
            return (double)totalReturn / (double)totalWager;
        }




        private ConfidenceInterval PerformWelchTTest(BenchmarkRunner.ActionStats statsA, BenchmarkRunner.ActionStats statsB)
        {
            // With fewer than two samples in either set there is no variance, so an unbounded
            // interval is returned. It fails every stop test in ShouldPlaceBet and forces another
            // batch.
            if (statsA.N < 2 || statsB.N < 2)
            {
                return new ConfidenceInterval(double.MinValue, double.MaxValue);
            }

            double varA = statsA.Variance;
            double varB = statsB.Variance;
            double meanA = statsA.Mean;
            double meanB = statsB.Mean;
            long nA = statsA.N;
            long nB = statsB.N;

            // Squared standard errors of each mean; the square root of their sum is the standard
            // error of the difference.
            double sA2_n = varA / nA;
            double sB2_n = varB / nB;

            double standardError = Math.Sqrt(sA2_n + sB2_n);
            // Welch–Satterthwaite degrees of freedom, which fall back to 1 when both variances are
            // zero.
            double dofNumerator = (sA2_n + sB2_n) * (sA2_n + sB2_n);
            double dofDenominator = (sA2_n * sA2_n) / (nA - 1) + (sB2_n * sB2_n) / (nB - 1);
            double degreesOfFreedom = dofDenominator > 0 ? dofNumerator / dofDenominator : 1.0;

            // GetTCriticalValue does not use degreesOfFreedom, so the margin is a fixed normal
            // value times the standard error.
            double tCritical = GetTCriticalValue(degreesOfFreedom, CONFIDENCE_LEVEL);

            double marginOfError = tCritical * standardError;
            double meanDifference = meanA - meanB;

            return new ConfidenceInterval(meanDifference - marginOfError, meanDifference + marginOfError);
        }

        /// <summary>
        /// Returns a fixed value by confidence level: 1.96 for 0.95, 2.576 for 0.99, and 1.96 for
        /// anything else. The exact double comparison matches here because the caller passes the
        /// same constant.
        /// </summary>
        private double GetTCriticalValue(double degreesOfFreedom, double confidenceLevel)
        {
            if (confidenceLevel == 0.95) return 1.96;
            if (confidenceLevel == 0.99) return 2.576;

            return 1.96;
        }



        /// <summary>
        /// For each seat with a buy-in, stores whether the dealer qualifies and the seat's blind
        /// multiplier, looked up from its hand number; seats without a buy-in get 0. SetBestHands
        /// must have run first, and PlayerHands must be filled for every seat that has a buy-in.
        /// </summary>
        private void SetBlindMultipliers(EngineStateData engineState)
        {
            if (engineState.BlindMultipliers == null)
            {
                engineState.BlindMultipliers = new decimal[MAXIMUM_PLAYER_SEATS];
            }
            for (int i = 0; i < MAXIMUM_PLAYER_SEATS; i++)
            {
                if (engineState.BuyInPerSeat[i] > 0)
                {
                    engineState.IsDealerQualified = CheckIfDealerQualifies(engineState);
                    engineState.BlindMultipliers[i] = GetMultiplierForBlind(engineState.PlayerHands[i].HandNum, engineState.IsDealerQualified, engineState);

                }
                else
                {
                    engineState.BlindMultipliers[i] = 0;
                }
            }
        }

        /// <summary>
        /// Delegates to the state's own GameConfiguration object, not to the static tester class of
        /// the same name.
        /// </summary>
        public decimal GetMultiplierForBlind(int handStrengthIndex, bool isDealerQualified, EngineStateData engineStateData)
        {
            return engineStateData.GameConfiguration.GetBlindMultiplier(handStrengthIndex, isDealerQualified);
        }


        /// <summary>
        /// Ranks the dealer first, then every non-null player. Each one gets a five-card Hand array
        /// if it has none, which the comparer fills, followed by a HandNum computed from it and the
        /// matching label.
        /// </summary>
        protected void SetBestHands(EngineStateData engineStateData)
        {

            //Calculate the best hand for the dealer
            if (engineStateData.Dealer != null)
            {
                if (engineStateData.Dealer.Hand == null)
                {
                    engineStateData.Dealer.Hand = new Card[5];
                }
                _handComparer.GetBestDealerHandOmaha(engineStateData.Dealer, engineStateData.Table);
                engineStateData.Dealer.HandNum = _handComparer.GetHandNum(engineStateData.Dealer.Hand);
                engineStateData.Dealer.BestHandStr = _handComparer.indexToHandType[engineStateData.Dealer.HandNum];
            }

            //Calculate the best hand for each player

            foreach (omahaPlayer player in engineStateData.PlayerHands)
            {
                if (player != null)
                {
                    if (player.Hand == null)
                    {
                        player.Hand = new Card[5];
                    }
                    _handComparer.GetBestHandOmaha(player, engineStateData.Table);
                    player.HandNum = _handComparer.GetHandNum(player.Hand);
                    player.BestHandStr = _handComparer.indexToHandType[player.HandNum];
                }
            }
        }

        /// <summary>
        /// Sums the payout for every seat with a buy-in, and a losing seat adds nothing. A second
        /// comparison that ignores dealer qualification tells a real tie apart from a push caused
        /// by an unqualified dealer. SetBlindMultipliers must have run first, or this throws.
        /// </summary>
        private decimal GetTotalWinAmount(EngineStateData engineState)
        {
            decimal totalReturn = 0;
            int[] seatsWinStateIgnoringQualification = CompareSeatsVsDealer(engineState, true);

            if (engineState.BlindMultipliers == null)
            {
                throw new ArgumentNullException("BlindMultipliers", "Blind multipliers not set!");
            }

            for (int i = 0; i < MAXIMUM_PLAYER_SEATS; i++)
            {
                if (engineState.BuyInPerSeat[i] != 0)
                {
                    //If there is a buy in, see if the seat won
                    int winState = engineState.SeatsWinState[i];
                    if (winState == (int)HandResolution.win)
                    {
                        //The players bet is multiplied, so we need to return 2x the bet amount in addition to the stake buy in
                        totalReturn += engineState.BetPerHand[i] * 2 + engineState.BuyInPerSeat[i];
                        //Return buy in depending on the dealer being qualified
                        if (CheckIfDealerQualifies(engineState))
                        {
                            totalReturn += engineState.BuyInPerSeat[i];
                        }
                        else
                        {
                            totalReturn += engineState.BuyInPerSeat[i];
                        }
                        //blind return is awarded to a player
                        totalReturn += engineState.BlindMultipliers[i] * engineState.BuyInPerSeat[i];
                    }
                    if (winState == (int)HandResolution.tie)
                    {
                        //If the player tied, push is awarded only
                        totalReturn += engineState.BetPerHand[i] + engineState.BuyInPerSeat[i];
                        if (seatsWinStateIgnoringQualification[i] == (int)HandResolution.win)
                        {
                            //If the player actually won but returned negative, the blind bets are returned
                            totalReturn += engineState.BlindMultipliers[i] * engineState.BuyInPerSeat[i];
                        }
                    }
                }
            }

            return totalReturn;
        }


        //Goes through all the seats with bets and checks to see which ones win/lose/tie against the dealer
        //A return of 0 means victory over the dealer, return of 2 is tie, and -1 is lose
        private int[] CompareSeatsVsDealer(EngineStateData engineState, bool ignoreQualification = false)
        {
            // The ignoreQualification flag lets GetTotalWinAmount see the real hand comparison
            // even when the dealer did not qualify.
            if (!CheckIfDealerQualifies(engineState) && !ignoreQualification)
            {
                // An unqualified dealer pushes every seat that has a buy-in, bet or not; other seats
                // are marked -1.
                return GenerateDealerNotQualifiedArr(engineState);
            }

            int[] returnCodes = new int[MAXIMUM_PLAYER_SEATS];
            for (int i = 0; i < engineState.PlayerHands.Length; i++)
            {
                if (engineState.BuyInPerSeat[i] != 0)
                {
                    // The codes come from CompareOmahaPlayerHands and are checked against
                    // HandResolution values in GetTotalWinAmount.
                    returnCodes[i] = _handComparer.CompareOmahaPlayerHands(engineState.PlayerHands[i], engineState.Dealer, engineState.Table);
                }
                else
                {
                    returnCodes[i] = -1;
                }
            }

            return returnCodes;
        }
        private int[] GenerateDealerNotQualifiedArr(EngineStateData engineState)
        {
            int[] retArr = new int[MAXIMUM_PLAYER_SEATS];
            for (int i = 0; i < engineState.PlayerHands.Length; i++)
            {
                // Empty seats get the same -1 here as in the main path.
                retArr[i] = engineState.BuyInPerSeat[i] != 0 ? (int)HandResolution.tie : -1;
            }
            return retArr;
        }


        private bool CheckIfDealerQualifies(EngineStateData engineState)
        {
            return engineState.GameConfiguration.IsDealerQualified(engineState.Dealer);
        }


        /// <summary>
        /// Each step deals its own row and then calls the later step. Starting at the flop deals
        /// the middle, top and bottom rows in that order; starting at the turn deals top then
        /// bottom; starting at the river deals only the bottom row.
        /// </summary>
        public void CompleteRoundFromFlop(EngineStateData engineStateData)
        {
            engineStateData.Table.DealMiddle(engineStateData.Deck);
            CompleteRoundFromTurn(engineStateData);
        }

        public void CompleteRoundFromTurn(EngineStateData engineStateData)
        {
            engineStateData.Table.DealTop(engineStateData.Deck);
            CompleteRoundFromRiver(engineStateData);
        }

        public void CompleteRoundFromRiver(EngineStateData engineStateData)
        {
            engineStateData.Table.DealBottom(engineStateData.Deck);
        }
    }
}
