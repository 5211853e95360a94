/*
 * Provides console input helpers and the board-opening sequence used by the sample. getParameter
 * is the shared prompt loop behind every get method and the board-index prompt; each caller fixes
 * the type and the allowed range. openBoard queries the DLL version, counts the boards and prints
 * each board's details through getModule and getRevision. It then asks whether to open by index or
 * by identifier, opens that board and prints the device driver version. Every nonzero library
 * return inside openBoard becomes an exception, and the single catch prints its message and
 * returns false, so callers see only true or false.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using PCI3009_NET;

namespace Utils
{
    public class Utils
    {
        /// <summary>
        /// Prompts until the converted value lies in [low, high], both ends included. A failed
        /// conversion keeps the previous value and prompts again. T must be IComparable for
        /// CompareTo and convertible by Convert.ChangeType.
        /// </summary>
        public static void getParameter<T>(string displayString, ref T parameter, T low, T high) where T: IComparable
        {
            bool parsed;
            do
            {
                Console.Write(displayString);
                string input = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (input == null)
                    throw new System.IO.EndOfStreamException();
                parsed = false;
                try
                {
                    // Convert.ChangeType throws FormatException for text like "abc" and
                    // OverflowException for "300" when T is byte. Either is caught, parsed stays
                    // false and the loop prompts again. Example for the range 1 to 16: "0"
                    // converts but fails the range test, and "7" ends the loop.
                    parameter = (T)Convert.ChangeType(input, typeof(T));
                    parsed = true;
                }
                catch (Exception)
                {
                }
            } while (!parsed || !((parameter.CompareTo(low) >= 0) && (parameter.CompareTo(high) <= 0)));
        }


        public static byte getChannelCount()
        {
            byte channelCount = 0;
                // Accepts only 1 to 16. The starting 0 lies outside that range, so the returned
                // value always comes from input.
                getParameter<byte>("\nEnter the number of channels to read:\n", ref channelCount, 1, 16);
            return channelCount;
        }

        public static byte getInterruptMode()
        {
            byte interruptMode = 0;
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n" +
                "\t0 -> Disabled\n" +
                "\t1 -> Enabled\n", ref interruptMode, 0, 1);
            return interruptMode;
        }



        public static byte getConvertTimeUnit()
        {
            byte timeUnit = 0;
            // Accepts 1 or 2; the initial 0 is never returned because getParameter exits only with
            // a value in range.
            getParameter<byte>("\nEnter the timing unit :\n" +
                                "\t1 -> us\n" +
                                "\t2 -> ms\n", ref timeUnit, 1, 2);
            return timeUnit;

        }

        public static int getConvertTimeValue()
        {
            int timeValue = 0;
            // The range 1 to 65535 is checked after conversion, so "70000" converts to an int but
            // is asked for again.
            getParameter<int>("\nEnter the convert time value: ", ref timeValue, 1, 65535);
            return timeValue;
             
        }



        public static byte getAnalogInputMode()
        {
            byte analogIpMode = 0;

            getParameter<byte>("\nEnter the analog input mode\n" +
                "\t0 -> Single-Ended\n" +
                "\t1 -> Differential\n",ref analogIpMode, 0, 1);

            return analogIpMode;
        }

        public static byte getAnalogInputGain(byte channel)
        {
            byte gain = 0;
            // The returned value is the menu index 0 to 3, not the gain factor; the channel number
            // appears only in the prompt text.
            getParameter<byte>("\nEnter the gain for channel " + channel + ":\n" +
                                "\t0 -> gain 1\n" +
                                "\t1 -> gain 2\n" +
                                "\t2 -> gain 5\n" +
                                "\t3 -> gain 10\n",ref gain, 0, 3);
            return gain;
        }

        public static byte getAnalogInputPolarity(byte channel)
        {
            byte analogPolarity = 0;
            getParameter<byte>("\nEnter the analog input mode for channel "+channel+"\n" +
                "\t0 -> Bipolar\n" +
                "\t1 -> Unipolar\n",ref analogPolarity, 0, 1);
            return analogPolarity;
        }


        private static String getModule(UInt32 moduleConfiguration)
        {
            // Keeps the upper 16 bits, since a shift of two bytes drops the lower ones. Example:
            // 0x53430102 becomes 0x5343 and returns "Incremental counter"; any code other than the
            // four listed gives "Unknown module".
            moduleConfiguration = ((moduleConfiguration >> (8 * 2)) & (0xFFFF));

            if (moduleConfiguration == 0x5343)
                return "Incremental counter";
            if (moduleConfiguration == 0x5349)
                return "SSI";
            if (moduleConfiguration == 0x4449)
                return "Digital IO";
            if (moduleConfiguration == 0x4348)
                return "Chronometer";
            return "Unknown module";
        }

        private static String getRevision(UInt32 revision)
        {
            String result = "";
            // Marshal.SizeOf of a UInt32 is 4, so byteIndex runs 3, 2, 1, 0 and the most
            // significant byte becomes the first character; zero bytes are converted too and stay
            // in the string.
            for (int byteIndex = Marshal.SizeOf(revision) - 1; byteIndex >= 0; byteIndex--)
            {
                result += Convert.ToChar((((revision >> (byteIndex * 8)) & 0xFF)));
            }
            return result;
        }

        public static bool openBoard (cl_PCI3009 PCI3009)
        {
            try
            {
                byte nbOfBoards = 0;
                UInt32 dllVersion = 0;
                int error = PCI3009.i_GetDLLVersion(ref dllVersion);
                if (error != 0)
                    throw new System.Exception("i_PCI3009_GetDLLVersion error " + error);

                // The 32-bit version is shown as two 4-digit hex halves, upper then lower; for
                // example, 0x00010002 prints as 0001-0002.
                System.Console.WriteLine("\nDLL version: \t\t" + ((dllVersion >> 16) & (0xFFFF)).ToString("X4") + "-" + ((dllVersion) & (0xFFFF)).ToString("X4"));


                error = PCI3009.i_GetNumberOfBoards(ref nbOfBoards);
                if (error != 0)
                    throw new System.Exception("i_GetNumberOfBoards error " + error);
                // A zero count is treated as a failure, which also keeps nbOfBoards - 1 from going
                // below zero when it is used as the index bound below.
                if (nbOfBoards == 0)
                    throw new System.Exception("No board found!");

                System.Console.WriteLine("\nNumber of boards = " + nbOfBoards);

                byte index = 0;
                UInt32 identiferMaximumSize = 50;
                // One byte larger than the size passed to the library; the same buffer is reused
                // for every board in the loop.
                Byte[] boardIdentifier = new Byte[identiferMaximumSize + 1];

                UInt32 UINumber = 0;
                UInt32 devicenumber = 0;
                UInt32 busNumber = 0;
                UInt32 baseAddress0 = 0;
                UInt32 baseAddress1 = 0;
                UInt32 baseAddress2 = 0;
                UInt32 baseAddress3 = 0;
                byte interruptLine = 0;
                UInt32 moduleConfiguration = 0;
                UInt32 revision = 0;

                // nbOfBoards is a byte, so every index fits the byte cast. Any failed information
                // call aborts the whole open through the catch.
                for (int indexBoard = 0; indexBoard < nbOfBoards; indexBoard++)
                {
                    index = (byte)indexBoard;
                    error = PCI3009.i_GetBoardInformation(index, identiferMaximumSize, boardIdentifier, ref UINumber, ref devicenumber,
                        ref busNumber, ref baseAddress0, ref baseAddress1, ref baseAddress2, ref baseAddress3,
                        ref interruptLine, ref moduleConfiguration, ref revision);
                    if (error != 0)
                        throw new System.Exception("i_GetNumberOfBoards error " + error);

                    System.Console.WriteLine("\nBoard index:\t\t" + index);
                    System.Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(boardIdentifier));
                    System.Console.WriteLine("Base address 0:\t\t0x" + baseAddress0.ToString("X"));
                    System.Console.WriteLine("Base address 1:\t\t0x" + baseAddress1.ToString("X"));
                    System.Console.WriteLine("Base address 2:\t\t0x" + baseAddress2.ToString("X"));
                    System.Console.WriteLine("Base address 3:\t\t0x" + baseAddress3.ToString("X"));
                    System.Console.WriteLine("UI Number:\t\t" + UINumber);
                    System.Console.WriteLine("Device Number:\t\t" + devicenumber);
                    System.Console.WriteLine("Bus Number:\t\t" + busNumber);
                    System.Console.WriteLine("Interrupt line:\t\t" + interruptLine);
                    // After the module name, bits 8 to 15 and then bits 0 to 7 of the
                    // configuration are each printed as one character.
                    System.Console.WriteLine("Module configuration:\t" + getModule(moduleConfiguration) + " version : " + Convert.ToChar((moduleConfiguration>>8)&0xFF) + Convert.ToChar((moduleConfiguration&0xFF)));
                    System.Console.WriteLine("Revision :\t\t" + getRevision(revision));
                }
                byte indexMethod = 0;
                getParameter<byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref indexMethod, 0, 1);

                if (indexMethod == 0)
                {
                    byte openIndex = 0;
                    // The bounds are 0 to nbOfBoards - 1. With three boards the prompt reads (0 to
                    // 2); with one board it reads (0) and only 0 is accepted.
                    getParameter<byte>("Enter the index of the board (0" + ((nbOfBoards>1)?" to "+(nbOfBoards-1):"") + ")\n", ref openIndex, 0, (byte)(nbOfBoards-1));
                    
                    error = PCI3009.i_OpenBoardViaIndex(openIndex);
                    if (error != 0)
                        throw new System.Exception("i_OpenBoardViaIndex error " + error);

                }
                else
                {
                    System.Console.WriteLine("Enter the identifier of the board:\n");
                    // The identifier is passed to the library exactly as typed, with no check
                    // here.
                    String openIdentifier = System.Console.ReadLine();
                    error = PCI3009.i_OpenBoardViaIdentifer(openIdentifier);
                    if (error != 0)
                        throw new System.Exception("i_OpenBoardViaIdentifer error " + error);
                }

                // Get device driver version
                error = PCI3009.i_GetDeviceDriverVersion(ref dllVersion);
                if (error != 0)
                    throw new System.Exception("i_PCI3009_GetDeviceDriverVersion error " + error);

                System.Console.WriteLine("\nDevice driver version: \t" + ((dllVersion >> 16) & (0xFFFF)).ToString("X4") + "-" + ((dllVersion) & (0xFFFF)).ToString("X4"));
            }
            catch (System.Exception ex)
            {
                // Every thrown exception ends here, including an EndOfStreamException from
                // getParameter and the "No board found!" case. The message is written without a
                // newline before false is returned.
                System.Console.Write(ex.Message);
                return false;
            }

            return true;
        }

    }
}
