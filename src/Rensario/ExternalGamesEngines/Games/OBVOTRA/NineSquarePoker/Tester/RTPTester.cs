/*
 * Runs a resumable RTP simulation. It loads or starts the running totals, splits the rounds still
 * needed across tasks that drive one shared engine round by round, then adds each task's totals
 * into the state, saves it as JSON and logs the RTP figures. Each task builds its own simulators
 * and result, so the engine is the only object the tasks share. The state is touched only after
 * every task has finished.
 */
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.Engine;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.States;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    /// <summary>
    /// Plays rounds against the engine on several tasks until handsToSimulate rounds are reached in
    /// all, keeping the running totals in simulation_state.txt between runs.
    /// </summary>
    public class RTPTester
    {
        private const string STATE_FILE_PATH = "simulation_state.txt";

        private readonly int _handsToSimulate;
        private readonly int _decisionCount;
        private readonly int _threadsToRun;
        private readonly bool _resetState;
        private readonly int _cardsInSeat;
        private readonly int _threadsToRunPerDecision;

        /// <summary>
        /// handsToSimulate is the rounds to reach in all; decisionCount is the sample budget of each
        /// bet-or-check decision.
        /// </summary>
        public RTPTester(int handsToSimulate, int decisionCount, int threadsToRun, bool resetState, int cardsInSeat, int threadsToRunPerDecision)
        {
            _handsToSimulate = handsToSimulate;
            _decisionCount = decisionCount;
            _threadsToRun = threadsToRun;
            _resetState = resetState;
            _cardsInSeat = cardsInSeat;
            _threadsToRunPerDecision = threadsToRunPerDecision;
        }

        public async Task Run()
        {
            // Cards in seat goes into GameConfiguration before the engine or any input is built
            // from it.
            GameConfiguration.SetCardsInSeat(_cardsInSeat);
            // A reset, or a missing file, starts the totals at zero; otherwise the run resumes
            // from the saved JSON.
            var state = _resetState || !File.Exists(STATE_FILE_PATH)
                ? new SimulationState()
                : JsonSerializer.Deserialize<SimulationState>(File.ReadAllText(STATE_FILE_PATH));
            // The saved value is replaced by this run's setting, even when resuming.
            state.CardsInSeat = _cardsInSeat;

            var engine = new NineSquarePokerEngine(GameConfiguration.GetExtraBetSettings());
            // Example: a target of 100 with 40 rounds saved leaves 60. With 120 saved it leaves 0,
            // so no round is played, but the state is still saved and logged.
            int roundsLeft = Math.Max(0, _handsToSimulate - state.CurrentRound);
            var stopwatch = Stopwatch.StartNew();

            // The remainder of the split goes one round each to the first tasks.
            var tasks = Enumerable.Range(0, _threadsToRun)
                .Select(i => Task.Run(() => PlayRounds(engine, roundsLeft / _threadsToRun + (i < roundsLeft % _threadsToRun ? 1 : 0))))
                .ToArray();
            // WhenAll rethrows a failed task's exception here, so nothing below runs and the state
            // file is not written.
            var taskResults = await Task.WhenAll(tasks);
            stopwatch.Stop();

            // The merge runs on this thread after all tasks end, so the per-task objects need no
            // locking.
            foreach (var (result, sideBets) in taskResults)
            {
                state.PlayerBet += result.PlayerBet;
                state.PlayerWin += result.PlayerWin;
                state.CurrentRound += result.RoundsCompleted;
                state.TwoBetTotalBet += sideBets.TwoBetTotalBet;
                state.TwoBetTotalWin += sideBets.TwoBetTotalWin;
                state.ThreeBetTotalBet += sideBets.ThreeBetTotalBet;
                state.ThreeBetTotalWin += sideBets.ThreeBetTotalWin;
                state.ThreeCardComboTotalBet += sideBets.ThreeCardComboTotalBet;
                state.ThreeCardComboTotalWin += sideBets.ThreeCardComboTotalWin;
                state.NineCardsComboTotalBet += sideBets.NineCardsComboTotalBet;
                state.NineCardsComboTotalWin += sideBets.NineCardsComboTotalWin;
            }
            // Time is summed across runs, so the average below covers every saved round, not just
            // this run's.
            state.ElapsedMilliseconds += stopwatch.Elapsed.TotalMilliseconds;
            File.WriteAllText(STATE_FILE_PATH, JsonSerializer.Serialize(state, new JsonSerializerOptions { WriteIndented = true }));

            AsyncLogger.Log($"Rounds: {state.CurrentRound} ({state.CardsInSeat} cards in seat)");
            AsyncLogger.Log($"Total bet: {state.PlayerBet}");
            AsyncLogger.Log($"Total win: {state.PlayerWin}");
            AsyncLogger.Log($"Main game RTP: {GetRtp(state.PlayerWin, state.PlayerBet):P4}");
            AsyncLogger.Log($"Bonus2 RTP: {GetRtp(state.TwoBetTotalWin, state.TwoBetTotalBet):P4}");
            AsyncLogger.Log($"Bonus3 RTP: {GetRtp(state.ThreeBetTotalWin, state.ThreeBetTotalBet):P4}");
            AsyncLogger.Log($"Multiplier3AA RTP: {GetRtp(state.ThreeCardComboTotalWin, state.ThreeCardComboTotalBet):P4}");
            AsyncLogger.Log($"Multiplier9AA RTP: {GetRtp(state.NineCardsComboTotalWin, state.NineCardsComboTotalBet):P4}");
            // With zero rounds the average is reported as 0 rather than dividing by zero.
            AsyncLogger.Log($"Average time per round: {(state.CurrentRound > 0 ? state.ElapsedMilliseconds / state.CurrentRound : 0):F2} ms");
        }

        /// <summary>
        /// One task's rounds, each played from no engine state until the engine finishes it.
        /// </summary>
        private async Task<(SimulationResult result, SideBetsSimulator sideBets)> PlayRounds(NineSquarePokerEngine engine, int rounds)
        {
            // Each task gets its own simulators, so their totals are never written by two tasks at
            // once.
            var mainGame = new MainGameSimulator(_decisionCount, _threadsToRunPerDecision);
            // This task's side-bet totals are returned alongside the result so Run can merge them.
            var sideBets = new SideBetsSimulator(true);
            var simulators = new List<ISimulator> { mainGame, sideBets };
            // Init runs once per task, before the first request of the first round.
            simulators.ForEach(simulator => simulator.Init());
            var result = new SimulationResult();

            for (int round = 0; round < rounds; round++)
            {
                // A null state marks the first request of a round for both the simulators and the
                // engine.
                EngineStateData lastEngineState = null;
                NineSquarePokerTicket ticket;
                do
                {
                    // The input and extra data are rebuilt on every request, so no field carries
                    // over from the previous request.
                    var input = GameConfiguration.GetDefaultPokerInput();
                    var extraData = GameConfiguration.DefaultClientExtraData();
                    foreach (var simulator in simulators)
                    {
                        // The simulators are awaited one after another in list order, main game
                        // first, and each writes into the same extraData.
                        await simulator.WrapRequest(extraData, lastEngineState);
                    }
                    input.LastEngineState = lastEngineState;
                    input.ExtraData = extraData;
                    ticket = engine.Play(input);
                    lastEngineState = ticket.EngineState;
                } while (lastEngineState.CurrentRound != GameRounds.Finished);

                var roundData = new RoundData { currentEngineState = lastEngineState, currentTicket = ticket };
                simulators.ForEach(simulator => simulator.ParseResults(roundData));
                // Only the finishing ticket's totals are counted, once per round.
                result.PlayerBet += ticket.TotalBet;
                result.PlayerWin += ticket.TotalWin;
                result.RoundsCompleted++;
            }

            return (result, sideBets);
        }

        private static decimal GetRtp(decimal win, decimal bet)
        {
            // A zero bet returns 0, because decimal division by zero would throw.
            return bet == 0 ? 0 : win / bet;
        }
    }
}
