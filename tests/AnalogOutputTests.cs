/*
 * Runs the analog-output and board-opening samples with typed standard input. It checks their
 * printed results and the outputs file, where the simulated board records each written channel,
 * raw value and voltage.
 */
using Xunit;

// The simulated board is one per process: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PCI3009.Tests
{
    public class AnalogOutputTests
    {
        [Fact]
        public void Set1AnalogOutputWritesTheChosenChannel()
        {
            using (var board = new Board())
            {
                // The answers open the board by identifier PCI3009-0, choose channel 2 and write
                // 4095, which the outputs file records as 10.00 V.
                string screen = board.Run("Set1AnalogOutput.exe", "1\nPCI3009-0\n2\n4095\n");
                Assert.Contains("i_AnalogOutputWrite1Channel OK", screen);
                Assert.Contains("i_CloseBoard OK", screen);
                Assert.Equal("ao 2 4095 10.00\n", board.Outputs);
            }
        }

        [Fact]
        public void SetMoreAnalogOutputsWritesFourChannels()
        {
            using (var board = new Board())
            {
                // text that is not a number is asked again
                string screen = board.Run("SetMoreAnalogOutputs.exe", "0\n0\nten\n0\n1024\n2048\n4095\n");
                Assert.Contains("i_AnalogOutputWriteMoreChannels OK", screen);
                Assert.Contains("i_CloseBoard OK", screen);
                // the board's module configuration is named, as in every other sample
                Assert.Contains("Module configuration:\tIncremental counter", screen);
                // The raw values 0, 1024, 2048 and 4095 land on channels 0 to 3 in order, running
                // from -10.00 V to 10.00 V.
                Assert.Equal("ao 0 0 -10.00\nao 1 1024 -5.00\nao 2 2048 0.00\nao 3 4095 10.00\n", board.Outputs);
            }
        }

        [Fact]
        public void ValueAboveTheRangeOrNotANumberIsAskedAgain()
        {
            using (var board = new Board())
            {
                // After index 0 and channel 1, both ten and 4096 are refused and only 3000 is
                // written, so the outputs file has a single line.
                board.Run("Set1AnalogOutput.exe", "0\n0\n1\nten\n4096\n3000\n");
                Assert.Equal("ao 1 3000 4.65\n", board.Outputs);
            }
        }

        [Fact]
        public void OpenBoardListsEachBoardAndReportsAWrongIdentifier()
        {
            using (var board = new Board())
            {
                string screen = board.Run("ChronoValue.exe", "1\nPCI3009-9\n");
                Assert.Contains("Board index:\t\t1\nIdentifier:\t\tPCI3009-1", screen);
                Assert.Contains("i_OpenBoardViaIdentifer error -2", screen);
            }
        }
    }
}
