/*
 * Console helpers for the sample programs: a generic prompt loop that converts and range-checks
 * typed values, a set of fixed prompts built on it, and a board-open routine. openBoard queries
 * the DLL version and board count, lists the information of every board, and lets the user open
 * one by index or by identifier. It then reads the device driver version. Every failing step there
 * throws an exception that is caught inside, printed and turned into a false result. That includes
 * the EndOfStreamException that getParameter raises at end of input. getModule and getRevision
 * only format fields of the board information for display.
 */
using System;
using System.Runtime.InteropServices;
using PCI3009_NET;

namespace Utils
{
    public class Utils
    {
        /// <summary>
        /// Prompts until the value lies in [low, high] inclusive. Input that fails to convert keeps
        /// the previous value of parameter and is asked for again.
        /// </summary>
        public static void getParameter<T>(string displayString, ref T parameter, T low, T high) where T : IComparable
        {
            // parsed separates a failed conversion from a converted value that is out of range.
            // Example for a byte with range 1 to 16: "abc" throws and asks again, "20" converts
            // but exceeds 16 and asks again, and "5" is accepted.
            bool parsed;
            do
            {
                Console.Write(displayString);
                string userInput = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (userInput == null)
                    throw new System.IO.EndOfStreamException();
                // Resetting on every pass matters because parsed may still be true from an earlier
                // out-of-range entry. A later failed conversion would then be judged against the
                // stale value and could end the loop.
                parsed = false;
                try
                {
                    // Convert.ChangeType throws on empty, non-numeric or overflowing text (for
                    // example 300 for a byte); the exception is swallowed and the prompt is
                    // shown again.
                    parameter = (T)Convert.ChangeType(userInput, typeof(T));
                    parsed = true;
                }
                catch (Exception)
                {
                    // ignore, let user retry
                }
            }
            while (!parsed || parameter.CompareTo(low) < 0 || parameter.CompareTo(high) > 0);
        }

        /// <summary>
        /// Accepts 1 to 16; both bounds are included, as getParameter checks with CompareTo against
        /// each end.
        /// </summary>
        public static byte getChannelCount()
        {
            byte channelCount = 0;
            getParameter<byte>("\nEnter the number of channels to read:\n", ref channelCount, 1, 16);
            return channelCount;
        }

        public static byte getInterruptMode()
        {
            byte interruptMode = 0;
            // Only 0 and 1 are accepted, matching the two listed choices.
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n" +
                                "\t0 -> Disabled\n" +
                                "\t1 -> Enabled\n", ref interruptMode, 0, 1);
            return interruptMode;
        }

        public static byte getConvertTimeUnit()
        {
            byte timeUnit = 0;
            getParameter<byte>("\nEnter the timing unit :\n" +
                                "\t1" + " -> us\n" +
                                "\t2" + " -> ms\n", ref timeUnit, 1, 2);
            return timeUnit;
        }

        /// <summary>
        /// The value is read as an int, so entries up to 65535 convert. Values below 1 or above
        /// 65535 are asked for again.
        /// </summary>
        public static int getConvertTimeValue()
        {
            int timeValue = 0;
            getParameter<int>("\nEnter the convert time value: ", ref timeValue, 1, 65535);
            return timeValue;
        }

        public static byte getAnalogInputMode()
        {
            byte analogMode = 0;
            // The listed choices are built from the enum values cast to byte, while the accepted
            // range is fixed at 0 to 1 independently of them.
            getParameter<byte>("\nEnter the analog input mode\n" +
                                "\t" + ((byte)ENUMS.ANALOG_INPUT_MODE.ANALOG_INPUT_MODE_SINGLE_ENDED) + " -> Single-Ended\n" +
                                "\t" + ((byte)ENUMS.ANALOG_INPUT_MODE.ANALOG_INPUT_MODE_DIFFERENTIAL) + " -> Differential\n", ref analogMode, 0, 1);
            return analogMode;
        }

