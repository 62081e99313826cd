using System.Linq;
using System.Threading.Tasks;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.States;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester;
using Xunit;

namespace NineSquarePokerTester.Tests
{
    public class DecisionTests
    {
        [Fact]
        public void StartUpSelfTestRanksTheFixedBoardAsThreeOfAKind()
        {
            Assert.Null(Record.Exception(NineSquareUnitTester.RunTests));
        }

        // River state with three cards in seat: the top and middle rows are dealt and the seat holds
        // two aces beside the ace of clubs on the top row. With the ace of spades in the seat it has
        // three of a kind (blind 1) and betting pays more per unit wagered; with it on the top row it
        // has four of a kind (blind 11) and checking does, the blind being a larger share of a
        // smaller wager.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public async Task ShouldPlaceBetBetsOnThreeOfAKindAndChecksOnFourOfAKind(bool fourthAceOnTheBoard, bool expected)
        {
            var deck = new Deck();
            Card Take(int rank, char suit)
            {
                var card = deck.Cards.Single(c => c.Rank == rank && c.Suit == suit);
                deck.Cards.Remove(card);
                return card;
            }
            var aceOfSpades = Take(14, 'S');
            var fiveOfDiamonds = Take(5, 'D');
            var player = new omahaPlayer { Cards = new[] { Take(14, 'H'), Take(14, 'D'), fourthAceOnTheBoard ? fiveOfDiamonds : aceOfSpades } };
            var table = new Table();
            table.communityCards[0, 0] = Take(7, 'S');
            table.communityCards[0, 1] = Take(14, 'C');
            table.communityCards[0, 2] = fourthAceOnTheBoard ? aceOfSpades : fiveOfDiamonds;
            table.communityCards[1, 0] = Take(13, 'H');
            table.communityCards[1, 1] = Take(7, 'C');
            table.communityCards[1, 2] = Take(3, 'D');
            var state = new EngineStateData
            {
                CurrentRound = GameRounds.River,
                Deck = deck,
                Table = table,
                PlayerHands = new[] { player, null, null, null },
                CardsInSeat = 3,
                GameConfiguration = new NineSquarePokerGameConfiguration()
            };

            Assert.Equal(expected, await new StrategyController(2).ShouldPlaceBet(state, 5000));
        }

        [Fact]
        public void ActionStatsFollowsWelfordsWorkedExamples()
        {
            var first = new BenchmarkRunner.ActionStats();
            first.Update(2);
            Assert.Equal(2, first.Mean);
            Assert.Equal(0, first.Variance);
            first.Update(4);
            Assert.Equal(3, first.Mean);
            Assert.Equal(2, first.Variance);

            var second = new BenchmarkRunner.ActionStats();
            second.Update(4);
            second.Update(6);
            first.Aggregate(second);
            Assert.Equal(4, first.N);
            Assert.Equal(4, first.Mean);
            Assert.Equal(8.0 / 3, first.Variance, 12);
        }

        [Fact]
        public void ActionStatsMergesWithAnEmptySide()
        {
            var filled = new BenchmarkRunner.ActionStats();
            filled.Update(2);
            filled.Update(4);
            filled.Aggregate(new BenchmarkRunner.ActionStats());
            Assert.Equal((2L, 3.0, 2.0), (filled.N, filled.Mean, filled.Variance));

            var empty = new BenchmarkRunner.ActionStats();
            empty.Aggregate(filled);
            Assert.Equal((2L, 3.0, 2.0), (empty.N, empty.Mean, empty.Variance));
        }

        [Fact]
        public void WinningProbabilityIsTheTableValueAndZeroOutsideIt()
        {
            var data = new StrategyControllerData();
            Assert.Equal(0.640255945, data.GetWinningProbability(4, 3));
            Assert.Equal(0, data.GetWinningProbability(8, 3));
            Assert.Equal(0, data.GetWinningProbability(4, 10));
        }
    }
}
