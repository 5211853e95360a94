/*
 * Provides console helpers for the samples: a generic prompt that repeats until a value lies
 * within bounds, small wrappers that use it with fixed ranges, and openBoard, which lists the
 * installed boards and opens one of them. openBoard reads the DLL version and the board count,
 * prints each board's details using getModule and getRevision, asks whether to open by index or by
 * identifier, and then reads the device driver version. A nonzero driver code or a board count of
 * zero throws inside openBoard; the message is printed and false is returned, leaving any closing
 * to the caller.
 */
using System;

namespace Utils
{
    /// <summary>
    /// Contains only static methods and no fields, so no state is kept between calls.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Prompts on the console until the entered value lies between low and high.
        /// </summary>
        /// <param name="displayString"></param>
        /// <param name="parameter"></param>
        public static void getParameter<T>(string displayString, ref T parameter, T low, T high) where T : IComparable
        {
            // The loop only ends once the entered value lies within low..high, both inclusive.
            // Input that fails to convert leaves the old value and is asked for again.
            bool parsed;
            // Each pass writes the whole prompt again, so a rejected entry is followed by the full
            // text rather than a short retry message.
            do
            {
                Console.Write(displayString);
                string strData = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (strData == null)
                    throw new System.IO.EndOfStreamException();
                // Reset on every pass. The first pass needs it for definite assignment, and on
                // later passes it makes a failed conversion count as a failure instead of reusing
                // the previous pass's result.
                parsed = false;
                try
                {
                    // Convert.ChangeType throws on empty, non-numeric or out-of-range text, for
                    // example "300" for a byte. The catch keeps the previous value and the loop
                    // prompts again.
                    parameter = (T)Convert.ChangeType(strData, typeof(T));
                    parsed = true;
                }
                catch (Exception)
                {
                }
            }
            while (!parsed || parameter.CompareTo(low) < 0 || parameter.CompareTo(high) > 0);
        }

        /// <summary>
        /// Accepts 1 to 16. The starting 0 lies outside that range but is never returned, because
        /// the loop ends only on a valid entry.
        /// </summary>
        public static byte getChannelCount()
        {
            byte b_Select = 0;
            getParameter("\nEnter the number of channels to read:\n", ref b_Select, (byte)1, (byte)16);
            return b_Select;
        }

        /// <summary>
        /// Returns 0 or 1, the number shown beside each choice in the prompt.
        /// </summary>
        public static byte getInterruptMode()
        {
            byte b_Select = 0;
            getParameter("\nDo you want to enable/disable interrupt:\n" +
                        "\t0 -> Disabled\n"+ "\t1 -> Enabled\n",
                        ref b_Select, (byte)0, (byte)1);
            return b_Select;
        }

        /// <summary>
        /// Returns 1 or 2. Entering 0 converts without error but fails the lower bound, so the
        /// prompt repeats.
        /// </summary>
        public static byte getConvertTimeUnit()
        {

            byte b_Select = 0;
            getParameter("\nEnter the timing unit :\n" +
                         "\t1 -> us\n"+
                         "\t2 -> ms\n", 
                         ref b_Select, (byte)1, (byte)2);
            return b_Select;

        }
        /// <summary>
        /// The range 1 to 65535 is checked on an int. For example, "70000" converts without error
        /// but fails the upper bound and is asked for again.
        /// </summary>
        public static int getConvertTimeValue()
        {
            int w_Select = 0;
            getParameter("\nEnter the convert time value: ", ref w_Select, 1, 65535);
            return w_Select;
        }
        /// <summary>
        /// Returns 0 or 1 as the mode index listed in the prompt.
        /// </summary>
        public static byte getAnalogInputMode()
        {
            byte b_Select = 0;
            getParameter("\nEnter the analog input mode\n" +
                        "\t0 -> Single-Ended\n" +
                        "\t1 -> Differential\n", ref b_Select, (byte)0, (byte)1);
            return b_Select;

        }

        /// <summary>
        /// Returns the option index 0 to 3, not the gain factor printed beside it; for example,
        /// choosing gain 10 returns 3.
        /// </summary>
        public static byte getAnalogInputGain(byte channel)
        {
            byte b_Select = 0;
            getParameter("\nEnter the gain for channel " + channel.ToString() + ":\n" +
                        "\t0 -> gain 1\n" +
                        "\t1 -> gain 2\n" +
                        "\t2 -> gain 5\n" +
                        "\t3 -> gain 10\n", ref b_Select, (byte)0, (byte)3);
            return b_Select;
        }

