/*
 * Runs RTPTester end to end against the real engine and checks what it saves to
 * simulation_state.txt: round counts, bets, side-bet stakes, resuming versus reset, and the
 * failure path. One test also drives the side-bet simulator by hand through an opening request and
 * a bet, and another checks the benchmark's saved result. Each test reads the saved JSON back
 * through ReadState.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.Engine;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.SideBets.BetEvaluators;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.States;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester;
using Xunit;

namespace NineSquarePokerTester.Tests
{
    // These tests share simulation_state.txt and GameConfiguration's cards in seat, so they run one
    // after another.
    [Collection("simulation state")]
    public class RTPRunTests : IDisposable
    {
        private const string STATE_FILE_PATH = "simulation_state.txt";

        /// <summary>
        /// xUnit calls Dispose after each test, so no test starts from a file left by another.
        /// </summary>
        public void Dispose() => File.Delete(STATE_FILE_PATH);

        private static SimulationState ReadState() => JsonSerializer.Deserialize<SimulationState>(File.ReadAllText(STATE_FILE_PATH));

        /// <summary>
        /// Uses a small decision budget and one decision thread per decision; cards in seat
        /// defaults to 4.
        /// </summary>
        private static Task Run(int hands, bool resetState, int cardsInSeat = 4) =>
            new RTPTester(handsToSimulate: hands, decisionCount: 1000, threadsToRun: 2, resetState: resetState, cardsInSeat: cardsInSeat, threadsToRunPerDecision: 1).Run();

        [Fact]
        public async Task ResetRunSavesItsRoundsBetsAndSideBetStakes()
        {
            await Run(3, resetState: true);

            var state = ReadState();
            Assert.Equal(3, state.CurrentRound);
            Assert.Equal(4, state.CardsInSeat);
            // Each round is expected to stake at least 2 in total.
            Assert.True(state.PlayerBet >= 3 * 2);
            // One unit on Bonus2's first slot, eight on Multiplier3AA's lines, each round.
            Assert.Equal(3, state.TwoBetTotalBet);
            // 3 rounds times 8 units gives 24.
            Assert.Equal(24, state.ThreeCardComboTotalBet);
        }

        [Fact]
        public async Task LaterRunGoesOnFromTheSavedTotalsAndResetStartsOver()
        {
            await Run(2, resetState: true);
            var first = ReadState();

            // Resuming from 2 saved rounds toward 5 plays 3 more rounds, so Bonus2 stakes rise by
            // exactly 3.
            await Run(5, resetState: false);
            var resumed = ReadState();
            Assert.Equal(5, resumed.CurrentRound);
            Assert.Equal(first.TwoBetTotalBet + 3, resumed.TwoBetTotalBet);
            Assert.True(resumed.PlayerBet >= first.PlayerBet + 3 * 2);

            // Reset ignores the 5 saved rounds and counts from zero.
            await Run(1, resetState: true);
            Assert.Equal(1, ReadState().CurrentRound);
        }

        [Fact]
        public async Task WrongCardsInSeatEndsInTheEnginesRefusalWithNoStateSaved()
        {
            // Deleting first means the final assertion sees only what this run writes.
            File.Delete(STATE_FILE_PATH);
            // The exception escapes through Task.WhenAll out of Run, before the state is written.
            await Assert.ThrowsAsync<ArgumentException>(() => Run(1, resetState: true, cardsInSeat: 9));
            Assert.False(File.Exists(STATE_FILE_PATH));
        }

        [Fact]
        public async Task SideBetsCountStakesOnTheOpeningRequestAndWinsFromTheResponses()
        {
            GameConfiguration.SetCardsInSeat(4);
            var engine = new NineSquarePokerEngine(GameConfiguration.GetExtraBetSettings());
            var betting = new SideBetsSimulator(true);
            var notBetting = new SideBetsSimulator(false);

            var opening = GameConfiguration.DefaultClientExtraData();
            // Only the betting simulator's extra data goes to the engine; the other simulator
            // fills a separate copy that is never sent.
            opening.PlacedAnteBets = GameConfiguration.AnteBets;
            await notBetting.WrapRequest(GameConfiguration.DefaultClientExtraData(), null);
            await betting.WrapRequest(opening, null);
            var input = GameConfiguration.GetDefaultPokerInput();
            input.ExtraData = opening;
            // The opening request has no previous state, as at the start of a round.
            var state = engine.Play(input).EngineState;

            var bet = GameConfiguration.DefaultClientExtraData();
            bet.IsBetAction = true;
            // The bet request follows the opening state, and the assertion below expects it to
            // finish the round.
            await betting.WrapRequest(bet, state);
            input = GameConfiguration.GetDefaultPokerInput();
            input.LastEngineState = state;
            input.ExtraData = bet;
            var ticket = engine.Play(input);
            Assert.Equal(GameRounds.Finished, ticket.EngineState.CurrentRound);

            var round = new RoundData { currentEngineState = ticket.EngineState, currentTicket = ticket };
            betting.ParseResults(round);
            notBetting.ParseResults(round);

            // Stakes are counted once, on the opening request only: 1 on Bonus2, Bonus3 and
            // Multiplier9AA, and 8 on Multiplier3AA.
            Assert.Equal((1m, 1m, 8m, 1m), (betting.TwoBetTotalBet, betting.ThreeBetTotalBet, betting.ThreeCardComboTotalBet, betting.NineCardsComboTotalBet));
            // Sums every win entry the engine returned for one side bet.
            decimal WinOf(SideBetsId id) => ticket.EngineState.SideBetsResponses.Single(r => r.BetId == id).WinData.Sum(w => w.Win);
            Assert.Equal((WinOf(SideBetsId.Bonus2), WinOf(SideBetsId.Bonus3), WinOf(SideBetsId.Multiplier3AA), WinOf(SideBetsId.Multiplier9AA)),
                (betting.TwoBetTotalWin, betting.ThreeBetTotalWin, betting.ThreeCardComboTotalWin, betting.NineCardsComboTotalWin));
            // The round carries the betting simulator's stakes, yet with betting off nothing is won.
            Assert.Equal((0m, 0m, 0m, 0m), (notBetting.TwoBetTotalWin, notBetting.ThreeBetTotalWin, notBetting.ThreeCardComboTotalWin, notBetting.NineCardsComboTotalWin));
        }

        [Fact]
        public async Task BenchmarkRunsOneHundredRoundsFromAFreshState()
        {
            // A saved state already at 100 rounds would leave nothing to play, were it not deleted.
            File.WriteAllText(STATE_FILE_PATH, JsonSerializer.Serialize(new SimulationState { CurrentRound = 100 }));

            await BenchmarkRunner.RunAllBenchmarks();

            var state = ReadState();
            // A count of exactly 100, not 100 plus the saved 100, shows the benchmark started from
            // fresh totals. It also ran with 6 cards in seat.
            Assert.Equal(100, state.CurrentRound);
            Assert.Equal(6, state.CardsInSeat);
            Assert.True(state.PlayerBet >= 100 * 2);
        }
    }
}