        public static byte getAnalogInputGain(byte channel)
        {
            byte gain = 0;
            // Four gains are listed from the enum and the accepted range is fixed at 0 to 3,
            // giving one number per listed line in the range.
            getParameter<byte>("\nEnter the gain for channel " + channel.ToString() + ":\n" +
                                "\t" + (byte)ENUMS.ANALOG_INPUT_GAIN.ANALOG_INPUT_GAIN_1 + " -> gain 1\n" +
                                "\t" + (byte)ENUMS.ANALOG_INPUT_GAIN.ANALOG_INPUT_GAIN_2 + " -> gain 2\n" +
                                "\t" + (byte)ENUMS.ANALOG_INPUT_GAIN.ANALOG_INPUT_GAIN_5 + " -> gain 5\n" +
                                "\t" + (byte)ENUMS.ANALOG_INPUT_GAIN.ANALOG_INPUT_GAIN_10 + " -> gain 10\n", ref gain, 0, 3);
            return gain;
        }

        public static byte getAnalogInputPolarity(byte channel)
        {
            byte polarity = 0;
            getParameter<byte>("\nEnter the analog input mode for channel " + channel.ToString() + "\n" +
                                "\t0 -> Bipolar\n" +
                                "\t1 -> Unipolar\n", ref polarity, 0, 1);
            return polarity;
        }

        private static string getModule(UInt32 moduleConfiguration)
        {
            // Keeps only the upper 16 bits. For example, 0xABCD1234 becomes 0xABCD, which is then
            // compared with the four known codes, and anything else gives "Unknown module". The
            // lower 16 bits are shown separately by openBoard as two characters.
            moduleConfiguration = (moduleConfiguration >> 16) & 0xFFFF;
            if (moduleConfiguration == 0x5343)
                return "Incremental counter";
            else if (moduleConfiguration == 0x5349)
                return "SSI";
            else if (moduleConfiguration == 0x4449)
                return "Digital IO";
            else if (moduleConfiguration == 0x4348)
                return "Chronometer";
            else
                return "Unknown module";
        }

        private static string getRevision(UInt32 revision)
        {
            string rev = "";
            // Marshal.SizeOf of a UInt32 is 4, so i runs 3, 2, 1, 0 and the shifts are 24, 16, 8,
            // 0. Each byte becomes one character, from the most significant to the least
            // significant.
            for (int i = (Marshal.SizeOf(revision) - 1); i >= 0; i--)
                rev += Convert.ToChar((revision >> (i * 8)) & 0xFF);
            return rev;
        }

