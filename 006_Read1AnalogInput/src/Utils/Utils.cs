/*
 * Console helpers for a PCI-3009 example program. getParameter is a generic prompt that only
 * accepts values within a range, and the typed getters build on it. openBoard reads the driver
 * library version and counts the boards, then prints each board's details using the two private
 * decoders. It then opens one board, by index or by identifier, and prints the device driver
 * version. Any nonzero driver return code inside openBoard becomes an exception, which is printed
 * there and turned into a false return.
 */
using System;
using System.Text;
using PCI3009_NET;

namespace Utils
{
    public class Utils
    {
        /// <summary>
        /// Asks repeatedly until the value lies in [low, high], both ends included. If the text
        /// cannot be converted, the exception is swallowed, the previous value stays and the
        /// question is asked again.
        /// </summary>
        public static void getParameter<T>(string displayString, ref T parameter, T low, T high)
            where T : System.IComparable
        {
            // Parsing success is tracked apart from the range test. A failed conversion leaves
            // parameter at its old value, which may already lie in range, so without this flag a
            // bad entry could end the loop.
            bool parsed;
            do
            {
                Console.Write(displayString);
                // The do-while always asks at least once, so the zero start values in the getters
                // below are never returned without input.
                string stringValue = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (stringValue == null)
                    throw new System.IO.EndOfStreamException();
                parsed = false;
                try
                {
                    // Convert.ChangeType throws on empty, non-numeric or out-of-type text, for
                    // example "300" for a byte. That case keeps the old value and asks again.
                    parameter = (T)Convert.ChangeType(stringValue, typeof(T));
                    parsed = true;
                }
                catch (Exception)
                {
                }
            }
            while (!parsed || !(((parameter).CompareTo(low) >= 0) && ((parameter).CompareTo(high) <= 0)));
        }

        public static byte getChannelCount()
        {
            byte channelCount = 0;
            // Accepts 1 to 16 channels. The starting value of 0 is below that range.
            getParameter<byte>("\nEnter the number of channels to read:\n", ref channelCount, 1, 16);
            return (channelCount);
        }

        public static byte getInterruptMode()
        {
            byte interruptMode = 0;
            // Returns only 0 (disabled) or 1 (enabled).
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n\t0 -> Disabled\n\t1 -> Enabled\n", ref interruptMode, 0, 1);
            return (interruptMode);
        }

        public static byte getConvertTimeUnit()
        {
            byte convertTimeUnit = 0;
            // Returns only 1 or 2, as listed in the prompt.
            getParameter<byte>("\nEnter the timing unit :\n\t1 -> us\n\t2 -> ms\n", ref convertTimeUnit, 1, 2);
            return (convertTimeUnit);
        }

        public static int getConvertTimeValue()
        {
            int intervalTimeValue = 0;
            // Accepts 1 to 65535. The value is counted in the unit chosen by getConvertTimeUnit.
            getParameter<int>("\nEnter the convert time value: ", ref intervalTimeValue, 1, 65535);
            return (intervalTimeValue);
        }

        public static byte getAnalogInputMode()
        {
            byte mode = 0;
            getParameter<byte>("\nEnter the analog input mode\n\t0 -> Single-Ended\n\t1 -> Differential\n", ref mode, 0, 1);
            return (mode);
        }

        public static byte getAnalogInputGain(byte channel)
        {
            byte gain = 0;
            // The returned code is 0 to 3, not the gain factor itself: for example, entering 2
            // means gain 5.
            getParameter<byte>("\nEnter the gain for channel " + channel.ToString() + ":\n\t0 -> gain 1\n\t1 -> gain 2\n\t2 -> gain 5\n\t3 -> gain 10\n", ref gain, 0, 3);
            return (gain);
        }

        public static byte getAnalogInputPolarity(byte channel)
        {
            byte polarity = 0;
            getParameter<byte>("\nEnter the analog input mode for channel " + channel.ToString() + "\n\t0 -> Bipolar\n\t1 -> Unipolar\n", ref polarity, 0, 1);
            return (polarity);
        }

