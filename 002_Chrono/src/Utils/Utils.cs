using System;
using PCI3009_NET;
using System.Text;

namespace Utils
{
    /// <summary>
    /// class Utils
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Ask the user to enter parameter.
        /// </summary>
        public static void getParameter<T>(string displayString, ref T parameter, T low, T high)
            where T : IComparable
        {
            // Loops until the value lies within [low, high] inclusive. Input that fails conversion
            // leaves the parameter at its previous value and is asked for again.
            bool parsed;
            do
            {
                Console.Write(displayString);
                String input = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (input == null)
                    throw new System.IO.EndOfStreamException();
                parsed = false;
                try
                {
                    // Convert.ChangeType uses the current culture and throws on empty, non-numeric
                    // or overflowing input, for example "300" for a byte. The catch swallows these
                    // failures so the loop asks again.
                    parameter = (T)Convert.ChangeType(input, typeof(T));
                    parsed = true;
                }
                catch(Exception)
                { }
            } while (!parsed || (parameter.CompareTo(low) < 0) || (parameter.CompareTo(high) > 0));
        }


        /// <summary>
        /// Ask the user to enter the number of channel.
        /// </summary>
        public static byte getChannelCount()
        {
            byte selectNbOfChannel = 0;
            getParameter<byte>("\nEnter the number of channels to read:\n", ref selectNbOfChannel, 1, 16);
            return selectNbOfChannel;
        }

        /// <summary>
        /// Ask the user to enable/disable interrupt.
        /// </summary>
        public static byte getInterruptMode()
        {
            byte selectEnableInterrupt = 0;
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n\t0 -> Disabled\n\t1 -> Enabled\n", ref selectEnableInterrupt, 0, 1);
            return selectEnableInterrupt;
        }

        /// <summary>
        /// Ask the user to enter the convert time unit (us or ms).
        /// </summary>
        public static byte getConvertTimeUnit()
        {
            byte b_TimingUnit = 0;
            getParameter<byte>("\nEnter the timing unit :\n\t1 -> us\n\t2 -> ms\n", ref b_TimingUnit, 1, 2);
            return b_TimingUnit;
        }

        /// <summary>
        /// Ask the user to enter the convert time value.
        /// </summary>
        public static int getConvertTimeValue()
        {
            int convertTime = 0;
            getParameter<int>("\nEnter the convert time value: ", ref convertTime, 1, 65535);
            return convertTime;            
        }

        /// <summary>
        /// Ask the user to enter the analog input mode (Single-Ended or Differential).
        /// </summary>
        public static byte getAnalogInputMode()
        {
            byte selectInputMode = 0;
            getParameter<byte>("\nEnter the analog input mode\n\t0 -> Single-Ended\n\t1 -> Differential\n", ref selectInputMode, 0, 1);
            return selectInputMode;
        }

        /// <summary>
        /// Ask the user to enter the analog input gain.
        /// </summary>
        public static byte getAnalogInputGain(byte channel)
        {
            byte gain = 0;
            getParameter<byte>("\nEnter the gain for channel " + channel + ":\n\t0 -> gain 1\n\t1 -> gain 2\n\t2 -> gain 5\n\t3 -> gain 10\n", ref gain, 0, 3);
            return gain;
        }

        /// <summary>
        /// Ask the user to enter the analog input mode for the specified channel (Bipolar or Unipolar).
        /// </summary>
        public static byte getAnalogInputPolarity(byte channel)
        {
            byte mode = 0;
            getParameter<byte>("\nEnter the analog input mode for channel " + channel + "\n\t0 -> Bipolar\n\t1 -> Unipolar\n", ref mode, 0, 1);
            return mode;
        }

