/*
 * Console helpers for PCI3009 sample programs. `getParameter` reads and range-checks a typed value
 * from the console, and the small `get…` methods each wrap it with one prompt and range.
 * `openBoard` uses the driver in a fixed order: it reads the DLL version, counts the boards,
 * prints details for each board, opens one by index or identifier, then reads the device driver
 * version. A failing step throws, and the catch turns that into a false result. `getModule` and
 * `getRevision` turn packed numbers from the board details into text.
 */
using System;
using PCI3009_NET;
using System.Runtime.InteropServices;


namespace Utils
{
    public class Utils
    {
        /// <summary>
        /// Asks again until parameter lies in [low, high] inclusive. Input that cannot be converted
        /// to T leaves parameter unchanged and is asked for again.
        /// </summary>
        public static void getParameter<T>(string displayString, ref T parameter, T low, T high)
            where T : IComparable
        {
            // Tracks whether this round's line converted, so bad input is asked for again even
            // when the unchanged old value already lies in range.
            bool parsed;
            do //continue as long as the value entered by the user is not in [low, high]
            {
                Console.Write(displayString);
                String lineRead;
                lineRead = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (lineRead == null)
                    throw new System.IO.EndOfStreamException();
                parsed = false;
                try
                {
                    // Out-of-range text also fails here: "300" for a byte throws an overflow
                    // exception, which is swallowed, so the prompt repeats.
                    parameter = (T) Convert.ChangeType(lineRead, typeof(T)); 
                    parsed = true;
                }
                catch (Exception)
                {
                }
            }
            while (!parsed || parameter.CompareTo(low) < 0 || parameter.CompareTo(high) > 0); 
        }  

        public static byte getChannelCount()
        {
            byte channelCount = 0;
            // The result is always 1 to 16, because `getParameter` only returns once the value
            // lies in that range.
            getParameter<byte>("\nEnter the number of channels to read:\n", ref channelCount, 1, 16);
            return channelCount;
        }

        public static byte getInterruptMode()
        {
            byte interruptMode = 0;
            // Only 0 or 1 is accepted, matching the two listed choices.
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n\t0 -> Disabled\n\t1 -> Enabled\n", ref interruptMode, 0, 1);
            return interruptMode;
        }

        public static byte getConvertTimeUnit()
        {
            byte convertTimeUnit = 0;
            // Accepts 1 or 2, one value per listed unit.
            getParameter<byte>("\nEnter the timing unit :\n\t1 -> us\n\t2 -> ms\n", ref convertTimeUnit, 1, 2);
            return convertTimeUnit;
        }

        public static Int32 getConvertTimeValue()
        {
            Int32 convertTimeValue = 0;
            // The range is 1 to 65535 whatever unit was chosen.
            getParameter<Int32>("\nEnter the convert time value: ", ref convertTimeValue, 1, 65535);
            return convertTimeValue;
        }

        public static byte getAnalogInputMode()
        {
            byte analogInputMode = 0;
            getParameter<byte>("\nEnter the analog input mode\n\t0 -> Single-Ended\n\t1 -> Differential\n", ref analogInputMode, 0, 1);
            return analogInputMode;
        }

        public static byte getAnalogInputGain(byte channel)
        {
            byte gain = 0;
            // Only 0 to 3 is accepted, one code for each listed gain.
            getParameter<byte>("\nEnter the gain for channel " + channel.ToString() + ":\n\t0 -> gain 1\n\t1 -> gain 2\n\t2 -> gain 5\n\t3 -> gain 10\n",
                               ref gain, 0, 3);
            return gain;
        }

        public static byte getAnalogInputPolarity(byte channel)
        {
            byte polarity = 0;
            getParameter<byte>("\nEnter the analog input mode for channel " + channel.ToString() + "\n\t0 -> Bipolar\n\t1 -> Unipolar\n",ref polarity, 0, 1);
            return polarity;
        }

