using System;
using System.Runtime.InteropServices;
using PCI3009_NET;

namespace Utils
{
    /// <summary>
    /// Static console helpers for reading bounded parameters and for listing and opening a board
    /// through a cl_PCI3009 instance.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Ask the user to enter a parameter and check its validity (low - high)
        /// </summary>
        /// <param name="displayString">String asking for the parameter</param>
        /// <param name="parameter">Parameter to read</param>
        /// <param name="low">Low bound</param>
        /// <param name="high">High bound</param>
        public static void getParameter<T>(string displayString, ref T parameter, T low, T high) where T : IComparable
        {
            bool parsed;
            do
            {
                System.Console.Write(displayString);
                string input = System.Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (input == null)
                    throw new System.IO.EndOfStreamException();
                parsed = false;
                try
                {
                    // For byte, a number such as 300 overflows and is ignored like any other
                    // conversion failure.
                    parameter = (T)Convert.ChangeType(input, typeof(T));
                    parsed = true;
                }
                catch (Exception) { }

            } while (!parsed || parameter.CompareTo(low) < 0 || parameter.CompareTo(high) > 0);
        }

        public static byte getChannelCount()
        {
            // Starts at 0, below the low bound of 1, so unparsable input always prompts again.
            byte cnt = 0;
            getParameter<byte>("\nEnter the number of channels to read:\n", ref cnt, 1, 16);
            return cnt;
        }

        public static byte getInterruptMode()
        {
            // Starts at 0, which is inside 0..1, so unparsable input returns 0 (disabled).
            byte mode = 0;
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n\t0 -> Disabled\n\t1 -> Enabled\n", ref mode, 0, 1);
            return mode;
        }

        public static byte getConvertTimeUnit()
        {
            byte unit = 0;
            // The (byte) casts only print the digits 1 and 2; they do not change what the prompt
            // accepts.
            getParameter<byte>("\nEnter the timing unit :\n\t1 -> us\n\t2 -> ms\n", ref unit, 1, 2);
            return unit;
        }
        public static int getConvertTimeValue()
        {
            int time = 0;
            // Accepts 1..65535, the range of an unsigned 16-bit value, even though it is read as
            // int.
            getParameter<int>("\nEnter the convert time value: ", ref time, 1, 65535);
            return time;
        }

        public static byte getAnalogInputMode()
        {
            byte mode = 0;
            getParameter<byte>("\nEnter the analog input mode\n\t0 -> Single-Ended\n\t1 -> Differential\n", ref mode, 0, 1);
            return mode;
        }

        public static byte getAnalogInputGain(byte channel)
        {
            byte gain = 0;
            getParameter<byte>("\nEnter the gain for channel "+channel+":\n\t0 -> gain 1\n\t1 -> gain 2\n\t2 -> gain 5\n\t3 -> gain 10\n", ref gain, 0, 3);
            return gain;
        }

        public static byte getAnalogInputPolarity(byte channel)
        {
            byte polarity = 0;
            getParameter<byte>("\nEnter the analog input mode for channel "+channel+"\n\t0 -> Bipolar\n\t1 -> Unipolar\n", ref polarity, 0, 1);
            return polarity;
        }

        /// <summary>
        /// Only the upper 16 bits of the configuration word identify the module type. Example:
        /// 0x53490000 &gt;&gt; 16 gives 0x5349, which prints "SSI". The lower 16 bits are printed
        /// separately by the caller as two characters.
        /// </summary>
        private static String getModule(UInt32 moduleConfiguration)
        {
            moduleConfiguration = (moduleConfiguration >> 16) & 0xffff;
            if (moduleConfiguration == 0x5343) return "Incremental counter";
            if (moduleConfiguration == 0x5349) return "SSI";
            if (moduleConfiguration == 0x4449) return "Digital IO";
            if (moduleConfiguration == 0x4348) return "Chronometer";
            return "Unknown module";
        }

        /// <summary>
        /// Prints each byte of the 32-bit value as a character, most significant byte first.
        /// Marshal.SizeOf of a UInt32 is 4, so i runs from 3 down to 0.
        /// </summary>
        private static String getRevision(UInt32 revision)
        {
            String str = "";
            for (int i = Marshal.SizeOf(revision) - 1; i >= 0; i--)
            {
                str += Convert.ToChar((revision >> (i * 8) & 0xff));
            }
            return str;
        }