        /// <summary>
        /// getModule
        /// </summary>
        private static String getModule(UInt32 moduleConfiguration)
        {
            // Only the upper 16 bits name the module type, as two ASCII characters. The lower 16
            // bits hold the version characters that openBoard prints separately.
            moduleConfiguration = (moduleConfiguration >> 16) & 0xFFFF;
            const UInt32 COUNTER_MODULE = 0x5343;
            const UInt32 SSI_MODULE = 0x5349;
            const UInt32 DIGIO_MODULE = 0x4449;
            const UInt32 CHRONO_MODULE = 0x4348;

            // Any code not listed here falls through to "Unknown module" rather than failing.
            if (moduleConfiguration == COUNTER_MODULE)
            {
                return "Incremental counter";
            }

            if (moduleConfiguration == SSI_MODULE)
            {
                return "SSI";
            }

            if (moduleConfiguration == DIGIO_MODULE)
            {
                return "Digital IO";
            }

            if (moduleConfiguration == CHRONO_MODULE)
            {
                return "Chronometer";
            }

            return "Unknown module";
        }

        /// <summary>
        /// getRevision
        /// </summary>
        private static String getRevision(UInt32 revision)
        {
            String revisionString = "";

            // SizeOf of a UInt32 is 4, so the loop reads bytes 3 down to 0 and prints the most
            // significant byte first. For example, 0x41424344 becomes "ABCD". Every byte becomes a
            // character, including zero bytes.
            for (int i = System.Runtime.InteropServices.Marshal.SizeOf(revision) - 1; i >= 0; --i)
            {
                revisionString += Convert.ToChar((revision >> (i * 8)) & 0xFF);
            }

            return revisionString;
        }

