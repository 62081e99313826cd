/*
 * Carries one round's engine state and ticket; either one may be null.
 */
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;


namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    public class RoundData
    {
        public EngineStateData? currentEngineState;
        public NineSquarePokerTicket? currentTicket;
    }


}