        /// <summary>
        /// Lists board information, then opens a board by index or by identifier and prints the
        /// driver version. Every SDK call returns 0 on success, and any non-zero code becomes an
        /// exception. The method reports failure by printing the message and returning false, and
        /// it never throws. true means the open call and the version query both returned 0.
        /// </summary>
        public static Boolean openBoard(cl_PCI3009 PCI3009)
        {
            try
            {
                byte n_board = 0;
                UInt32 dll_version = 0;

                int ret = PCI3009.i_GetDLLVersion(ref dll_version);

                if (ret != 0)
                {
                    throw new Exception("i_PCI3009_GetDLLVersion error " + ret);
                }

                // The version is split into two 16-bit halves, each printed as four hex digits.
                // Example: 0x00010002 prints "0001-0002".
                System.Console.WriteLine("\nDLL version: \t\t" + ((dll_version >> 16) & 0xFFFF).ToString("X4") + "-" + (dll_version & 0xFFFF).ToString("X4"));

                ret = PCI3009.i_GetNumberOfBoards(ref n_board);

                if (ret != 0)
                {
                    throw new Exception("i_GetNumberOfBoards error " + ret);
                }

                // Stops here when no board is present, so n_board - 1 in the index prompt below is
                // at least 0.
                if (n_board == 0)
                {
                    throw new Exception("No board found!");
                }

                System.Console.WriteLine("\nNumber of boards = " + n_board);

                byte boardIndex = 0;                               // Board index (0 to total number of PCI-3009 boards - 1)                                        
                uint identifierLength = 50;                        // Length of identifier chaine
                // One byte is added beyond identifierLength to leave room for a terminating byte in
                // the identifier buffer.
                byte[] identifier = new byte[(identifierLength + 1)]; // Identifier of the card 
                uint ui_Number = 0;                                // Logical UI number of the corresponding board (To be defined by user, Default number is 0)
                uint device_Number = 0;                            // The device (slot) number, to be read at board reset (hardware setting)
                uint bus_Number = 0;                               // The bus number the board is on
                uint base_address_0 = 0, base_address_1 = 0, base_address_2 = 0, base_address_3 = 0; // Board base addresses
                byte interrupt_line = 0;                           // Interrupt line used by the board
                uint moduleConfiguration = 0;                  // Module configuration
                uint revision = 0;                             // Revision of the card
                int index;
                
                // Each pass queries board b and prints its data. Then the user is asked once which
                // board to open.
                for (index = 0; index < n_board; index++)
                {
                    boardIndex = (byte)index;
                    // Retrieves information on selected board
                    ret = PCI3009.i_GetBoardInformation(
                        boardIndex, identifierLength, identifier,
                        ref ui_Number, ref device_Number, ref bus_Number,
                        ref base_address_0, ref base_address_1, ref base_address_2, ref base_address_3,
                        ref interrupt_line, ref moduleConfiguration, ref revision);

                    if (ret != 0)
                    {
                        throw new Exception("i_GetNumberOfBoards error " + ret);
                    }

                    // Display board informations
                    System.Console.WriteLine("\nBoard index:\t\t" + boardIndex);                      // Board index (0 to total number of PCI-3009 boards - 1)
                    System.Console.WriteLine("Identifier:\t\t" +
                        System.Text.Encoding.ASCII.GetString(identifier));
                    System.Console.WriteLine("Base address 0:\t\t0x" + base_address_0.ToString("X"));
                    System.Console.WriteLine("Base address 1:\t\t0x" + base_address_1.ToString("X"));
                    System.Console.WriteLine("Base address 2:\t\t0x" + base_address_2.ToString("X"));
                    System.Console.WriteLine("Base address 3:\t\t0x" + base_address_3.ToString("X"));
                    System.Console.WriteLine("UI Number:\t\t" + ui_Number);                 // Logical UI number of the corresponding board (To be defined by user, Default number is 0)
                    System.Console.WriteLine("Device Number:\t\t" + device_Number);               // The device (slot) number, to be read at board reset (hardware setting)
                    System.Console.WriteLine("Bus Number:\t\t" + bus_Number);                  // The bus number the board is on
                    System.Console.WriteLine("Interrupt line:\t\t" + interrupt_line);
                    System.Console.WriteLine("Module configuration:\t"
                        + getModule(moduleConfiguration) + " version : "
                        + (Convert.ToChar((moduleConfiguration >> 8) & 0xff) + "" + Convert.ToChar(moduleConfiguration & 0xff)));
                    System.Console.WriteLine("Revision :\t\t" + getRevision(revision));
                }
                byte method = 0;
                getParameter<byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref method, 0, 1);

                if (method == 0)
                { //Open Index
                    byte index_board = 0;
                    // The upper bound is n_board - 1, so only existing indexes are accepted.
                    // With one board the prompt shows just "(0".
                    getParameter<byte>("Enter the index of the board (0" + (n_board > 1 ? " to " + (n_board - 1) : "") + ")\n", ref index_board, 0, (byte)(n_board - 1));
                    // Enable the board
                    ret = PCI3009.i_OpenBoardViaIndex(index_board);
                    if (ret != 0)
                    {
                        throw new Exception("i_OpenBoardViaIndex error " + ret);
                    }
                }
                else
                {
                    System.Console.WriteLine("Enter the identifier of the board:\n");
                    string identifier_board = System.Console.ReadLine();
                    // Enable the board
                    ret = PCI3009.i_OpenBoardViaIdentifer(identifier_board);
                    if (ret != 0)
                    {
                        throw new Exception("i_OpenBoardViaIdentifer error " + ret);
                    }
                }

                // dll_version is reused here to hold the device driver version. This call is
                // made only after a board has been opened.
                ret = PCI3009.i_GetDeviceDriverVersion(ref dll_version);

                if (ret != 0)
                {
                    throw new Exception("i_PCI3009_GetDeviceDriverVersion error " + ret);
                }

                System.Console.WriteLine("\nDevice driver version: \t" + ((dll_version >> 16) & 0xFFFF).ToString("X4") + "-" + (dll_version & 0xFFFF).ToString("X4"));
            }
            catch (Exception e)
            {
                System.Console.Write(e.Message);
                return false;
            }
            return true;
        }

    }
}