        /// <summary>
        /// This function displays the version of the DLL library.
        /// Search PCI3009 board and ask if the user want to open the board via the index or the identifier.
        /// </summary>
        public static Boolean openBoard(cl_PCI3009 PCI3009)
        {
            Int32 iReturnValue;
            Byte b_NumberOfBoards;
            UInt32 DLLVersion;

            // Local parameter:
            //=================
            // Get Device.Identifer
            Byte b_BoardIndex;
            UInt32 Size;
            Byte[] Identifier;
            UInt32 UI_Number;
            UInt32 DeviceNbr;
            UInt32 BusNbr;
            UInt32 BaseAdress0;
            UInt32 BaseAdress1;
            UInt32 BaseAdress2;
            UInt32 BaseAdress3;
            Byte InterruptLine;
            UInt32 ModuleConfiguration;
            UInt32 Revision;

            // Local parameter:
            //=================
            Byte b_OpenMethod;
            Byte b_SelectIndex;
            String s_SelectIdentifier;

            try
            {
                // Get the DLL version.
                //=====================
                b_NumberOfBoards = 0;
                DLLVersion = 0;
                iReturnValue = PCI3009.i_GetDLLVersion(ref DLLVersion);
                if (iReturnValue != 0)
                {
                    throw new System.Exception("i_PCI3009_GetDLLVersion error " + iReturnValue);
                }

                // The high and low 16-bit halves are each printed as four hex digits. For example,
                // 0x00010203 is shown as "0001-0203".
                Console.WriteLine("\nDLL version: \t\t" + ((DLLVersion >> 16) & 0xFFFF).ToString("X4") + "-" + (DLLVersion & 0xFFFF).ToString("X4"));

                // Search the board(s).
                //=====================
                iReturnValue = PCI3009.i_GetNumberOfBoards(ref b_NumberOfBoards);
                if (iReturnValue != 0)
                {
                    throw new System.Exception("i_GetNumberOfBoards error " + iReturnValue);
                }

                // Verify if any board is found, if not exit.
                if (b_NumberOfBoards == 0)
                {
                    // Throwing here lands in the catch below, so the caller sees false and nothing
                    // further is opened.
                    throw new System.Exception("No board found!");
                }

                Console.WriteLine("\nNumber of boards = " + b_NumberOfBoards);

                // Get the board configuration and display it.
                //============================================
                b_BoardIndex = 0;
                // The buffer is one byte larger than the Size given to the driver, which leaves
                // room after the longest identifier the driver may write.
                Size = 50;
                Identifier = new Byte[Size + 1];
                UI_Number = 0;
                DeviceNbr = 0;
                BusNbr = 0;
                BaseAdress0 = 0;
                BaseAdress1 = 0;
                BaseAdress2 = 0;
                BaseAdress3 = 0;
                InterruptLine = 0;
                ModuleConfiguration = 0;
                Revision = 0;

                // Each pass queries board i. After the loop the user opens one board, and the
                // driver version is read.
                for (Int32 i = 0; i < b_NumberOfBoards; i++)
                {
                    b_BoardIndex = (Byte)i;
                    iReturnValue = PCI3009.i_GetBoardInformation(b_BoardIndex,
                                                                Size,
                                                                Identifier,
                                                                ref UI_Number,
                                                                ref DeviceNbr,
                                                                ref BusNbr,
                                                                ref BaseAdress0,
                                                                ref BaseAdress1,
                                                                ref BaseAdress2,
                                                                ref BaseAdress3,
                                                                ref InterruptLine,
                                                                ref ModuleConfiguration,
                                                                ref Revision);

                    if (iReturnValue != 0)
                    {
                        throw new System.Exception("i_GetNumberOfBoards error " + iReturnValue);
                    }

                    Console.WriteLine("\nBoard index:\t\t" + b_BoardIndex);
                    // The whole buffer is decoded, so any unused bytes after the identifier are
                    // part of the printed string.
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(Identifier));
                    Console.WriteLine("Base address 0:\t\t0x" + BaseAdress0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + BaseAdress1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + BaseAdress2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + BaseAdress3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + UI_Number);
                    Console.WriteLine("Device Number:\t\t" + DeviceNbr);
                    Console.WriteLine("Bus Number:\t\t" + BusNbr);
                    Console.WriteLine("Interrupt line:\t\t" + InterruptLine);
                    // The lower two bytes of ModuleConfiguration are printed as two ASCII version
                    // characters, high byte first.
                    Console.WriteLine("Module configuration:\t" + getModule(ModuleConfiguration) + " version : " + Convert.ToChar((ModuleConfiguration >> 8) & 0xFF) + Convert.ToChar(ModuleConfiguration & 0xFF));
                    Console.WriteLine("Revision :\t\t" + getRevision(Revision));
                }
                // Open the board.
                //================
                b_OpenMethod = 0;
                getParameter<Byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref b_OpenMethod, 0, 1);
                if (b_OpenMethod == 0)
                {
                    b_SelectIndex = 0;
                    // The upper bound b_NumberOfBoards - 1 is never negative here, because
                    // zero boards was rejected above.
                    getParameter<Byte>("Enter the index of the board (0" + ((b_NumberOfBoards > 1) ? " to " + (b_NumberOfBoards - 1) : "") + ")\n", ref b_SelectIndex, 0, (Byte)(b_NumberOfBoards - 1));
                    // Open board in function of the index
                    //==============
                    iReturnValue = PCI3009.i_OpenBoardViaIndex(b_SelectIndex);
                    if (iReturnValue != 0)
                    {
                        throw new System.Exception("i_OpenBoardViaIndex error " + iReturnValue);
                    }
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    // Open board in function of the identifier
                    //==============
                    s_SelectIdentifier = Console.ReadLine();
                    iReturnValue = PCI3009.i_OpenBoardViaIdentifer(s_SelectIdentifier);
                    if (iReturnValue != 0)
                    {
                        throw new System.Exception("i_OpenBoardViaIdentifer error " + iReturnValue);
                    }
                }
                // Get the device driver version.
                //===============================
                iReturnValue = PCI3009.i_GetDeviceDriverVersion(ref DLLVersion);
                if (iReturnValue != 0)
                {
                    throw new System.Exception("i_PCI3009_GetDeviceDriverVersion error " + iReturnValue);
                }

                Console.WriteLine("\nDevice driver version: \t" + ((DLLVersion >> 16) & 0xFFFF).ToString("X4") + "-" + (DLLVersion & 0xFFFF).ToString("X4"));
            }
            catch (System.Exception ex)
            {
                // Every failure in this method is reported only through the message and a false
                // return. It is never rethrown to the caller.
                Console.Write(ex.Message);
                return false;
            }

            return true;
        }
    }
}
