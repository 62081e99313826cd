// Stand-in for the game's engine (a separate program, not in this repository): deals, plays and settles a round.
using System;
using System.Linq;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.SideBets.BetEvaluators;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.States;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.Engine
{
    public enum HandResolution
    {
        lose = -1,
        win = 0,
        tie = 2
    }

    public class NineSquarePokerEngine
    {
        private const int MAXIMUM_PLAYER_SEATS = 4;

        private readonly NineSquarePokerPokerExtraSettings _settings;
        private readonly NineSquarePokerGameConfiguration _gameConfiguration = new NineSquarePokerGameConfiguration();
        private readonly HandComparer _handComparer = new HandComparer();

        public NineSquarePokerEngine(NineSquarePokerPokerExtraSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// With no last state, opens a round and deals the seats. Otherwise a bet places each seat's
        /// play bet and deals the rest of the board, and a check deals the round's row; the round
        /// settles once the board is complete.
        /// </summary>
        public NineSquarePokerTicket Play(NineSquarePokerInput input)
        {
            var extraData = input.ExtraData;
            var state = new EngineStateData();
            decimal totalWin = 0;
            if (input.LastEngineState == null)
            {
                Open(input, state);
            }
            else
            {
                state.ResetFrom(input.LastEngineState);
                if (extraData.IsBetAction)
                {
                    // The play bet is 4, 3 or 1 times the buy-in on the Flop, Turn or River.
                    decimal betMultiplier = state.CurrentRound == GameRounds.Flop ? 4 : state.CurrentRound == GameRounds.Turn ? 3 : 1;
                    state.BetPerHand = state.BuyInPerSeat.Select(buyIn => buyIn * betMultiplier).ToArray();
                    while (state.CurrentRound != GameRounds.Finished)
                    {
                        DealNextRow(state);
                    }
                }
                else
                {
                    DealNextRow(state);
                }
                if (state.CurrentRound == GameRounds.Finished)
                {
                    totalWin = Settle(state);
                }
            }

            return new NineSquarePokerTicket
            {
                EngineState = state,
                TotalBet = state.BuyInPerSeat.Zip(state.BetPerHand, (buyIn, bet) => buyIn * 2 + bet).Sum(),
                TotalWin = totalWin
            };
        }

        private void Open(NineSquarePokerInput input, EngineStateData state)
        {
            var extraData = input.ExtraData;
            if (!input.PossibleStakes.Contains(input.Stake))
            {
                throw new ArgumentException($"Stake {input.Stake} is not one of the possible stakes.");
            }
            if (extraData.CardsInSeat < 3 || extraData.CardsInSeat > 7)
            {
                throw new ArgumentException($"Cards in seat must be 3 to 7, not {extraData.CardsInSeat}.");
            }
            // Ante and blind of every seat, plus every side-bet stake.
            decimal wager = extraData.PlacedAnteBets.Sum() * 2 + (extraData.SideBets?.Sum(bet => bet.Bets.Sum()) ?? 0);
            var limits = _settings.PokerBetLevelLimits;
            if (wager < limits.BetMinTotal || wager > limits.BetMaxTotal)
            {
                throw new ArgumentException($"The wager {wager} is outside {limits.BetMinTotal} to {limits.BetMaxTotal}.");
            }

            state.Deck = new Deck();
            state.Table = new Table();
            state.CardsInSeat = extraData.CardsInSeat;
            state.PlayerHands = new omahaPlayer[MAXIMUM_PLAYER_SEATS];
            for (int seat = 0; seat < MAXIMUM_PLAYER_SEATS; seat++)
            {
                if (extraData.PlacedAnteBets[seat] > 0)
                {
                    state.PlayerHands[seat] = new omahaPlayer();
                    state.PlayerHands[seat].DealNewHand(state.Deck, state.CardsInSeat, state.Table);
                }
            }
            state.BuyInPerSeat = (decimal[])extraData.PlacedAnteBets.Clone();
            state.BetPerHand = new decimal[MAXIMUM_PLAYER_SEATS];
            state.GameConfiguration = _gameConfiguration;
            state.SideBets = extraData.SideBets;
            state.CurrentRound = GameRounds.Flop;
        }

        /// <summary>
        /// Flop deals the middle row, Turn the top, River the bottom, and each moves the round on.
        /// </summary>
        private static void DealNextRow(EngineStateData state)
        {
            switch (state.CurrentRound)
            {
                case GameRounds.Flop:
                    state.Table.DealMiddle(state.Deck);
                    state.CurrentRound = GameRounds.Turn;
                    break;
                case GameRounds.Turn:
                    state.Table.DealTop(state.Deck);
                    state.CurrentRound = GameRounds.River;
                    break;
                default:
                    state.Table.DealBottom(state.Deck);
                    state.CurrentRound = GameRounds.Finished;
                    break;
            }
        }

        /// <summary>
        /// Deals the dealer, settles every seat and the side bets, and returns the main game's return.
        /// With buy-in b, play bet p and blind multiplier m: a win returns 2p + 2b + m*b; a tie p + b,
        /// plus m*b when the seat's cards beat the dealer's. An unqualified dealer ties every seat,
        /// with a play bet or without.
        /// </summary>
        private decimal Settle(EngineStateData state)
        {
            state.Dealer = new omahaPlayer();
            state.Dealer.DealNewHand(state.Deck, state.CardsInSeat, state.Table);
            _handComparer.GetBestDealerHandOmaha(state.Dealer, state.Table);
            state.IsDealerQualified = _gameConfiguration.IsDealerQualified(state.Dealer);
            state.SeatsWinState = new int[MAXIMUM_PLAYER_SEATS];
            state.BlindMultipliers = new decimal[MAXIMUM_PLAYER_SEATS];

            decimal totalWin = 0;
            for (int seat = 0; seat < MAXIMUM_PLAYER_SEATS; seat++)
            {
                var player = state.PlayerHands[seat];
                decimal buyIn = state.BuyInPerSeat[seat];
                decimal bet = state.BetPerHand[seat];
                state.SeatsWinState[seat] = (int)HandResolution.lose;
                if (player == null || buyIn <= 0) continue;

                int onCards = _handComparer.CompareOmahaPlayerHands(player, state.Dealer, state.Table);
                int result = state.IsDealerQualified ? onCards : (int)HandResolution.tie;
                decimal multiplier = _gameConfiguration.GetBlindMultiplier(player.HandNum, state.IsDealerQualified);
                state.SeatsWinState[seat] = result;
                state.BlindMultipliers[seat] = multiplier;
                if (result == (int)HandResolution.win)
                {
                    totalWin += bet * 2 + buyIn * 2 + multiplier * buyIn;
                }
                else if (result == (int)HandResolution.tie)
                {
                    totalWin += bet + buyIn + (onCards == (int)HandResolution.win ? multiplier * buyIn : 0);
                }
            }

            state.SideBetsResponses = SideBetEvaluator.Settle(state, _handComparer);
            return totalWin;
        }
    }
}
