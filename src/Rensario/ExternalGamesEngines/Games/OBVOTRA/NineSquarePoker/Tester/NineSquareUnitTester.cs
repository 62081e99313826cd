/*
 * Checks one hand-ranking case and throws if it fails. RunTests calls TestThreeOfAKind, which
 * builds a 3×3 board whose last row is empty and gives a player four cards. It then asks
 * HandComparer for the best Omaha hand and compares the resulting label text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.GameEngine.BaseClasses;


namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    public class NineSquareUnitTester
    {
        public static void RunTests()
        {
            if (TestThreeOfAKind() == false)
            {
                throw new Exception("Could not indentify three of a kind");
            }
        }

        private static bool TestThreeOfAKind()
        {
            // The board holds 4C and 4D and the player holds 4S, so the expected best hand is
            // three fours.
            Card[,] communityCards =
            {
                {new Card(7, 'H'), new Card(10,'H'), new Card(4,'C') },
                {new Card(9,'S'), new Card(4, 'D'), new Card(11,'C') },
                {null, null, null }
            };
            List<Card> playerCards = new List<Card>
            {
                new Card(4,'S'), new Card(11,'S'), new Card(10,'S'), new Card(5,'C')
            };

            omahaPlayer testPlayer = new omahaPlayer
            {
                Cards = playerCards.ToArray(),
                Hand = new Card[5]
            };
            Table table = new Table
            {
                communityCards = communityCards
            };

            HandComparer comparer = new HandComparer();

            comparer.GetBestHandOmaha(testPlayer, table);

            // The check depends on the exact label text, so renaming that entry in indexToHandType
            // makes the test fail.
            if(comparer.indexToHandType[testPlayer.HandNum] == "Three of a kind")
            {
                return true;
            }

            return false;
        }

    }
}
