using System;
using System.Runtime.InteropServices;
using System.Text;
using PCI3009_NET;

namespace Utils
{
    /// <summary>
    /// Static console helpers shared by the PCI3009 samples: range-checked prompts, and listing and
    /// opening a board.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Prompt user for a value
        /// </summary>
        /// <typeparam name="T">The type of the expected value</typeparam>
        /// <param name="displayString">The string to be displayed while prompting to user</param>
        /// <param name="parameter">The read value from user</param>
        /// <param name="low">the lowest value accepted</param>
        /// <param name="high">the greatest value accepted</param>
        public static void getParameter<T>(String displayString, ref T parameter, T low, T high) where T : IComparable
        {
            // Repeats until the value lies in [low, high]. Unparseable text leaves the parameter
            // unchanged and is asked for again.
            bool parsed;
            do
            {
                Console.Write(displayString);
                String userInput = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (userInput == null)
                    throw new System.IO.EndOfStreamException();
                parsed = false;
                try
                {
                    // Convert.ChangeType parses with the current culture. Text that does not
                    // parse, or does not fit T (for example "300" for a byte), throws and is
                    // asked for again.
                    parameter = (T)Convert.ChangeType(userInput, typeof(T));
                    parsed = true;
                }
                catch (Exception)
                {
                    ;
                }

            } while (!parsed || parameter.CompareTo(low) < 0 || parameter.CompareTo(high) > 0);
            return;
        }

        /// <summary>
        /// get the number of channels to read
        /// </summary>
        /// <returns>number of channels to read</returns>
        public static byte getChannelCount()
        {
            // Starting below the range of 1 to 16 means an unparseable first entry prompts again.
            byte channelCount = 0;
            getParameter<byte>("\nEnter the number of channels to read:\n", ref channelCount, 1, 16);
            return channelCount;
        }

        /// <summary>
        /// Enable or disable the global board interrupt
        /// </summary>
        /// <returns>1 to enable interrupt</returns>
        public static byte getInterruptMode()
        {
            // 0 is inside the range, so unparseable input is taken as 0, which is disabled.
            byte interrupt = 0;
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n\t0 -> Disabled\n\t1 -> Enabled\n", ref interrupt, 0, 1);
            return interrupt;
        }

        /// <summary>
        /// get the convert timing unit
        /// </summary>
        /// <returns>the timing unit for the convert time</returns>
        public static byte getConvertTimeUnit()
        {
            // Starting outside 1 to 2 forces the operator to make a valid choice.
            byte convertTimeUnit = 0;
            getParameter<byte>("\nEnter the timing unit :\n\t1 -> us\n\t2 -> ms\n", ref convertTimeUnit, 1, 2);
            return convertTimeUnit;
        }

        /// <summary>
        /// get the convert time value
        /// </summary>
        /// <returns>the convert time</returns>
        public static int getConvertTimeValue()
        {
            int convertTimeValue = 0;
            // Valid values are 1 to 65535, so a valid value fits in an unsigned 16-bit field.
            getParameter<int>("\nEnter the convert time value: ", ref convertTimeValue, 1, ushort.MaxValue);
            return convertTimeValue;
        }

        /// <summary>
        /// get the mode of the channels (differential/single ended)
        /// </summary>
        /// <returns>value of the selected channel mode</returns>  
        public static byte getAnalogInputMode()
        {
            byte analogInputMode = 0;
            getParameter<byte>("\nEnter the analog input mode\n\t0 -> Single-Ended\n\t1 -> Differential\n", ref analogInputMode, 0, 1);
            return analogInputMode;
        }

        /// <summary>
        /// Get the gain value for an input
        /// </summary>
        /// <returns>value of the selected channel gain</returns>
        public static byte getAnalogInputGain(byte channel)
        {
            // Codes 0 to 3 select gains 1, 2, 5 and 10. Unparseable input is taken as code 0.
            byte analogInputGain = 0;
            getParameter<byte>("\nEnter the gain for channel " + channel + ":\n\t0 -> gain 1\n\t1 -> gain 2\n\t2 -> gain 5\n\t3 -> gain 10\n", ref analogInputGain, 0, 3);
            return analogInputGain;
        }

