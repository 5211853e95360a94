/*
 * Provides the console prompts and the board discovery used by the autorefresh sample.
 * getParameter is the shared prompt loop. Each get helper calls it with a fixed range and a local
 * default, then returns the accepted value. openBoard prints the DLL version, lists every board's
 * information, and opens one board by index or by identifier. It then prints the device driver
 * version and reports failure as false after printing the message. getModule and getRevision turn
 * board-information fields into text for that listing.
 */
using System;
using System.Runtime.InteropServices;
using PCI3009_NET;

namespace Utils
{
    public class Utils
    {
        /// <summary>
        /// Prompts repeatedly until the value lies within [low, high]. Unparsable input leaves
        /// parameter unchanged and is asked for again.
        /// </summary>
        public static void getParameter<T>(
            string displayString,
            ref T parameter,
            T low,
            T high)
            where T : IComparable
        {
            // Separates a failed conversion from an accepted one. A value that parses but lies out
            // of range also repeats the prompt.
            bool parsed;
            // Exits only when parsing succeeded and low <= parameter <= high by CompareTo. For
            // example, with byte and range 1 to 16, "17" parses but CompareTo(16) > 0, so the
            // prompt repeats. "300" does not fit a byte, so ChangeType throws and parsed stays
            // false.
            do
            {
                Console.Write(displayString);
                string tmp = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (tmp == null)
                    throw new System.IO.EndOfStreamException();
                parsed = false;
                try
                {
                    // Convert.ChangeType throws on text that does not fit T. The exception is
                    // swallowed and the prompt is shown again.
                    parameter = (T)Convert.ChangeType(tmp, typeof(T));
                    parsed = true;
                }
                catch (Exception)
                {

                }

            } while (!parsed || parameter.CompareTo(low) < 0 || parameter.CompareTo(high) > 0);
        }

        /// <summary>
        /// The upper bound 16 equals the number of distinct channel numbers 0 to 15 the caller can
        /// choose from.
        /// </summary>
        public static byte getChannelCount()
        {
            byte chCount = 0;
            getParameter<byte>("\nEnter the number of channels to read:\n", ref chCount, 1, 16);
            return chCount;
        }

        /// <summary>
        /// Returns 0 for disabled or 1 for enabled, as listed in the prompt.
        /// </summary>
        public static byte getInterruptMode()
        {
            byte interruptMode = 0;
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n\t0 -> Disabled\n\t1 -> Enabled\n", ref interruptMode, 0, 1);
            return interruptMode;
        }

        /// <summary>
        /// Returns 1 for microseconds or 2 for milliseconds. This is the unit for the value from
        /// getConvertTimeValue, and both are passed to the autorefresh start.
        /// </summary>
        public static byte getConvertTimeUnit()
        {
            byte timeUnitValue = 0;
            getParameter<byte>("\nEnter the timing unit :\n\t1 -> us\n\t2 -> ms\n", ref timeUnitValue, 1, 2);
            return timeUnitValue;
        }

        /// <summary>
        /// Accepts 1 to 65535, so zero and values above 16 bits are asked for again.
        /// </summary>
        public static int getConvertTimeValue()
        {
            int timeValue = 0;
            getParameter<int>("\nEnter the convert time value: ", ref timeValue,
                    1,
                    65535);
            return timeValue;
        }

        public static byte getAnalogInputMode()
        {
            byte analogInputMode = 0;
            getParameter<byte>("\nEnter the analog input mode\n\t0 -> Single-Ended\n\t1 -> Differential\n", ref analogInputMode, 0, 1);
            return analogInputMode;
        }

        /// <summary>
        /// Returns the selection code 0 to 3, not the gain factor. For example, 2 selects gain 5
        /// according to the prompt text.
        /// </summary>
        public static byte getAnalogInputGain(byte channel)
        {
            byte analogInputGain = 0;
            getParameter<byte>("\nEnter the gain for channel " + channel + ":\n\t0 -> gain 1\n\t" +
                "1 -> gain 2\n\t2 -> gain 5\n\t3 -> gain 10\n", ref analogInputGain,
                0, 3);
            return analogInputGain;
        }

        /// <summary>
        /// Returns 0 for bipolar or 1 for unipolar, passed as the polarity argument for that
        /// channel.
        /// </summary>
        public static byte getAnalogInputPolarity(byte channel)
        {
            byte analogInputPolarity = 0;
            getParameter<byte>("\nEnter the analog input mode for channel " + channel
                + "\n\t0 -> Bipolar\n\t1 -> Unipolar\n", ref analogInputPolarity,
                0, 1);
            return analogInputPolarity;
        }

        /// <summary>
        /// Only the upper 16 bits choose the name, and any unlisted value gives "Unknown module".
        /// For example, 0x53430000 &gt;&gt; 16 = 0x5343 selects "Incremental counter". openBoard
        /// prints the lower 16 bits separately.
        /// </summary>
        private static string getModule(UInt32 moduleConfiguration)
        {
            string moduleString;
            moduleConfiguration = ((moduleConfiguration >> 16) & 0x0000FFFF);
            if (moduleConfiguration == 0x5343)
                moduleString = "Incremental counter";
            else if (moduleConfiguration == 0x5349)
                moduleString = "SSI";
            else if (moduleConfiguration == 0x4449)
                moduleString = "Digital IO";
            else if (moduleConfiguration == 0x4348)
                moduleString = "Chronometer";
            else
                moduleString = "Unknown module";

            return moduleString;
        }

