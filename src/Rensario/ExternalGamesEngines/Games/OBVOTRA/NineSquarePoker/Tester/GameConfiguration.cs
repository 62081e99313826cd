/*
 * Holds fixed settings for the tester: the ante array, a cards-in-seat count that is written under
 * a lock, a default poker input, client extra data built from the current count, and bet-limit
 * settings. GetDefaultPokerInput and GetExtraBetSettings build new objects on every call, so a
 * caller can change what it gets back without touching any other caller. DefaultClientExtraData
 * reads the count when it is called, so SetCardsInSeat must run before it for the data to carry a
 * non-zero count.
 */
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.BetLimits;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;
using System.Collections.Generic;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester;

internal static class GameConfiguration
{
    private static readonly object lockObject = new();
    public static decimal[] AnteBets
    {
        get
        {
            lock (lockObject)
            {
                // Returns a copy, so a caller that writes into the array cannot change the ante
                // that every later caller sees.
                return (decimal[])anteBets.Clone();
            }
        }
    }

    /// <summary>
    /// Only the first of the four seat entries carries an ante.
    /// </summary>
    private static decimal[] anteBets = new decimal[] { 1, 0, 0, 0 };
    private static int cardsInSeat = 0;

    public static void SetCardsInSeat(int newCardsInSeat)
    {
        lock (lockObject)
        {
            cardsInSeat = newCardsInSeat;
        }
    }

    public static int GetCardsInSeat()
    {
        return cardsInSeat;
    }

    public static NineSquarePokerInput GetDefaultPokerInput(string cheatCode = null)
    {
        NineSquarePokerInput input = new()
        {
            Stake = 1,
            PossibleStakes = new List<decimal> {0.1M, 0.2M, 0.5M, 1M, 2M, 3M, 5M, 10M, 20M, 50M, 100M, 1000M },
            LastEngineState = null,
            ExtraData = null
        };
        return input;
    }

    public static ClientExtraData DefaultClientExtraData()
    {
        ClientExtraData extraData = new()
        {
            CardsInSeat = GetCardsInSeat(),
            CheatCode = ""
        };

        return extraData;
    }

    public static NineSquarePokerPokerExtraSettings GetExtraBetSettings(string cheatCode = null)
    {
        // Any non-null cheat code turns debug mode on, and that includes an empty string.
        var extraSettings = new NineSquarePokerPokerExtraSettings()
        {
            Debug = cheatCode != null
        };

        // The overall stake must lie between 0.1 and 2500, and each of the five listed bet types
        // may take from 0 to 500 on its own.
        var betLevelLimits = new NineSquarePokerPokerBetSetting()
        {
            BetMaxTotal = 2500,
            BetMinTotal = 0.1M,
            BetLimits = new BetLimit[]
            {
            new BetLimit
            {
            BetLevelTypeId = BetType.TieFourY,
            MinBet = 0,
            MaxBet = 500
            },
            new BetLimit
            {
            BetLevelTypeId = BetType.TieFourZ,
            MinBet = 0,
            MaxBet = 500
            },
            new BetLimit
            {
            BetLevelTypeId = BetType.TieThreeY,
            MinBet = 0,
            MaxBet = 500
            },
            new BetLimit
            {
            BetLevelTypeId = BetType.TieThreeZ,
            MinBet = 0,
            MaxBet = 500
            },
            new BetLimit
            {
            BetLevelTypeId = BetType.TieTwoZ,
            MinBet = 0,
            MaxBet = 500
            }
            }
        };
        extraSettings.PokerBetLevelLimits = betLevelLimits;
        return extraSettings;
    }
}