        private static string getModule(uint moduleConfiguration)
        {
            // Keeps the upper 16 bits only. For example, 0x12345678 becomes 0x1234. The lower 16
            // bits are printed separately by `openBoard` as the version characters.
            moduleConfiguration = (moduleConfiguration >> 16) & 0xffff;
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

        private static string getRevision(uint revision)
        {
            string revisionString = "";
            // `Marshal.SizeOf` of a uint is 4, so i runs from 3 down to 0. The shift of 24 comes
            // first, so characters appear highest byte first.
            for (int i = Marshal.SizeOf(revision)-1; i >= 0; i--)
            {
                revisionString += Convert.ToChar(((revision >> (i * 8)) & 0xff));
            }
            return revisionString;
        }

        public static bool openBoard(cl_PCI3009 PCI3009)
        {
            byte numberOfBoards;
            System.UInt32 version;

            int err;
            try
            {
                numberOfBoards = 0;

                version = 0;
                err = PCI3009.i_GetDLLVersion(ref version);
                if (err != 0)
                    throw new Exception("i_PCI3009_GetDLLVersion error " + err.ToString());
                // The upper and lower 16-bit halves each print as four hex digits, so 0x00010002
                // shows as "0001-0002".
                Console.WriteLine("\nDLL version: \t\t" + ((version >> 16) & 0xffff).ToString("X4") + "-" + (version & 0xffff).ToString("X4"));
                // `numberOfBoards` is a byte, so the loop below and the index prompt work within 0
                // to 255.
                err = PCI3009.i_GetNumberOfBoards(ref numberOfBoards);
                if (err != 0)
                    throw new Exception("i_GetNumberOfBoards error " + err.ToString());
                if (numberOfBoards == 0)
                    throw new Exception("No board found!");
                Console.WriteLine("\nNumber of boards = " + numberOfBoards.ToString());

                byte boardIndex = 0;
                UInt32 identifierSize = 50;
                // The array holds one byte more than the size given to the driver.
                // `ASCII.GetString` prints the whole array, so unused zero bytes are printed too.
                byte[] identifier = new byte[identifierSize + 1];
                UInt32 uiNumber = 0;
                UInt32 byteAddressingCount = 0;
                UInt32 busNumber = 0;
                UInt32 baseAdddress0 = 0;
                UInt32 baseAdddress1 = 0;
                UInt32 baseAdddress2 = 0;
                UInt32 baseAdddress3 = 0;
                byte interruptLine = 0;
                UInt32 moduleConfiguration = 0;
                UInt32 revision = 0;

                // The same variables are reused for each board and overwritten on every call. One
                // failing board aborts the whole open.
                for (int i = 0; i < numberOfBoards; i++)
                {
                    boardIndex = (byte)i;
                    err = PCI3009.i_GetBoardInformation(boardIndex, identifierSize, identifier, ref uiNumber, ref byteAddressingCount, ref busNumber, ref baseAdddress0, ref baseAdddress1, ref baseAdddress2, ref baseAdddress3, ref interruptLine, ref moduleConfiguration, ref revision);
                    if (err != 0)
                        throw new Exception("i_GetBoardInformation error " + err.ToString());

                    Console.WriteLine("\nBoard index:\t\t" + boardIndex.ToString());
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(identifier));
                    Console.WriteLine("Base address 0:\t\t0x" + baseAdddress0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + baseAdddress1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + baseAdddress2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + baseAdddress3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + uiNumber.ToString());
                    Console.WriteLine("Device Number:\t\t" + byteAddressingCount);
                    Console.WriteLine("Bus Number:\t\t" + busNumber.ToString());
                    Console.WriteLine("Interrupt line:\t\t" + interruptLine);
                    // Bits 8 to 15 and bits 0 to 7 are each printed as one character after the
                    // module name.
                    Console.WriteLine("Module configuration:\t" + getModule(moduleConfiguration) + " version : " + Convert.ToChar(((moduleConfiguration >> 8) & 0xff)) + Convert.ToChar((moduleConfiguration & 0xff)));
                    Console.WriteLine("Revision :\t\t" + getRevision(revision));
                }
                byte option = 0;
                // The choice decides which open call is used. Any other value is asked for again.
                getParameter<byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref option, 0, 1);

                if (option == 0)
                {
                    byte deviceIndex = 0;
                    // Since zero boards was rejected above, `numberOfBoards - 1` cannot wrap. With
                    // 3 boards the prompt reads "0 to 2" and accepts 0 to 2. With 1 board it shows
                    // just "0".
                    getParameter<byte>("Enter the index of the board (0" + ((numberOfBoards > 1) ? " to " + (numberOfBoards - 1).ToString() : "") + ")\n", ref deviceIndex, 0, (byte)(numberOfBoards - 1));

                    err = PCI3009.i_OpenBoardViaIndex(deviceIndex);
                    if (err != 0)
                        throw new Exception("i_OpenBoardViaIndex error " + err.ToString());
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    string lineRead;
                    lineRead = Console.ReadLine();
                    // The whole line is passed on as typed, with no check here.
                    err = PCI3009.i_OpenBoardViaIdentifer(lineRead); 
                    if (err != 0)
                        throw new Exception("i_OpenBoardViaIdentifer error " + err.ToString());
                }
                // Reuses `version`, and runs only after a successful open, since an earlier
                // failure has already thrown.
                err = PCI3009.i_GetDeviceDriverVersion(ref version);
                if (err != 0)
                    throw new Exception("i_PCI3009_GetDeviceDriverVersion error " + err.ToString());                  
                Console.WriteLine("\nDevice driver version: \t" + ((version >> 16) & 0xffff).ToString("X4") + "-" + (version & 0xffff).ToString("X4"));
            }
            catch (Exception e)
            {
                // Only the message is printed, without a newline. On false, `Main` closes the
                // board itself, because the failure may have come after the open.
                Console.Write(e.Message);
                return (false);
            }
            return true;
        }
    }
}
