/*
 * Places the same four side bets on every request and keeps running stake and win totals for each
 * of them. WrapRequest replaces the request's side bets, using a stake of 1 when betting is on and
 * 0 when it is off. It adds the stake sums to the bet totals only when there is no engine state
 * yet. ParseResults then adds the wins reported in the round's side-bet responses. The totals are
 * public fields updated with plain += and no locking.
 */
using System.Linq;
using System.Threading.Tasks;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.SideBets.BetEvaluators;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester;

internal class SideBetsSimulator : ISimulator
{
    public decimal TwoBetTotalBet = 0;
    public decimal TwoBetTotalWin = 0;
    public decimal ThreeBetTotalBet = 0;
    public decimal ThreeBetTotalWin = 0;
    public decimal ThreeCardComboTotalBet = 0;
    public decimal ThreeCardComboTotalWin = 0;
    public decimal NineCardsComboTotalBet = 0;
    public decimal NineCardsComboTotalWin = 0;

    private readonly bool _shouldBet;

    public SideBetsSimulator(bool shouldBet)
    {
        _shouldBet = shouldBet;
    }

    public void Init() { }

    public Task WrapRequest(ClientExtraData clientExtraData, EngineStateData engineStateData)
    {
        // Stake for each position; when betting is off the bets are still sent, but with zero
        // value.
        decimal nextBetWeight = 0;
        if (_shouldBet)
        {
            nextBetWeight = 1;
        }

        // Bonus2 and Bonus3 stake only the first of four slots, Multiplier3AA stakes all eight and
        // Multiplier9AA stakes its single slot. With betting on, each counted request adds 1, 1, 8
        // and 1 to the four bet totals.
        clientExtraData.SideBets = new SideBetData[]
        {
            new SideBetData
            {
                BetId = SideBetsId.Bonus2,
                Bets = new decimal[] { nextBetWeight, 0, 0, 0 }
            },
            new SideBetData
            {
                BetId = SideBetsId.Bonus3,
                Bets = new decimal[] { nextBetWeight, 0, 0, 0 }
            },
            new SideBetData
            {
                BetId = SideBetsId.Multiplier3AA,
                Bets = new decimal[] { nextBetWeight, nextBetWeight, nextBetWeight, nextBetWeight, nextBetWeight, nextBetWeight, nextBetWeight, nextBetWeight }
            },
            new SideBetData
            {
                BetId = SideBetsId.Multiplier9AA,
                Bets = new decimal[] { nextBetWeight }
            },
        };

        // A null engine state is the same check MainGameSimulator uses for the first request.
        // Later requests rebuild identical side bets without adding to the totals, so each round's
        // stake is counted once.
        if (engineStateData == null)
        {
            // First cannot fail here, because the array built just above holds each id exactly
            // once.
            var bet2 = clientExtraData.SideBets.First(a => a.BetId == SideBetsId.Bonus2);
            TwoBetTotalBet += bet2.Bets.Sum();

            var bet3 = clientExtraData.SideBets.First(a => a.BetId == SideBetsId.Bonus3);
            ThreeBetTotalBet += bet3.Bets.Sum();

            var m3aa = clientExtraData.SideBets.First(a => a.BetId == SideBetsId.Multiplier3AA);
            ThreeCardComboTotalBet += m3aa.Bets.Sum();

            var m9aa = clientExtraData.SideBets.First(a => a.BetId == SideBetsId.Multiplier9AA);
            NineCardsComboTotalBet += m9aa.Bets.Sum();
        }

        return Task.FromResult(0);
    }

    public void ParseResults(RoundData roundData)
    {
        // No wins are counted when betting is off, which matches the zero stakes. A round without
        // side-bet responses adds nothing.
        if (!_shouldBet) return;
        if (roundData.currentEngineState.SideBetsResponses == null) return;

        TwoBetTotalWin += GetWinForBet(SideBetsId.Bonus2, roundData);
        ThreeBetTotalWin += GetWinForBet(SideBetsId.Bonus3, roundData);
        ThreeCardComboTotalWin += GetWinForBet(SideBetsId.Multiplier3AA, roundData);
        NineCardsComboTotalWin += GetWinForBet(SideBetsId.Multiplier9AA, roundData);
    }

    private static decimal GetWinForBet(SideBetsId betId, RoundData roundData)
    {
        // Takes the first response with a matching id and sums the Win of its non-null WinData
        // entries. A missing response or null WinData gives 0 through the ?. chain and ?? 0.
        // Example: wins of 2 and 0.5 plus a null entry give 2.5.
        return roundData.currentEngineState.SideBetsResponses
            .FirstOrDefault(b => b.BetId == betId)
            ?.WinData?.Where(wd => wd != null).Select(wd => wd.Win).Sum() ?? 0;
    }
}
