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

        // The deck holds only the cards named and the dealer draws two of them, so every deal leads
        // to checking. Before the flop, once the board is complete the dealer's two spades always
        // make a flush that beats the seat, neither action pays and the tie goes to checking. On the
        // river no card left lets the dealer qualify, and the seat's heart flush is pushed on a check
        // as on a bet, its blind of 2.5 paying more on the smaller wager.
        [Theory]
        [InlineData(GameRounds.preFlop, "2S 3H", "", "", "4S 5S 6S 7S 8S 9S TS JS QS KS AS")]
        [InlineData(GameRounds.River, "AH KH 2C", "9H 7H 4H", "2S 3D 5C", "6S 8S TD JD QC")]
        public async Task ShouldPlaceBetRanksACompletedBoardAndPushesACheckAgainstAnUnqualifiedDealer(GameRounds round, string seat, string top, string middle, string deck)
        {
            static Card[] Cards(string cards) => cards.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)
                .Select(card => new Card("23456789TJQKA".IndexOf(card[0]) + 2, card[1])).ToArray();
            var table = new Table();
            foreach (var (row, cards) in new[] { (0, Cards(top)), (1, Cards(middle)) })
            {
                for (int column = 0; column < cards.Length; column++)
                {
                    table.communityCards[row, column] = cards[column];
                }
            }
            var state = new EngineStateData
            {
                CurrentRound = round,
                Deck = new Deck(Cards(deck)),
                Table = table,
                PlayerHands = new[] { new omahaPlayer { Cards = Cards(seat) }, null, null, null },
                CardsInSeat = 2,
                GameConfiguration = new NineSquarePokerGameConfiguration()
            };

            Assert.False(await new StrategyController(2).ShouldPlaceBet(state, 2000));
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
