// Stand-in for the game's engine (a separate program, not in this repository): side bets and their settlement.
using System;
using System.Linq;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.SideBets.BetEvaluators
{
    public enum SideBetsId
    {
        Bonus2,
        Bonus3,
        Multiplier3AA,
        Multiplier9AA
    }

    public static class SideBetEvaluator
    {
        /// <summary>
        /// Pay per unit staked, by the HandNum of the slot's cards (a placeholder table).
        /// </summary>
        private static readonly decimal[] PayByHandNum = { 0, 2, 4, 10, 15, 20, 30, 100, 200, 500 };

        /// <summary>
        /// One response a placed side bet, one win a slot. Bonus2 and Bonus3 slot i: the first two or
        /// three cards of seat i; Multiplier3AA slot i: the table's line i; Multiplier9AA: the nine
        /// table cards.
        /// </summary>
        public static SideBetResponse[] Settle(EngineStateData state, HandComparer comparer)
        {
            return state.SideBets?.Select(bet => new SideBetResponse
            {
                BetId = bet.BetId,
                WinData = bet.Bets.Select((stake, slot) => new SideBetWinData
                {
                    Win = stake * PayByHandNum[comparer.GetHandNum(SlotCards(bet.BetId, slot, state))]
                }).ToArray()
            }).ToArray();
        }

        private static Card[] SlotCards(SideBetsId betId, int slot, EngineStateData state)
        {
            switch (betId)
            {
                case SideBetsId.Bonus2:
                    return SeatCards(state, slot, 2);
                case SideBetsId.Bonus3:
                    return SeatCards(state, slot, 3);
                case SideBetsId.Multiplier3AA:
                    return HandComparer.Lines[slot].Select(cell => state.Table.communityCards[cell.row, cell.column]).ToArray();
                default:
                    return state.Table.communityCards.Cast<Card>().ToArray();
            }
        }

        private static Card[] SeatCards(EngineStateData state, int seat, int count)
        {
            var player = state.PlayerHands[seat];
            return player == null ? Array.Empty<Card>() : player.Cards.Take(count).ToArray();
        }
    }
}
