/*
 * Checks the analog-input paths of the board against channel voltages set in the signals text,
 * both through sample programs driven in a terminal and through cl_PCI3009 calls made in this
 * process. Terminal tests answer each prompt, then look for the program's printed result and its
 * closing call. Direct tests open board 0 through Board.Open, which Dispose closes again.
 */
using System.IO;
using PCI3009_NET;
using Xunit;

namespace PCI3009.Tests
{
    public class AnalogInputTests
    {
        /// <summary>
        /// Each line is one setting: the ai entries give channels 3, 5 and 2 their voltages, and
        /// the tests using this text expect the values printed for those channels.
        /// </summary>
        const string Signals = "ai 3 2.5\nai 5 -4\nai 2 7.25\nopen 1\n";

        [Fact]
        public void Read1AnalogInputPollsTheChannelVoltage()
        {
            using (var board = new Board(Signals))
            {
                // The running text is the printed reading of channel 3. Once it shows, Board keeps
                // pressing a key until the program ends, so the closing call can be checked on the
                // final screen.
                string screen = board.RunInTerminal("Read1AnalogInput.exe", "Channel 3 = 0x8000 = 2.5000",
                    "Differential", "0", "channel to read", "3", "gain for channel", "1", "Unipolar", "1",
                    "timing unit", "1", "convert time value", "100", "interrupt", "0");
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void Read1AnalogInputWithInterruptGetsTheValueThroughTheEvent()
        {
            using (var board = new Board(Signals))
            {
                // The expected -3.9998 for the -4 V of channel 5 is the value after conversion to
                // the raw code 0x4CCD and back, so the match text has to carry it exactly.
                string screen = board.RunInTerminal("Read1AnalogInput.exe", "Channel 5 = 0x4CCD = -3.9998",
                    "Differential", "0", "channel to read", "5", "gain for channel", "0", "Unipolar", "0",
                    "timing unit", "2", "convert time value", "20", "interrupt", "1");
                Assert.Contains("i_ResetBoardIntRoutine OK", screen);
            }
        }

        [Fact]
        public void Read1AnalogInputReportsAChannelOutsideTheDifferentialRange()
        {
            using (var board = new Board(Signals))
            {
                // With the Differential prompt answered 1, i_AnalogInputInitChannel refuses
                // channel 12 with -2. The program still reaches i_CloseBoard, which serves as the
                // running text.
                string screen = board.RunInTerminal("Read1AnalogInput.exe", "i_CloseBoard OK",
                    "Differential", "1", "channel to read", "12", "gain for channel", "0", "Unipolar", "0");
                Assert.Contains("i_AnalogInputInitChannel: Error = -2", screen);
            }
        }

        [Fact]
        public void AutoRefreshShowsEachChosenChannelWithItsOwnValue()
        {
            using (var board = new Board(Signals))
            {
                // Channels are chosen in the order 5 then 2, each with its own gain and polarity
                // answer. The test waits for channel 2's line, then checks that channel 5's line
                // shows its own value rather than channel 2's.
                string screen = board.RunInTerminal("AutoRefresh.exe", "Channel 2 = 0xB999 = 7.2500V",
                    "channels to read", "2", "Differential", "0",
                    "channel to use", "5", "gain for channel 5", "0", "Unipolar", "0",
                    "channel to use", "2", "gain for channel 2", "0", "Unipolar", "1",
                    "timing unit", "1", "convert time value", "100");
                Assert.Contains("Channel 5 = 0x4CCD = -3.9998V", screen);
                Assert.Contains("i_AnalogInputStopAutoRefresh OK", screen);
            }
        }

        [Fact]
        public void CompareLogicWritesEachChannelStateToTheFile()
        {
            using (var board = new Board(Signals))
            {
                string screen = board.RunInTerminal("CompareLogic.exe", "channel 2 = 7.2500", "conversion time", "100");
                Assert.Contains("i_AnalogInputEnableDisableCompareLogic OK", screen);
                // The program writes sample03.txt into its working directory, which Board sets to
                // its own folder.
                string[] lines = File.ReadAllLines(Path.Combine(board.Folder, "sample03.txt"));
                Assert.Equal("Counter;Channel;Value;Open line;First range;Second range;Third range", lines[0]);
                // lines[1] is skipped. lines[2] and lines[3] hold channels 1 and 2, and the four
                // fields after the value follow the header's open-line and three range columns.
                Assert.EndsWith(";1;0.5000;1;1;0;0", lines[2]);
                Assert.EndsWith(";2;7.2500;0;1;0;0", lines[3]);
            }
        }

        [Fact]
        public void CompareLogicStatesOfOneAndAllChannels()
        {
            using (var board = new Board("ai 0 3\nai 1 1.5\nopen 1\n"))
            {
                cl_PCI3009 card = board.Open();
                byte state = 0;
                long states = 0;
                for (byte channel = 0; channel < 2; channel++)
                {
                    Assert.Equal(0, card.i_AnalogInputInitChannel(channel, 0, 1));
                    Assert.Equal(0, card.i_AnalogInputInitCompareLogic(channel, 3, 1.0, 3, 2.0));
                }
                Assert.Equal(0, card.i_AnalogInputEnableDisableCompareLogic(1));
                Assert.Equal(0, card.i_AnalogInputStartAutoRefresh(3, 1, 10));
                Assert.Equal(0, card.i_AnalogInputGetSingleCompareLogicStates(1, ref state));
                Assert.Equal(1 | 4, state); // open line, second range
                Assert.Equal(0, card.i_AnalogInputGetAllCompareLogicStates(ref states));
                // 3 | 2 << 2 is 11: channel 0 is expected as 3 in the two low bits and channel 1
                // as 2 in the next two. This is a different layout from the single-channel state 1
                // | 4 = 5 read just before.
                Assert.Equal(3 | 2 << 2, states);
                Assert.Equal(0, card.i_AnalogInputStopAutoRefresh());
            }
        }

        [Fact]
        public void MoreChannelsAreReadInListOrder()
        {
            using (var board = new Board(Signals))
            {
                cl_PCI3009 card = board.Open();
                long[] raw = new long[2];
                Assert.Equal(0, card.i_AnalogInputInitChannel(3, 0, 1));
                Assert.Equal(0, card.i_AnalogInputInitChannel(5, 0, 0));
                // The list asks for channel 5 before channel 3, and raw is filled in that list
                // order: raw[0] is channel 5's 0x4CCD and raw[1] is channel 3's code.
                Assert.Equal(0, card.i_AnalogInputReadMoreChannels(2, new byte[] { 5, 3 }, 1, 10, 0, raw));
                Assert.Equal(new long[] { 0x4CCD, 0x4000 }, raw);
            }
        }

        [Fact]
        public void EachBoardObjectGetsTheInterruptsOfItsOwnBoard()
        {
            using (var board = new Board(Signals))
            {
                // first is board index 0 through Board.Open and second is index 1 through its own
                // object. Both boards read the same signals file, so channel 3 gives 0x4000 on
                // either.
                cl_PCI3009 first = board.Open(), second = new cl_PCI3009();
                Assert.Equal(0, second.i_OpenBoardViaIndex(1));
                long raw = 0, got = -1;
                first.b_EventHandlerInitialised = 1; // no handler yet: its event is dropped
                // Only second has a handler, so got changes only when an interrupt of board 1
                // reaches second's object.
                second.e_EventHandlerDelegate += (sender, e) => got = e.dw_Value[0];
                second.b_EventHandlerInitialised = 1;
                foreach (cl_PCI3009 card in new[] { first, second })
                {
                    Assert.Equal(0, card.i_SetBoardIntRoutineNew());
                    Assert.Equal(0, card.i_AnalogInputInitChannel(3, 0, 1));
                    Assert.Equal(0, card.i_AnalogInputRead1Channel(3, 1, 10, 1, ref raw));
                }
                // The interrupt value arrives after i_AnalogInputRead1Channel returns, so the test
                // polls until the handler has stored it.
                Board.Until(() => got >= 0);
                Assert.Equal(0x4000, got);
                Assert.Equal(0, first.i_ResetBoardIntRoutine());
                Assert.Equal(0, second.i_ResetBoardIntRoutine());
                // Dispose closes only the object returned by Open, so second closes its own board
                // here.
                Assert.Equal(0, second.i_CloseBoard());
            }
        }

        [Fact]
        public void PotentiometersReadBackWhatWasWritten()
        {
            using (var board = new Board())
            {
                cl_PCI3009 card = board.Open();
                long value = 0;
                // Potentiometer 2 is written, then saved, then read back, and the read expects the
                // same 0x80.
                Assert.Equal(0, card.i_WritePotis(2, 0x80));
                Assert.Equal(0, card.i_SavePotis());
                Assert.Equal(0, card.i_ReadPotis(2, ref value));
                Assert.Equal(0x80, value);
            }
        }
    }
}
