// Stand-in for the game's engine (a separate program, not in this repository): bet limit settings.
namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.BetLimits
{
    public enum BetType
    {
        TieFourY,
        TieFourZ,
        TieThreeY,
        TieThreeZ,
        TieTwoZ
    }

    public class BetLimit
    {
        public BetType BetLevelTypeId { get; set; }
        public decimal MinBet { get; set; }
        public decimal MaxBet { get; set; }
    }
}