        /// <summary>
        /// The channel number only appears in the prompt text. The returned value is 0 or 1.
        /// </summary>
        public static byte getAnalogInputPolarity(byte channel)
        {
            byte b_Select = 0;
            getParameter("\nEnter the analog input mode for channel " + channel.ToString() + "\n" +
                         "\t0 -> Bipolar\n" +
                         "\t1 -> Unipolar\n",
                         ref b_Select, (byte)0, (byte)1);

            return b_Select;
        }

        /// <summary>
        /// Compares only the upper 16 bits. For example, 0x12345678 is reduced to 0x1234 before the
        /// tests. A value matching none of the four constants gives "Unknown module", and openBoard
        /// prints the low 16 bits separately.
        /// </summary>
        private static string getModule(uint moduleConfiguration)
        {
            moduleConfiguration = ((moduleConfiguration >> 16) & 0xFFFF);
            if(moduleConfiguration == 0x5343)
            {
                return "Incremental counter";
            }
            else if(moduleConfiguration == 0x5349)
            {
                return "SSI";
            }
            else if(moduleConfiguration == 0x4449)
            {
                return "Digital IO";
            }
            else if(moduleConfiguration == 0x4348)
            {
                return "Chronometer";
            }

            return "Unknown module";
        }

        /// <summary>
        /// Builds one character per byte of the uint. Marshal.SizeOf gives 4, so pos runs 3, 2, 1,
        /// 0 and the most significant byte comes first. A zero byte becomes a '\0' character and is
        /// not skipped.
        /// </summary>
        private static string getRevision(uint revision)
        {
            string revisionString = "";

            for (int pos = System.Runtime.InteropServices.Marshal.SizeOf(revision) - 1; pos >= 0; pos--)
                revisionString += Convert.ToChar((revision >> (pos * 8)) & 0xFF);

            return revisionString;
        }

