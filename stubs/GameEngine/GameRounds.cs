// Stand-in for the game's engine (a separate program, not in this repository): the rounds of a game.
namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.States
{
    public enum GameRounds
    {
        preFlop,
        Flop,
        Turn,
        River,
        Finished
    }
}
