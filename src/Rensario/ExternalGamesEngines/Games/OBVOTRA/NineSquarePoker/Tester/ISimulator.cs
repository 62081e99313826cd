using System.Threading.Tasks;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.DataFormats;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    /// <summary>
    /// A part of the tester that shapes each request of a round and reads the round's result.
    /// </summary>
    internal interface ISimulator
    {
        void Init();

        /// <summary>
        /// Fills the request's extra data; the engine state is null on a round's opening request.
        /// </summary>
        Task WrapRequest(ClientExtraData clientExtraData, EngineStateData engineStateData);

        void ParseResults(RoundData roundData);
    }
}