        /// <summary>
        /// Only the upper 16 bits pick the module name. The lower 16 bits are printed separately by
        /// openBoard as two characters.
        /// </summary>
        private static string getModule(UInt32 moduleConfiguration)
        {

            // Example: 0x4449xxxx shifts down to 0x4449 and matches the "Digital IO" case. Any
            // code not listed falls through to the default case.
            moduleConfiguration = (moduleConfiguration >> 16) & 0xFFFF;
            switch (moduleConfiguration)
            {
                case 0x5343:
                    return "Incremental counter";
                case 0x5349:
                    return "SSI";
                case 0x4449:
                    return "Digital IO";
                case 0x4348:
                    return "Chronometer";
                default:
                    return "Unknown module";
            }
        }
        private static string getRevision(UInt32 revision)
        {

            string revisionString = "";
            // Marshal.SizeOf of a UInt32 is 4, so i runs from 3 down to 0 and the most significant
            // byte comes first. For example, bytes 0x41, 0x42, 0x43, 0x44 give "ABCD". Zero bytes
            // become NUL characters and are not trimmed.
            for (int i = (System.Runtime.InteropServices.Marshal.SizeOf(revision) - 1); i >= 0; i--)
            {
                revisionString += Convert.ToChar((byte)((revision >> (i * 8)) & 0xFF));
            }
            return (revisionString);
        }
        public static bool openBoard(cl_PCI3009 PCI3009)
        {
            Int32 i32_RetVal;
            byte u8_Nbrofboard;
            UInt32 u32_DLLVersion;
            try
            {
                u8_Nbrofboard = 0;
                // DLL version
                u32_DLLVersion = 0;
                i32_RetVal = PCI3009.i_GetDLLVersion(ref u32_DLLVersion);
                if (i32_RetVal != 0)
                {
                    throw new Exception("i_PCI3009_GetDLLVersion error " + i32_RetVal.ToString());
                }
                // The version is split into two 16-bit halves, each printed as four hex digits.
                // For example, 0x00020013 prints as 0002-0013.
                Console.WriteLine("\nDLL version: \t\t" + ((u32_DLLVersion >> 16) & 0xFFFF).ToString("X4") + "-" + (u32_DLLVersion & 0xFFFF).ToString("X4"));
                // Number of device available
                i32_RetVal = PCI3009.i_GetNumberOfBoards(ref u8_Nbrofboard);
                if (i32_RetVal != 0)
                {
                    throw new Exception("i_GetNumberOfBoards error " + i32_RetVal.ToString());
                }

                // At least one device has to be available
                if (u8_Nbrofboard == 0)
                {
                    throw new Exception("No board found!");
                }
                Console.WriteLine("\nNumber of boards = " + u8_Nbrofboard.ToString());

                //Get board information
                byte u8_Index;
                byte u8_InformationType;
                UInt32 u32_UINumber;
                UInt32 u32_DeviceNumber;
                UInt32 u32_BusNumber;
                UInt32 u32_MemBase0;
                UInt32 u32_MemBase1;
                UInt32 u32_MemBase2;
                UInt32 u32_MemBase3;
                byte u8_InterruptLine;
                UInt32 u32_ModuleConfiguration;
                UInt32 u32_Revision;

                u8_Index = 0;
                // The same value sizes the identifier buffer (50 + 1 = 51 bytes) and is passed
                // with it to i_GetBoardInformation.
                u8_InformationType = 50;
                byte[] u8_Identifier = new byte[u8_InformationType + 1];
                u32_UINumber = 0;
                u32_DeviceNumber = 0;
                u32_BusNumber = 0;
                u32_MemBase0 = 0;
                u32_MemBase1 = 0;
                u32_MemBase2 = 0;
                u32_MemBase3 = 0;
                u8_InterruptLine = 0;
                u32_ModuleConfiguration = 0;
                u32_Revision = 0;

                // All out variables and the identifier buffer are reused for every board.
                // GetString prints the whole 51-byte buffer, including any zero bytes left in it.
                for (int i = 0; i < u8_Nbrofboard; i++)
                {
                    u8_Index = (byte)i;
                    i32_RetVal = PCI3009.i_GetBoardInformation(u8_Index, u8_InformationType, u8_Identifier, ref u32_UINumber, ref u32_DeviceNumber, ref u32_BusNumber, ref u32_MemBase0, ref u32_MemBase1, ref u32_MemBase2, ref u32_MemBase3, ref u8_InterruptLine, ref u32_ModuleConfiguration, ref u32_Revision);
                    if (i32_RetVal != 0)
                    {
                        throw new Exception("i_GetNumberOfBoards error " + i32_RetVal.ToString());
                    }
                    Console.WriteLine("\nBoard index:\t\t" + u8_Index.ToString());
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(u8_Identifier));
                    Console.WriteLine("Base address 0:\t\t0x" + u32_MemBase0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + u32_MemBase1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + u32_MemBase2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + u32_MemBase3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + u32_UINumber.ToString());
                    Console.WriteLine("Device Number:\t\t" + u32_DeviceNumber.ToString());
                    Console.WriteLine("Bus Number:\t\t" + u32_BusNumber.ToString());
                    Console.WriteLine("Interrupt line:\t\t" + u8_InterruptLine.ToString());
                    // The lowest two bytes of the module configuration are printed as two
                    // characters after the module name.
                    Console.WriteLine("Module configuration:\t" + getModule(u32_ModuleConfiguration) + " version : " + Convert.ToChar((u32_ModuleConfiguration >> 8) & 0xFF) + Convert.ToChar(u32_ModuleConfiguration & 0xFF));
                    Console.WriteLine("Revision :\t\t" + getRevision(u32_Revision));
                }
                byte openType = 0;
                getParameter<byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref openType, 0, 1);
                if (openType == 0)
                {
                    byte u8_BoardIndex = 0;
                    // u8_Nbrofboard is at least 1 here, so the upper bound of count - 1 cannot
                    // wrap around. With 3 boards the prompt reads "(0 to 2)"; with one board it
                    // reads "(0)" and only 0 is accepted.
                    getParameter<byte>("Enter the index of the board (0" + ((u8_Nbrofboard > 1) ? (" to " + (u8_Nbrofboard - 1)) : "") + ")\n", ref u8_BoardIndex, 0, (byte)(u8_Nbrofboard - 1));
                    i32_RetVal = PCI3009.i_OpenBoardViaIndex(u8_BoardIndex);
                    if (i32_RetVal != 0)
                    {
                        throw new Exception("i_OpenBoardViaIndex error " + i32_RetVal.ToString());
                    }
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    // The identifier is read as raw text with no range or format check. Whether it
                    // matches a board is left to i_OpenBoardViaIdentifer.
                    string identifier = Console.ReadLine();
                    i32_RetVal = PCI3009.i_OpenBoardViaIdentifer(identifier);
                    if (i32_RetVal != 0)
                    {
                        throw new Exception("i_OpenBoardViaIdentifer error " + i32_RetVal.ToString());
                    }
                }
                // u32_DLLVersion is reused to hold the device driver version, which is printed in
                // the same two-half hex format.
                i32_RetVal = PCI3009.i_GetDeviceDriverVersion(ref u32_DLLVersion);
                if (i32_RetVal != 0)
                {
                    throw new Exception("i_PCI3009_GetDeviceDriverVersion error " + i32_RetVal.ToString());
                }
                Console.WriteLine("\nDevice driver version: \t" + ((u32_DLLVersion >> 16) & 0xFFFF).ToString("X4") + "-" + (u32_DLLVersion & 0xFFFF).ToString("X4"));
            }
            catch (Exception e)
            {
                // Any exception ends up here, including EndOfStreamException from getParameter. If
                // the open succeeded but the version query failed, the board is still open when
                // false is returned, so the caller has to close it.
                Console.Write(e.Message);
                return false;
            }
            return true;
        }
    }
}