        /// <summary>
        /// Returns true only when a board was opened and its driver version was read. Every failure
        /// in the try block is raised as an exception, its message is printed, and false is
        /// returned. A failed driver-version read therefore also returns false after the board is
        /// already open.
        /// </summary>
        public static bool openBoard(PCI3009_NET.cl_PCI3009 PCI3009)
        {
            byte b_NumberOfBoards;
            uint dw_Version;
            int i_Error;
            byte b_BoardIndex;
            uint dw_Length;
            byte[] par_Identifier;
            uint dw_UINumber;
            uint dw_DeviceNumber;
            uint dw_BusNumber;
            uint dw_BaseAddress0;
            uint dw_BaseAddress1;
            uint dw_BaseAddress2;
            uint dw_BaseAddress3;
            byte b_InterruptLine;
            uint dw_ModuleConfiguration;
            uint dw_Revision;
            int i;

            byte b_Select;
            byte b_Index;
            string par_DevIndentifier;

            //Read the version of the DLL
            // ++++++++++++++++++++++++++++
            try
            {
                b_NumberOfBoards = 0;
                dw_Version = 0;
                i_Error = PCI3009.i_GetDLLVersion(ref dw_Version);
                if (i_Error != 0)
                    throw new Exception("i_PCI3009_GetDLLVersion error " + i_Error);

                // Prints the two 16-bit halves as four hex digits each; for example, 0x00010002
                // prints as 0001-0002.
                Console.WriteLine("\nDLL version: \t\t" + (((dw_Version >> 16) & 0xFFFF).ToString("X4") + "-" + ((dw_Version) & 0xFFFF).ToString("X4")));

                // Get the number of installed boards
                // ++++++++++++++++++++++++++++++++++
                i_Error = PCI3009.i_GetNumberOfBoards(ref b_NumberOfBoards);
                if (i_Error != 0)
                    throw new Exception("i_GetNumberOfBoards error " + i_Error);

                // Besides reporting an empty system, this check guarantees at least one board, so
                // the index bound b_NumberOfBoards - 1 computed later cannot wrap below zero.
                if (b_NumberOfBoards == 0)
                {
                    throw new Exception("No board found!");
                }

                Console.WriteLine("\nNumber of boards = " + (b_NumberOfBoards).ToString());

                // Get all Information of all boards
                // +++++++++++++++++++++++++++++++++
                b_BoardIndex = 0;
                dw_Length = 50;
                // One buffer of dw_Length + 1 = 51 bytes is allocated once and passed to
                // i_GetBoardInformation for every board in the loop.
                par_Identifier = new byte[dw_Length + 1];
                dw_UINumber = 0;
                dw_DeviceNumber = 0;
                dw_BusNumber = 0;
                dw_BaseAddress0 = 0;
                dw_BaseAddress1 = 0;
                dw_BaseAddress2 = 0;
                dw_BaseAddress3 = 0;
                b_InterruptLine = 0;
                dw_ModuleConfiguration = 0;
                dw_Revision = 0;

                // Each pass reads the information of board i. After the loop the user is asked
                // once which board to open, and it is opened.
                for (i = 0; i < b_NumberOfBoards; i++)
                {
                    b_BoardIndex = (byte)i;
                    i_Error = PCI3009.i_GetBoardInformation(b_BoardIndex,
                                                     dw_Length,
                                                     par_Identifier,
                                                     ref dw_UINumber,
                                                     ref dw_DeviceNumber,
                                                     ref dw_BusNumber,
                                                     ref dw_BaseAddress0,
                                                     ref dw_BaseAddress1,
                                                     ref dw_BaseAddress2,
                                                     ref dw_BaseAddress3,
                                                     ref b_InterruptLine,
                                                     ref dw_ModuleConfiguration,
                                                     ref dw_Revision);
                    if (i_Error != 0)
                        throw new Exception("i_GetNumberOfBoards error " + i_Error);

                    Console.WriteLine("\nBoard index:\t\t" + b_BoardIndex);

                    // The entire 51-byte buffer is decoded as ASCII, not just up to a terminator.
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(par_Identifier));

                    Console.WriteLine("Base address 0:\t\t" + "0x" + (dw_BaseAddress0).ToString("X"));
                    Console.WriteLine("Base address 1:\t\t" + "0x" + (dw_BaseAddress1).ToString("X"));
                    Console.WriteLine("Base address 2:\t\t" + "0x" + (dw_BaseAddress2).ToString("X"));
                    Console.WriteLine("Base address 3:\t\t" + "0x" + (dw_BaseAddress3).ToString("X"));

                    Console.WriteLine("UI Number:\t\t" + dw_UINumber);

                    Console.WriteLine("Device Number:\t\t" + dw_DeviceNumber);

                    Console.WriteLine("Bus Number:\t\t" + dw_BusNumber);

                    Console.WriteLine("Interrupt line:\t\t" + b_InterruptLine);

                    // After the module name, the two low bytes of the configuration are printed as
                    // characters, byte 1 first and then byte 0.
                    Console.WriteLine("Module configuration:\t" + getModule(dw_ModuleConfiguration) + 
                                      " version : " + Convert.ToChar((dw_ModuleConfiguration >> 8) & 0xFF) + Convert.ToChar((dw_ModuleConfiguration) & 0xFF));

                    Console.WriteLine("Revision :\t\t" + getRevision(dw_Revision));
                }
                b_Select = 0;

                getParameter("Do you want to open board via Index (0) or via Identifier (1)?\n", ref b_Select, (byte)0, (byte)1);

                if (b_Select == 0)
                {
                    b_Index = 0;
                    // The bound is b_NumberOfBoards - 1. With 3 boards the prompt reads "0 to 2"
                    // and only 0 to 2 are accepted; with 1 board it reads "(0)" and only 0 passes.
                    getParameter("Enter the index of the board (0" + (b_NumberOfBoards > 1 ? " to "+(b_NumberOfBoards-1) : "") + ")\n", ref b_Index, (byte)0, (byte)(b_NumberOfBoards-1));
                    i_Error = PCI3009.i_OpenBoardViaIndex(b_Index);

                    // Error analyse
                    // +++++++++++++
                    if (i_Error != 0)
                        throw new Exception("i_OpenBoardViaIndex error " + i_Error);
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    par_DevIndentifier = Console.ReadLine();
                    // Unlike the index path, the typed identifier is passed on without any range
                    // check, and only the driver's return code decides success.
                    i_Error = PCI3009.i_OpenBoardViaIdentifer(par_DevIndentifier);
                    if (i_Error != 0)
                        throw new Exception("i_OpenBoardViaIdentifer error " + i_Error);
                }

                //Read the version of the device driver
                // ++++++++++++++++++++++++++++
                i_Error = PCI3009.i_GetDeviceDriverVersion(ref dw_Version);
                if (i_Error != 0)
                    throw new Exception("i_PCI3009_GetDeviceDriverVersion error " + i_Error);

                // dw_Version is reused from the DLL version read and printed in the same two-half
                // hex format.
                Console.WriteLine("\nDevice driver version: \t" + (((dw_Version >> 16) & 0xFFFF).ToString("X4") + "-" + ((dw_Version) & 0xFFFF).ToString("X4")));
            }
            catch(Exception e)
            {
                // Only the message is printed, with no newline added. The board may already be
                // open at this point, which is why the caller closes it when false comes back.
                Console.Write(e.Message);
                return false;
            }
            return true;
        }
    }
}
