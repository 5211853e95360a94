/*
 * Drives the chronometer samples in a terminal, using chrono and digital-input values from the
 * signals text. It checks the readings, errors and closing calls they print, plus the chronometer
 * outputs the simulated board records.
 */
using Xunit;

namespace PCI3009.Tests
{
    public class ChronoTests
    {
        [Fact]
        public void ChronoValueCountsTheMeasurementsOfTheInterrupt()
        {
            using (var board = new Board("chrono 300000\n"))
            {
                // The chrono value 300000 shows as 300 ms. The test waits for the second
                // measurement, #2, so that the first, #1, is already on the screen.
                string screen = board.RunInTerminal("ChronoValue.exe", "Chrono value 0h 0mn 0s 300ms 0us 0ns -- #2",
                    "Press any key", Board.AnyKey, "Enable interrupt?", "1",
                    "chronometer mode", "0", "timing unit:", "1", "timing interval:", "1");
                Assert.Contains("Chrono value 0h 0mn 0s 300ms 0us 0ns -- #1", screen);
                Assert.Contains("i_ResetBoardIntRoutine OK", screen);
            }
        }

        [Fact]
        public void ChronoValueReportsTheTimeoutOfAReadBeforeTheMeasurementEnds()
        {
            using (var board = new Board("chrono 1500000\n"))
            {
                // A get timeout of 100 ends the read before the 1.5 s measurement does, so the
                // running pattern needs the timeout notice followed later by the full value.
                string screen = board.RunInTerminal("ChronoValue.exe", @"A timeout occurred\.[\s\S]*Chrono value 0h 0mn 1s 500ms 0us 0ns",
                    "Press any key", Board.AnyKey, "Enable interrupt?", "0", "Get timeout", "100",
                    "chronometer mode", "0", "timing unit:", "1", "timing interval:", "1");
                Assert.Contains("i_DisableChrono OK", screen);
            }
        }

        [Fact]
        public void ChronoInputsReadTheChannelAndThePort()
        {
            using (var board = new Board("di 2\n"))
            {
                string screen = board.RunInTerminal("ChronoInputs.exe", "i_CloseBoard OK",
                    "Read the displayed result", Board.AnyKey, "chronometer mode", "0", "timing unit:", "1", "timing interval:", "1",
                    "Exit sample", "0", "Cancel", "1", "Exit sample", "1", "Exit sample", "2");
                // The port reading is the 2 from the di line of the signals.
                Assert.Contains("i_ReadChronoChlValue OK channel F value : 1", screen);
                Assert.Contains("i_ReadChronoPortValue OK port value : 2", screen);
            }
        }

        [Fact]
        public void ChronoInputsReportAnIntervalOutOfTheTable()
        {
            // The running text is the error itself: i_InitChrono refuses interval 3 with unit 4
            // and returns -4.
            using (var board = new Board())
            {
                // unit mn allows 1 to 2
                board.RunInTerminal("ChronoInputs.exe", "i_InitChrono error = -4", "Read the displayed result", Board.AnyKey,
                    "chronometer mode", "0", "timing unit:", "4", "timing interval:", "3");
            }
        }

        [Fact]
        public void ChronoOutputsSetOutputAOnAndOff()
        {
            using (var board = new Board())
            {
                string screen = board.RunInTerminal("ChronoOutputs.exe", "i_CloseBoard OK",
                    "(On, Off)", Board.AnyKey, "chronometer mode", "0", "timing unit:", "1", "timing interval:", "1",
                    "Exit sample", "1", "Cancel", "1", "Exit sample", "1", "Cancel", "0", "Exit sample", "3");
                Assert.Contains("i_SetChronoChlOn OK channel A state : ON", screen);
                Assert.Contains("i_SetChronoChlOff OK channel A state : OFF", screen);
                // Each switch leaves one chrono-out line, first for On and then for Off, and
                // nothing else is recorded.
                Assert.Equal("chrono-out 1 1\nchrono-out 1 0\n", board.Outputs);
            }
        }
    }
}