        /// <summary>
        /// get the polarity of an analog input
        /// </summary>
        /// <param name="channel">Number of the analog input channel</param>
        /// <returns>value of the polarity</returns>
        public static byte getAnalogInputPolarity(byte channel)
        {
            byte analogInputPolarity = 0;
            getParameter<byte>("\nEnter the analog input mode for channel " + channel
                        + "\n\t0 -> Bipolar\n\t1 -> Unipolar\n", ref analogInputPolarity, 0, 1);
            return analogInputPolarity;
        }

        /// <summary>
        /// Get the module type
        /// </summary>
        /// <param name="moduleConfiguration">configuration of the module</param>
        /// <returns>String of the module</returns>
        static private String getModule(UInt32 moduleConfiguration)
        {
            // Only the upper 16 bits select the module name. The caller prints the lower two bytes
            // as two version characters.
            moduleConfiguration = ((moduleConfiguration >> 16) & 0xFFFF);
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

        /// <summary>
        /// Get the version revision of the board
        /// </summary> 
        /// <param name="revision">Revision of the board</param>
        /// <returns>String of the revision</returns>
        static private String getRevision(UInt32 revision)
        {
            String stringOfrevision = "";
            // Marshal.SizeOf of a UInt32 is 4, so four characters are built, most significant byte
            // first.
            for (int i = (Marshal.SizeOf(revision) - 1); i >= 0; i--)
            {
                stringOfrevision += Convert.ToChar((byte)((revision >> (i * 8)) & 0xFF));
            }
            return stringOfrevision;
        }


        /// <summary>
        /// Get the number of the board by searching on the bus
        /// </summary>
        /// <param name="PCI3009">The handle to the library</param>
        /// <returns>True at success, False at Fail</returns>
        public static Boolean openBoard(cl_PCI3009 PCI3009)
        {
            // Every failure becomes an exception caught below. It is printed and returned as
            // false, so no exception reaches the caller.
            try
            {
                int i_ReturnCode;
                //
                // DLL and Device Driver Version
                //
                byte ub_NumberOfBoards = 0;
                UInt32 ul_Version = 0;
                i_ReturnCode = PCI3009.i_GetDLLVersion(ref ul_Version);
                if (i_ReturnCode != 0)
                {
                    throw new Exception("i_PCI3009_GetDLLVersion error " + i_ReturnCode);
                }
                // The version prints as two 4-digit hex halves. For example, 0x00010002 shows as
                // "0001-0002".
                Console.WriteLine("\nDLL version: \t\t" + (((ul_Version >> 16) & 0xFFFF).ToString("X4")) + "-" + ((ul_Version & 0xFFFF).ToString("X4")));
                i_ReturnCode = PCI3009.i_GetNumberOfBoards(ref ub_NumberOfBoards);
                if (i_ReturnCode != 0)
                {
                    throw new Exception("i_GetNumberOfBoards error " + i_ReturnCode);
                }
                // Finding no board counts as a failure, so later code can rely on at least one
                // board.
                if (ub_NumberOfBoards == 0)
                {
                    throw new Exception("No board found!");
                }
                Console.WriteLine("\nNumber of boards = " + ub_NumberOfBoards);
                byte ub_BoardIndex = 0;                 // Initalize a value in case of failure
                UInt32 ul_Size = 50;                    // Initalize a value in case of failure
                // The buffer is one byte longer than the size given to the driver. GetString
                // decodes all 51 bytes, trailing zero bytes included.
                byte[] ub_Identifier = new byte[ul_Size + 1];
                UInt32 ul_UiNumber = 0;
                UInt32 ul_BoardDevice = 0;
                UInt32 ul_BoardBus = 0;
                UInt32 ul_BaseAddress0 = 0;
                UInt32 ul_BaseAddress1 = 0;
                UInt32 ul_BaseAddress2 = 0;
                UInt32 ul_BaseAddress3 = 0;
                byte ub_InterruptLine = 0;
                UInt32 ul_ModuleConfiguration = 0;
                UInt32 ul_Revision = 0;
                // The open prompt follows this loop, so the operator opens one board once all are
                // listed.
                for (int i = 0; i < ub_NumberOfBoards; i++)
                {
                    ub_BoardIndex = (byte)i;
                    i_ReturnCode = PCI3009.i_GetBoardInformation(ub_BoardIndex,
                        ul_Size,
                        ub_Identifier,
                        ref ul_UiNumber,
                        ref ul_BoardDevice,
                        ref ul_BoardBus,
                        ref ul_BaseAddress0,
                        ref ul_BaseAddress1,
                        ref ul_BaseAddress2,
                        ref ul_BaseAddress3,
                        ref ub_InterruptLine,
                        ref ul_ModuleConfiguration,
                        ref ul_Revision);
                    if (i_ReturnCode != 0)
                    {
                        throw new Exception("i_GetNumberOfBoards error " + i_ReturnCode);
                    }
                    Console.WriteLine("\nBoard index:\t\t" + ub_BoardIndex);
                    Console.WriteLine("Identifier:\t\t" + Encoding.ASCII.GetString(ub_Identifier));
                    Console.WriteLine("Base address 0:\t\t0x" + ul_BaseAddress0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + ul_BaseAddress1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + ul_BaseAddress2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + ul_BaseAddress3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + ul_UiNumber);
                    Console.WriteLine("Device Number:\t\t" + ul_BoardDevice);
                    Console.WriteLine("Bus Number:\t\t" + ul_BoardBus);
                    Console.WriteLine("Interrupt line:\t\t" + ub_InterruptLine);
                    // Bits 15 to 8 and 7 to 0 are each printed as one character.
                    Console.WriteLine("Module configuration:\t" + getModule(ul_ModuleConfiguration) + " version : " + Convert.ToChar((byte)((ul_ModuleConfiguration >> 8) & 0xFF)) + Convert.ToChar((byte)(ul_ModuleConfiguration & 0xFF)));
                    Console.WriteLine("Revision :\t\t" + getRevision(ul_Revision));
                }
                //
                // Select the board
                //
                byte ub_OpenMethod = 0;
                Utils.getParameter<byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref ub_OpenMethod, 0, 1);
                if (ub_OpenMethod == 0)
                {
                    byte ub_BoardId = 0;
                    // At least one board exists, so the upper bound cannot underflow. With one
                    // board the prompt shows "(0)" and only 0 is accepted.
                    Utils.getParameter<byte>("Enter the index of the board (0" + ((ub_NumberOfBoards > 1) ? " to " + (ub_NumberOfBoards - 1) : "") + ")\n", ref ub_BoardId, 0, (byte)(ub_NumberOfBoards - 1));
                    i_ReturnCode = PCI3009.i_OpenBoardViaIndex(ub_BoardId);
                    if (i_ReturnCode != 0)
                    {
                        throw new Exception("i_OpenBoardViaIndex error " + i_ReturnCode);
                    }
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    String identifier = Console.ReadLine();
                    // The text is passed exactly as typed, and is not trimmed or checked.
                    i_ReturnCode = PCI3009.i_OpenBoardViaIdentifer(identifier);
                    if (i_ReturnCode != 0)
                    {
                        throw new Exception("i_OpenBoardViaIdentifer error " + i_ReturnCode);
                    }
                }

                // Reuses ul_Version, so the DLL version read earlier is overwritten here.
                i_ReturnCode = PCI3009.i_GetDeviceDriverVersion(ref ul_Version);
                if (i_ReturnCode != 0)
                {
                    throw new Exception("i_PCI3009_GetDeviceDriverVersion error " + i_ReturnCode);
                }
                Console.WriteLine("\nDevice driver version: \t" + (((ul_Version >> 16) & 0xFFFF).ToString("X4")) + "-" + ((ul_Version & 0xFFFF).ToString("X4")));
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return false;
            }
            return true;
        }
    }
}
