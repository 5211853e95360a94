/*
 * Exercises the SSI encoder, SSI digital input and output, digital I/O module and firmware calls
 * of cl_PCI3009 against a Board built from lines of signal text. The tests check return codes, the
 * values read back, and the output lines the Board records in Outputs. Each test disposes its
 * Board through using. The card tests open the board with Open, and the first test runs Read1SSI
 * through RunInTerminal, pairing each prompt with the text typed at it.
 */
using System.IO;
using PCI3009_NET;
using Xunit;

namespace PCI3009.Tests
{
    public class SsiTests
    {
        [Fact]
        public void Read1SSIShowsPositionAndTurnsCutToTheirLengths()
        {
            // With a 16-bit position length, the position 70000 is expected to show as 4464, which
            // is 70000 minus 65536. The turn count 9 fits in the 4 bits answered below, and the
            // line's encoder index matches the counter answer 1.
            using (var board = new Board("ssi 1 70000 9\n"))
            {
                // text that is not a number is asked again
                string screen = board.RunInTerminal("Read1SSI.exe", "Position 4464 Turn counter 9",
                    "Press any key", Board.AnyKey, "profile length", "ten\n24", "position data length", "16", "turn counter data length", "4",
                    "output clock", "1000", "counting mode", "0", "counter to read", "1");
                // The program is expected to close the board after the reading has been shown.
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void SsiCallsReadTheEncodersOfTheSignals()
        {
            // Encoders 0 and 2 get position and turn values and the digital inputs get 6; encoder
            // 1 has no line, and the test expects it to read position 1000 and turns 0.
            using (var board = new Board("ssi 0 300 2\nssi 2 5 3\ndi 6\n"))
            {
                cl_PCI3009 card = board.Open();
                long position = 0, turns = 0;
                long[] positions = new long[3], allTurns = new long[3], raw = new long[3];
                byte status = 0;
                // In the order the Read1SSI prompts ask for them, this sets profile 24, position
                // 16 and turn counter 8 bits.
                Assert.Equal(0, card.i_InitSSI(24, 16, 8, 1000, 0));
                Assert.Equal(0, card.i_ReadAllSSIValue(0, positions, allTurns));
                Assert.Equal(new long[] { 300, 1000, 5 }, positions);
                Assert.Equal(new long[] { 2, 0, 3 }, allTurns);

                Assert.Equal(0, card.i_StartSSIAcquisition());
                Assert.Equal(0, card.i_GetSSIAcquisitionStatus(ref status));
                Assert.Equal(1, status);
                Assert.Equal(0, card.i_GetSSIValue(2, ref position, ref turns));
                Assert.Equal(new long[] { 5, 3 }, new[] { position, turns });

                // Raw data puts the turns just above the 16 position bits: 2 << 16 | 300 is
                // 131372.
                Assert.Equal(0, card.i_Read1SSIRawDataValue(0, raw, 1));
                Assert.Equal(2 << 16 | 300, raw[0]);
                Assert.Equal(0, card.i_GetSSIRawDataValue(4, raw, 3));
                Assert.Equal(3 << 16 | 5, raw[2]);
                // With an 8-bit profile the raw reads keep only the low 8 bits of the position and
                // no turns: 300 gives 44, 1000 gives 232, and 5 stays 5.
                Assert.Equal(0, card.i_InitSSIRawData(8, 1000));
                Assert.Equal(0, card.i_ReadAllSSIRawDataValue(raw, 3));
                Assert.Equal(new long[] { 300 & 0xFF, 1000 & 0xFF, 5 }, raw);

                // Input 1 is bit 1 of 6, binary 110, so it reads 1.
                Assert.Equal(0, card.i_ReadSSI1DigitalInput(1, ref status));
                Assert.Equal(1, status);
                Assert.Equal(0, card.i_ReadSSIAllDigitalInput(ref status));
                Assert.Equal(6, status);
                // Each on or off call writes one output line, and the lines are recorded in call
                // order.
                Assert.Equal(0, card.i_SetSSIDigitalOutputOn());
                Assert.Equal(0, card.i_SetSSIDigitalOutputOff());
                Assert.Equal("ssi-out 1\nssi-out 0\n", board.Outputs);
            }
        }

        [Fact]
        public void DigitalIOModuleOutputsFollowTheMemoryAndInputsTheSignals()
        {
            // The signal A5 is binary 1010 0101; only its upper nibble, on the input channels 4-7,
            // shows in the reads below.
            using (var board = new Board("di A5\n"))
            {
                cl_PCI3009 card = board.Open();
                byte value = 0;
                Assert.Equal(0, card.i_InitDigitalIO(1, 0)); // channels 0-3 outputs, 4-7 inputs
                // With memory on, each channel set keeps those set before, so channel 1 writes 3;
                // after memory off, channel 3 alone writes 8.
                Assert.Equal(0, card.i_SetDigitalIOMemoryOn());
                Assert.Equal(0, card.i_SetDigitalIOChlOn(0));
                Assert.Equal(0, card.i_SetDigitalIOChlOn(1));
                Assert.Equal(0, card.i_SetDigitalIOMemoryOff());
                Assert.Equal(0, card.i_SetDigitalIOChlOn(3));
                Assert.Equal("dio 1\ndio 3\ndio 8\n", board.Outputs);
                // The port read joins the inputs' A from the signal with the outputs' 8, giving
                // 0xA8.
                Assert.Equal(0, card.i_ReadDigitalIOPortValue(ref value));
                Assert.Equal(0xA8, value);
                Assert.Equal(0, card.i_ReadDigitalIOChlValue(7, ref value));
                Assert.Equal(1, value);
                // Port mask 6 covers channels 1 and 2, so after it is switched off, channel 2
                // reads 0.
                Assert.Equal(0, card.i_SetDigitalIOPortOn(6));
                Assert.Equal(0, card.i_SetDigitalIOPortOff(6));
                Assert.Equal(0, card.i_ReadDigitalIOChlValue(2, ref value));
                Assert.Equal(0, value);
            }
        }

        [Fact]
        public void FirmwareConfigureNeedsAReadableFile()
        {
            using (var board = new Board())
            {
                cl_PCI3009 card = board.Open();
                long revision = 0;
                // The test expects -2 for a file that does not exist.
                Assert.Equal(-2, card.i_PLFimrwareConfigure(Path.Combine(board.Folder, "missing.rbf")));
                // a path of 64 characters, that the driver gets with its terminating NUL
                string firmware = Path.Combine(board.Folder, "pld".PadRight(59 - board.Folder.Length, 'x') + ".rbf");
                // The name above is padded to 59 less the folder length, so folder, separator,
                // name and .rbf add up to 64; for example, a 20-character folder gives a
                // 39-character name, and 20 + 1 + 39 + 4 = 64.
                File.WriteAllBytes(firmware, new byte[] { 1, 2, 3 });
                Assert.Equal(0, card.i_PLFimrwareConfigure(firmware));
                // Revision and functionality share one variable, and only their return codes are
                // checked.
                Assert.Equal(0, card.i_PLFimrwareRevision(ref revision));
                Assert.Equal(0, card.i_PLFimrwareFunctionality(ref revision));
            }
        }
    }
}
