/*
 * Shows a startup banner made of eight ASCII-art rows in a grey-to-white gradient, a short
 * underscore animation and a title line. Print runs the animated version on a worker thread while
 * the calling thread polls the keyboard. A key press sets the shared volatile stopRequested flag,
 * which the worker checks before each row and each frame. Once the worker has stopped, the screen
 * is cleared and the complete logo is printed with no delays. GradientText writes each row in a
 * 24-bit ANSI foreground colour taken from a palette, then moves to the next palette entry and
 * wraps at either end.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Rensario.ExternalGamesEngines.Games.OBVOTRA.NineSquarePoker.Tester
{
    internal static class LogoPrinter
    {
        private const int PRINT_DELAY = 50; // Milliseconds per line
        /// <summary>
        /// The eight entries match the eight logo rows, so one full pass from index 0 shades the
        /// rows from darkest to brightest.
        /// </summary>
        private static readonly GradientText.ColorRGB[] colors = new GradientText.ColorRGB[]
        {
            new GradientText.ColorRGB(32, 32, 32),     // Dark Gray
            new GradientText.ColorRGB(64, 64, 64),
            new GradientText.ColorRGB(96, 96, 96),
            new GradientText.ColorRGB(128, 128, 128),
            new GradientText.ColorRGB(160, 160, 160),
            new GradientText.ColorRGB(192, 192, 192),
            new GradientText.ColorRGB(224, 224, 224),
            new GradientText.ColorRGB(255, 255, 255)       // White
        };
        /// <summary>
        /// Volatile so that the worker thread sees the main thread's write instead of a cached
        /// value.
        /// </summary>
        private static volatile bool stopRequested = false;
        /// <summary>
        /// Created on first use and kept between calls; ResetColor runs before each drawing, so the
        /// gradient restarts at the first colour every time.
        /// </summary>
        private static GradientText gradient = null;
        public static void Print()
        {
            // Cleared first so that a stop from an earlier Print does not end this run at once.
            stopRequested = false;

            // Start printing thread
            Thread printThread = new Thread(PrintLogoWithEffect);
            printThread.Start();

            // Wait for key press or thread to finish
            while (printThread.IsAlive)
            {
                if (Console.KeyAvailable)
                {
                    // Passing true stops the key from being echoed, and reading it removes it so
                    // it does not leak into later console input.
                    Console.ReadKey(true);
                    stopRequested = true;
                    // Waits for the worker to reach its next stopRequested check and return before
                    // the screen is cleared, so the two threads never write to the console at the
                    // same time.
                    printThread.Join();
                    break;
                }
                // The keyboard is checked at most once every 100 ms while the worker is drawing.
                Thread.Sleep(100);
            }

            // If user pressed a key, clear and print full logo
            if (stopRequested)
            {
                Console.Clear();
                PrintLogoNormal();
            }
        }

        private static void PrintLogoWithEffect()
        {
            if (gradient == null)
            {
                gradient = new(colors);
            }

            gradient.ResetColor();
            string[] logoLines = new string[]
            {
            @"    ##       ##   ##  ##   ##  #######  ##   ##",
            @"    ##       ##   ##  ### ###  ##       ###  ##",
            @"    ##       ##   ##  ## # ##  ##       #### ##",
            @"    ##       ##   ##  ##   ##  #####    ## ####",
            @"    ##       ##   ##  ##   ##  ##       ##  ###",
            @"    ##       ##   ##  ##   ##  ##       ##   ##",
            @"    #######   #####   ##   ##  #######  ##   ##",
            @"                                               ",
            };

            foreach (var line in logoLines)
            {
                if (stopRequested) return;
                gradient.PrintColoredLine(line);
                Thread.Sleep(PRINT_DELAY);
            }

            // Minimal animation (31 frames)
            for (int i = 1; i < 32; i++)
            {
                if (stopRequested) return;
                string underscore = new string('_', i);
                // Every frame is 92 characters wide: i underscores on each side plus (32 − i)·2 +
                // 28 spaces. For i = 1 that is 1 + 90 + 1, and for i = 31 it is 31 + 30 + 31, so
                // the underscores grow inward.
                int spaceCount = (32 - i) * 2 + 28;
                string spaces = new string(' ', spaceCount);
                Console.WriteLine(underscore + spaces + underscore);
                Thread.Sleep(10);
                // Erases the frame just written so the next frame takes its place on the same row;
                // the last frame is also erased before the title line is written.
                ClearLastConsoleLine();
            }
            Console.WriteLine("_______________________________Nine Square Poker RTP Tester_______________________________");
            Console.WriteLine();
        }

        private static void PrintLogoNormal()
        {
            if (gradient == null)
            {
                gradient = new(colors);
            }
            gradient.ResetColor();

            gradient.PrintColoredLine(@"    ##       ##   ##  ##   ##  #######  ##   ##");
            gradient.PrintColoredLine(@"    ##       ##   ##  ### ###  ##       ###  ##");
            gradient.PrintColoredLine(@"    ##       ##   ##  ## # ##  ##       #### ##");
            gradient.PrintColoredLine(@"    ##       ##   ##  ##   ##  #####    ## ####");
            gradient.PrintColoredLine(@"    ##       ##   ##  ##   ##  ##       ##  ###");
            gradient.PrintColoredLine(@"    ##       ##   ##  ##   ##  ##       ##   ##");
            gradient.PrintColoredLine(@"    #######   #####   ##   ##  #######  ##   ##");
            gradient.PrintColoredLine(@"                                               ");
            Console.WriteLine();
            Console.WriteLine("_______________________________Nine Square Poker RTP Tester_______________________________");
            Console.WriteLine();
        }

        /// <summary>
        /// WriteLine leaves the cursor on the row below the text, so this steps back one row,
        /// blanks that row with a window-width run of spaces, and returns the cursor to column 0 of
        /// whatever row it then sits on. When the cursor is already on the top row, it blanks the
        /// current row instead.
        /// </summary>
        private static void ClearLastConsoleLine()
        {
            if (Console.CursorTop > 0)
            {
                Console.SetCursorPosition(0, Console.CursorTop - 1);
            }
            Console.Write(new string(' ', Console.WindowWidth));
            Console.SetCursorPosition(0, Console.CursorTop);
        }
    }

    class GradientText
    {
        /// <summary>
        /// The channels are plain ints with no range check, while the escape sequence built from
        /// them expects values from 0 to 255.
        /// </summary>
        public readonly struct ColorRGB
        {
            public int R { get; }
            public int G { get; }
            public int B { get; }

            public ColorRGB(int r, int g, int b)
            {
                R = r;
                G = g;
                B = b;
            }
        }

        /// <summary>
        /// Index into colors; it starts at 0 until ResetColor or NextColor changes it.
        /// </summary>
        private int currentColorIndex;
        private ColorRGB[] colors;
        /// <summary>
        /// No member of this class sets it, so every print call applies the console mode again.
        /// </summary>
        private bool initializedMode;

        public bool InReverse { get; set; }

        public GradientText(ColorRGB[] colors)
        {
            this.colors = colors;
        }

        public void PrintColoredLine(string text, bool nextColor = true)
        {
            
            // -11 selects the standard output handle, and OR-ing 0x0004 into the current mode adds
            // virtual-terminal processing. This lets the Windows console act on the escape codes
            // below instead of printing them as text.
            if (!initializedMode)
            {
                var handle = GetStdHandle(-11);
                GetConsoleMode(handle, out var mode);
                SetConsoleMode(handle, mode | 0x0004);
            }
            var currentColor = colors[currentColorIndex];
            // ESC[38;2;R;G;Bm sets a 24-bit foreground colour and ESC[0m restores the default, so
            // the colour applies to this text only.
            Console.WriteLine($"\x1b[38;2;{currentColor.R};{currentColor.G};{currentColor.B}m{text}\x1b[0m");
            if (nextColor)
            {
                NextColor();
            }
        }
        /// <summary>
        /// Works like PrintColoredLine but writes no newline, so several coloured pieces can share
        /// one row.
        /// </summary>
        public void PrintColoredText(string text, bool nextColor = true)
        {

            if (!initializedMode)
            {
                var handle = GetStdHandle(-11);
                GetConsoleMode(handle, out var mode);
                SetConsoleMode(handle, mode | 0x0004);
            }
            var currentColor = colors[currentColorIndex];
            Console.Write($"\x1b[38;2;{currentColor.R};{currentColor.G};{currentColor.B}m{text}\x1b[0m");
            if (nextColor)
            {
                NextColor();
            }
        }

        public void ResetColor()
        {
            // In reverse, the walk starts from the last palette entry and moves downward.
            currentColorIndex = InReverse ? colors.Length - 1 : 0;
        }

        public void NextColor()
        {
            if (InReverse)
            {
                // Adding colors.Length before the modulo keeps the index non-negative: with 8
                // colours, index 0 steps to (0 − 1 + 8) % 8 = 7.
                currentColorIndex = (currentColorIndex - 1 + colors.Length) % colors.Length;
            }
            else
            {
                // Wraps past the last entry back to 0, so with 8 colours index 7 steps to 0.
                currentColorIndex = (currentColorIndex + 1) % colors.Length;
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetConsoleMode(IntPtr hConsoleHandle, int mode);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetConsoleMode(IntPtr handle, out int mode);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GetStdHandle(int handle);
    }
}