        /// <summary>
        /// Builds one character per byte of the 32-bit value, most significant byte first.
        /// Marshal.SizeOf gives 4 for UInt32, so i runs 3, 2, 1, 0 and the shifts are 24, 16, 8, 0.
        /// </summary>
        private static string getRevision(UInt32 revision)
        {
            string revisionString = "";

            for (int i = Marshal.SizeOf(revision) - 1; i >= 0; i--)
            {
                // Each byte becomes a character with no filtering, so zero bytes are kept in the
                // string as well.
                revisionString += Convert.ToChar((revision >> ((i) * 8)) & 0xFF);
            }

            return revisionString;
        }

        /// <summary>
        /// Returns true only after a board is opened and its driver version is read. Any nonzero
        /// code throws, the message is printed and false is returned. The caller then closes the
        /// board in case the open itself had succeeded.
        /// </summary>
        public static bool openBoard(cl_PCI3009 PCI3009)
        {
            byte nbOfBoards;
            UInt32 version;
            int Code;
            try
            {

                nbOfBoards = 0;
                version = 0;
                Code = PCI3009.i_GetDLLVersion(ref version);
                if (Code != 0)
                    throw new Exception("i_PCI3009_GetDLLVersion error " + Code);
                // Prints the upper and lower 16-bit halves as four hex digits each. For example,
                // 0x00010002 prints as "0001-0002".
                Console.WriteLine("\nDLL version: \t\t" + ((version >> 16) & 0x0000FFFF).ToString("X4") + "-" + (version & 0x0000FFFF).ToString("X4"));


                Code = PCI3009.i_GetNumberOfBoards(ref nbOfBoards);

                if (Code != 0)
                    throw new Exception("i_GetNumberOfBoards error " + Code);

                if (nbOfBoards == 0)
                    throw new Exception("No board found!");

                Console.WriteLine("\nNumber of boards = " + nbOfBoards);

                byte boardIndex = 0;
                // The buffer is one byte longer than the length given to the call, and the same
                // array is reused for every board.
                UInt32 bufferLength = 50;
                byte[] identifier = new byte[bufferLength + 1];
                // These output fields are shared across loop passes, and each call overwrites them
                // for the board being listed.
                UInt32 uiNumber = 0, deviceNumber = 0, busNumber = 0, address0 = 0, address1 = 0, address2 = 0, address3 = 0;
                byte irqInterrupt = 0;
                UInt32 moduleConfiguration = 0, revision = 0;

                // Every board is listed first. The open prompt follows the loop, so it is asked
                // once.
                for (int i = 0; i < nbOfBoards; i++)
                {
                    boardIndex = (byte)i;

                    Code = PCI3009.i_GetBoardInformation(boardIndex, bufferLength, identifier,
                        ref uiNumber, ref deviceNumber, ref busNumber,
                        ref address0, ref address1, ref address2, ref address3, 
                        ref irqInterrupt, ref moduleConfiguration, ref revision);

                    if (Code != 0)
                        throw new Exception("i_GetNumberOfBoards error " + Code);

                    Console.WriteLine("\nBoard index:\t\t" + boardIndex);
                    // Decodes the whole buffer as ASCII, including any bytes after the identifier
                    // text.
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(identifier));
                    Console.WriteLine("Base address 0:\t\t0x" + address0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + address1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + address2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + address3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + uiNumber);
                    Console.WriteLine("Device Number:\t\t" + deviceNumber);
                    Console.WriteLine("Bus Number:\t\t" + busNumber);
                    Console.WriteLine("Interrupt line:\t\t" + irqInterrupt);
                    // After the module name from the upper bits, bits 8 to 15 and then 0 to 7 are
                    // each printed as one character.
                    Console.WriteLine("Module configuration:\t" + getModule(moduleConfiguration)
                        + " version : " + Convert.ToChar((moduleConfiguration >> 8) & 0xFF)
                        + Convert.ToChar(moduleConfiguration & 0xFF));
                    Console.WriteLine("Revision :\t\t" + getRevision(revision));
                }
                byte openOption = 0;
                getParameter<byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref openOption, 0, 1);

                if (openOption == 0)
                {
                    byte boardIndexToOpen = 0;
                    // The upper bound is nbOfBoards - 1, which cannot wrap because zero boards was
                    // rejected above. With one board the prompt shows "(0)" and accepts only 0.
                    getParameter<byte>("Enter the index of the board (0" + (nbOfBoards > 1 ? " to " + (nbOfBoards - 1) : "") + ")\n", ref boardIndexToOpen, 0, (byte)(nbOfBoards - 1));
                    Code = PCI3009.i_OpenBoardViaIndex(boardIndexToOpen);
                    if (Code != 0)
                        throw new Exception("i_OpenBoardViaIndex error " + Code);
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    // The identifier is taken as typed, with no range or retry loop, and passed
                    // directly to the open call.
                    String _identifier = Console.ReadLine();
                    Code = PCI3009.i_OpenBoardViaIdentifer(_identifier);
                    if (Code != 0)
                        throw new Exception("i_OpenBoardViaIdentifer error " + Code);
                }

                // This reuses version, overwriting the DLL version read earlier.
                Code = PCI3009.i_GetDeviceDriverVersion(ref version);
                if (Code != 0)
                    throw new Exception("i_PCI3009_GetDeviceDriverVersion error " + Code);
                Console.WriteLine("\nDevice driver version: \t" + ((version >> 16) & 0x0000FFFF).ToString("X4") + "-" + (version & 0x0000FFFF).ToString("X4"));
            }
            catch (Exception e)
            {
                // Uses Write without a newline, so the caller's next output follows directly on
                // the same line.
                Console.Write(e.Message);
                return false;
            }


            return true;
        }

    }
}