        public static Boolean openBoard(cl_PCI3009 PCI3009)
        {
            try
            {
                Byte uc_NbrOfBoards = 0x00;
                UInt32 ul_Version = 0x00000000;
                int i_Error = PCI3009.i_GetDLLVersion(ref ul_Version);
                if (i_Error != (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR)
                    throw (new System.Exception("i_PCI3009_GetDLLVersion error " + i_Error));
                // The version is shown as two four-digit hex halves, upper then lower; for
                // example, 0x00010002 prints as 0001-0002.
                Console.WriteLine("\nDLL version: \t\t" + ((ul_Version >> 16) & 0xFFFF).ToString("X4") + "-" + (ul_Version & 0xFFFF).ToString("X4"));

                i_Error = PCI3009.i_GetNumberOfBoards(ref uc_NbrOfBoards);
                if (i_Error != (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR)
                    throw (new System.Exception("i_GetNumberOfBoards error " + i_Error));
                // Zero boards is treated as a failure here, which also guarantees that
                // uc_NbrOfBoards - 1 used for the index bound later cannot wrap below zero.
                if (uc_NbrOfBoards == 0x00)
                    throw (new System.Exception("No board found!"));
                Console.WriteLine("\nNumber of boards = " + uc_NbrOfBoards);

                Byte uc_BoardIndex = 0x00;

                uint strlen = 50;
                // The buffer is one byte longer than the length passed to the driver and is reused
                // for every board. GetString decodes the whole buffer each time.
                Byte[] uc_Identifier = new Byte[strlen + 1];
                // These outputs are shared by all iterations; each i_GetBoardInformation call
                // overwrites them before they are printed.
                UInt32 ul_UINumber = 0x00,
                       ul_DeviceNbr = 0x00,
                       ul_BusNbr = 0x00,
                       ul_BaseAddress0 = 0x00,
                       ul_BaseAddress1 = 0x00,
                       ul_BaseAddress2 = 0x00,
                       ul_BaseAddress3 = 0x00;
                Byte uc_InterruptLine = 0x00;
                UInt32 ul_ModuleConfiguration = 0x00,
                       ul_Revision = 0x00;

                // The open prompt and the driver version query follow this loop, so they run once
                // after every card is listed.
                for (int i = 0; i < uc_NbrOfBoards; i++)
                {
                    uc_BoardIndex = (Byte)i;
                    i_Error = PCI3009.i_GetBoardInformation(uc_BoardIndex, strlen, uc_Identifier, ref ul_UINumber, ref ul_DeviceNbr, ref ul_BusNbr, ref ul_BaseAddress0, ref ul_BaseAddress1, ref ul_BaseAddress2, ref ul_BaseAddress3, ref uc_InterruptLine, ref ul_ModuleConfiguration, ref ul_Revision);
                    if (i_Error != (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR)
                        throw (new System.Exception("i_GetNumberOfBoards error " + i_Error));
                    Console.WriteLine("\nBoard index:\t\t" + uc_BoardIndex);
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(uc_Identifier));
                    Console.WriteLine("Base address 0:\t\t0x" + ul_BaseAddress0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + ul_BaseAddress1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + ul_BaseAddress2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + ul_BaseAddress3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + ul_UINumber);
                    Console.WriteLine("Device Number:\t\t" + ul_DeviceNbr);
                    Console.WriteLine("Bus Number:\t\t" + ul_BusNbr);
                    Console.WriteLine("Interrupt line:\t\t" + uc_InterruptLine);
                    // The upper half of the module configuration goes through getModule. The two
                    // low bytes are printed as characters, high byte first.
                    Console.WriteLine("Module configuration:\t" + getModule(ul_ModuleConfiguration) + " version : " + Convert.ToChar((ul_ModuleConfiguration >> 8) & 0xFF) + Convert.ToChar(ul_ModuleConfiguration & 0xFF));
                    Console.WriteLine("Revision :\t\t" + getRevision(ul_Revision));
                }
                Byte uc_Type = 0;
                // Only the value equal to the index method takes the first branch; the other
                // accepted value, 1, opens by identifier.
                getParameter<byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref uc_Type, 0, 1);
                if (uc_Type == (Byte)ENUMS.BOARD_IDENTIFICATION_METHOD.BOARD_IDENTIFICATION_METHOD_INDEX)
                {
                    Byte uc_Index = 0;
                    // The upper bound is the board count minus one. With 3 boards the prompt reads
                    // "(0 to 2)" and accepts 0 to 2; with one board it shows "(0)" and accepts
                    // only 0.
                    getParameter<byte>("Enter the index of the board (0" + (uc_NbrOfBoards > 1 ? (" to " + (uc_NbrOfBoards - 1)) : "") + ")\n", ref uc_Index, 0, (byte)(uc_NbrOfBoards - 1));
                    i_Error = PCI3009.i_OpenBoardViaIndex(uc_Index);
                    if (i_Error != (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR)
                        throw (new System.Exception("i_OpenBoardViaIndex error " + i_Error));
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    // The identifier is passed as typed, without conversion or range check. At end
                    // of input ReadLine gives null here, not an exception.
                    string userInput = Console.ReadLine();
                    i_Error = PCI3009.i_OpenBoardViaIdentifer(userInput);
                    if (i_Error != (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR)
                        throw (new System.Exception("i_OpenBoardViaIdentifer error " + i_Error));
                }

                // ul_Version is reused for the device driver version, which is queried only after
                // one of the two opens has succeeded.
                i_Error = PCI3009.i_GetDeviceDriverVersion(ref ul_Version);
                if (i_Error != (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR)
                    throw (new System.Exception("i_PCI3009_GetDeviceDriverVersion error " + i_Error));
                Console.WriteLine("\nDevice driver version: \t" + ((ul_Version >> 16) & 0xFFFF).ToString("X4") + "-" + (ul_Version & 0xFFFF).ToString("X4"));
            }
            catch (System.Exception ex)
            {
                // The message is printed without a trailing newline. The false result lets the
                // caller know that the board is not ready.
                Console.Write(ex.Message);
                return false;
            }
            return true;
        }
    }
}
