using PCI3009_NET;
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
                // interrupt, mode 0, unit us, interval 1
                string screen = board.Run("ChronoValue.exe", "0\n0\n1\n0\n1\n1\n", terminal: true, firstKey: true, keyAfterMs: 1200);
                Assert.Contains("Chrono value 0h 0mn 0s 300ms 0us 0ns -- #1", screen);
                Assert.Contains("Chrono value 0h 0mn 0s 300ms 0us 0ns -- #2", screen);
                Assert.Contains("i_ResetBoardIntRoutine OK", screen);
            }
        }

        [Fact]
        public void ChronoValueReportsTheTimeoutOfAReadBeforeTheMeasurementEnds()
        {
            using (var board = new Board("chrono 1500000\n"))
            {
                // no interrupt, timeout 100 ms, mode 0, unit us, interval 1
                string screen = board.Run("ChronoValue.exe", "0\n0\n0\n100\n0\n1\n1\n", terminal: true, firstKey: true, keyAfterMs: 2500);
                Assert.Contains("A timeout occurred.", screen);
                Assert.Contains("Chrono value 0h 0mn 1s 500ms 0us 0ns", screen);
                Assert.Contains("i_DisableChrono OK", screen);
            }
        }

        [Fact]
        public void ChronoInputsReadTheChannelAndThePort()
        {
            using (var board = new Board("di 2\n"))
            {
                // channel F, then the port, then exit
                string screen = board.Run("ChronoInputs.exe", "0\n0\n0\n1\n1\n0\n1\n1\n2\n", terminal: true, firstKey: true);
                Assert.Contains("i_ReadChronoChlValue OK channel F value : 1", screen);
                Assert.Contains("i_ReadChronoPortValue OK port value : 2", screen);
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void ChronoInputsReportAnIntervalOutOfTheTable()
        {
            using (var board = new Board())
            {
                // unit mn allows 1 to 2
                string screen = board.Run("ChronoInputs.exe", "0\n0\n0\n4\n3\n", terminal: true, firstKey: true);
                Assert.Contains("i_InitChrono error = -4", screen);
            }
        }

        [Fact]
        public void ChronoOutputsSetOutputAOnAndOff()
        {
            using (var board = new Board())
            {
                string screen = board.Run("ChronoOutputs.exe", "0\n0\n0\n1\n1\n1\n1\n1\n0\n3\n", terminal: true, firstKey: true);
                Assert.Contains("i_SetChronoChlOn OK channel A state : ON", screen);
                Assert.Equal("chrono-out 1 1\nchrono-out 1 0\n", board.Outputs);
            }
        }

        [Fact]
        public void ChronoRoundsNanosecondsAndConvertsHours()
        {
            using (var board = new Board())
            {
                cl_PCI3009 card = board.Open();
                long real = 0, hours = 0, ms = 0, us = 0, ns = 0;
                byte minutes = 0, seconds = 0;
                Assert.Equal(-3, card.i_InitChrono(0, 5, 1, ref real));
                Assert.Equal(-2, card.i_ConvertChronoValue(1, ref hours, ref minutes, ref seconds, ref ms, ref us, ref ns));
                Assert.Equal(0, card.i_InitChrono(0, 0, 130, ref real));
                Assert.Equal(150, real);
                Assert.Equal(0, card.i_InitChrono(0, 3, 1, ref real));
                Assert.Equal(0, card.i_ConvertChronoValue(3725, ref hours, ref minutes, ref seconds, ref ms, ref us, ref ns));
                Assert.Equal(new long[] { 1, 2, 5, 0 }, new long[] { hours, minutes, seconds, ms });
                Assert.Equal(-5, card.i_EnableChrono(0, 1));
            }
        }
    }
}
