// Stand-in for the game's engine (a separate program, not in this repository): requests, state and tickets.
using System.Collections.Generic;
using System.Linq;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.BetLimits;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.SideBets.BetEvaluators;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.States;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats
{
    public class EngineStateData
    {
        public GameRounds CurrentRound { get; set; }
        public Deck Deck { get; set; }
        public Table Table { get; set; }
        /// <summary>
        /// One entry a seat, null for an empty seat.
        /// </summary>
        public omahaPlayer[] PlayerHands { get; set; }
        public omahaPlayer Dealer { get; set; }
        public int CardsInSeat { get; set; }
        public decimal[] BuyInPerSeat { get; set; }
        public decimal[] BetPerHand { get; set; }
        public decimal[] BlindMultipliers { get; set; }
        public int[] SeatsWinState { get; set; }
        public bool IsDealerQualified { get; set; }
        public NineSquarePokerGameConfiguration GameConfiguration { get; set; }
        public SideBetData[] SideBets { get; set; }
        public SideBetResponse[] SideBetsResponses { get; set; }

        /// <summary>
        /// Copies every field of other; the deck, table, players and arrays are copies, so that
        /// simulations can write into this state while others read the original.
        /// </summary>
        public void ResetFrom(EngineStateData other)
        {
            CurrentRound = other.CurrentRound;
            Deck = other.Deck == null ? null : new Deck(other.Deck.Cards);
            Table = other.Table == null ? null : new Table { communityCards = (Card[,])other.Table.communityCards.Clone() };
            PlayerHands = other.PlayerHands?.Select(CopyPlayer).ToArray();
            Dealer = CopyPlayer(other.Dealer);
            CardsInSeat = other.CardsInSeat;
            BuyInPerSeat = (decimal[])other.BuyInPerSeat?.Clone();
            BetPerHand = (decimal[])other.BetPerHand?.Clone();
            BlindMultipliers = (decimal[])other.BlindMultipliers?.Clone();
            SeatsWinState = (int[])other.SeatsWinState?.Clone();
            IsDealerQualified = other.IsDealerQualified;
            GameConfiguration = other.GameConfiguration;
            SideBets = (SideBetData[])other.SideBets?.Clone();
            SideBetsResponses = (SideBetResponse[])other.SideBetsResponses?.Clone();
        }

        private static omahaPlayer CopyPlayer(omahaPlayer player)
        {
            return player == null ? null : new omahaPlayer
            {
                Cards = (Card[])player.Cards?.Clone(),
                Hand = (Card[])player.Hand?.Clone(),
                HandNum = player.HandNum,
                BestHandStr = player.BestHandStr
            };
        }
    }

    public class SideBetData
    {
        public SideBetsId BetId { get; set; }
        /// <summary>
        /// The stake of each slot.
        /// </summary>
        public decimal[] Bets { get; set; }
    }

    public class SideBetResponse
    {
        public SideBetsId BetId { get; set; }
        /// <summary>
        /// One entry a slot of the placed bet.
        /// </summary>
        public SideBetWinData[] WinData { get; set; }
    }

    public class SideBetWinData
    {
        public decimal Win { get; set; }
    }

    public class ClientExtraData
    {
        public int CardsInSeat { get; set; }
        public string CheatCode { get; set; }
        public SideBetData[] SideBets { get; set; }
        public bool IsBetAction { get; set; }
        public decimal[] PlacedAnteBets { get; set; }
    }

    public class NineSquarePokerInput
    {
        public decimal Stake { get; set; }
        public List<decimal> PossibleStakes { get; set; }
        /// <summary>
        /// Null on a round's opening request.
        /// </summary>
        public EngineStateData LastEngineState { get; set; }
        public ClientExtraData ExtraData { get; set; }
    }

    public class NineSquarePokerTicket
    {
        public EngineStateData EngineState { get; set; }
        /// <summary>
        /// The main game's wager and return in this round so far; side bets are not in them.
        /// </summary>
        public decimal TotalBet { get; set; }
        public decimal TotalWin { get; set; }
    }

    public class NineSquarePokerPokerExtraSettings
    {
        public bool Debug { get; set; }
        public NineSquarePokerPokerBetSetting PokerBetLevelLimits { get; set; }
    }

    public class NineSquarePokerPokerBetSetting
    {
        public decimal BetMinTotal { get; set; }
        public decimal BetMaxTotal { get; set; }
        public BetLimit[] BetLimits { get; set; }
    }
}
