/*
 * Provides console helpers for the board samples: a generic range-checked prompt, small wrappers
 * that use it for particular settings, formatting of module and revision codes, and the board
 * discovery and open sequence. openBoard reads the DLL version, counts the boards, prints each
 * board's information, opens one chosen by index or identifier and then reads the driver version.
 * A nonzero return at any of these steps stops the sequence and makes openBoard return false. The
 * numeric prompts in this class all go through getParameter, which loops until the input converts
 * and lies in range.
 */
using System;
using System.Text;
using PCI3009_NET;

namespace Utils
{
    public class Utils
    {
        #region Methods to read an parameter

        /// <summary>
        /// Re-prompts until the parsed value lies within [low, high] inclusive. Text that fails to
        /// convert leaves parameter unchanged and is asked for again.
        /// </summary>
        public static void getParameter<T>(String displayString, ref T parameter, T low, T high) where T: IComparable
        {
            bool parsed;
            do
            {
                Console.Write(displayString);
                string parameterStr = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (parameterStr == null)
                    throw new System.IO.EndOfStreamException();
                // Reset on each pass so that a value left over from an earlier pass is not
                // accepted. Because || short-circuits, the range checks run only after a
                // successful parse.
                parsed = false;

                // Convert.ChangeType throws for byte input such as "256" or "-1", so parsed stays
                // false and the prompt repeats. An input of "7" with the range 0 to 7 converts and
                // ends the loop.
                try
                {
                    parameter = (T)Convert.ChangeType(parameterStr, typeof(T));
                    parsed = true;
                }
                catch (Exception) { }
            }
            while (!parsed || parameter.CompareTo(low) < 0 || parameter.CompareTo(high) > 0);
        }

        public static byte getChannelCount()
        {
            byte ret = 0;
            // Inputs outside 1 to 16 are asked for again.
            getParameter("\nEnter the number of channels to read:\n", ref ret, (byte)1, (byte)16);
            return ret;
        }

        public static byte getInterruptMode()
        {
            byte ret = 0;
            getParameter("\nDo you want to enable/disable interrupt:\n\t0 -> Disabled\n\t1 -> Enabled\n", ref ret, (byte)0, (byte)1);
            return ret;
        }
        
        public static byte getConvertTimeUnit()
        {
            byte ret = 0;

            getParameter("\nEnter the timing unit :\n\t1 -> us\n\t2 -> ms\n", ref ret, (byte)1, (byte)2);
            return ret;
        }

        public static int getConvertTimeValue()
        {
            int ret = 0;

            // T is inferred as int here, so the byte and UInt16 bounds widen and accepted values
            // run from 1 to 65535.
            getParameter("\nEnter the convert time value: ", ref ret, (byte)1, (UInt16.MaxValue));
            return ret;
        }

        public static byte getAnalogInputMode()
        {
            byte ret = 0;

            getParameter("\nEnter the analog input mode\n\t0 -> Single-Ended\n\t1 -> Differential\n", ref ret, (byte)0, (byte)1);

            return ret;
        }

        public static byte getAnalogInputGain(byte channel)
        {
            byte ret = 0;

            getParameter("\nEnter the gain for channel " + channel + ":\n\t0 -> gain 1\n\t1 -> gain 2\n\t2 -> gain 5\n\t3 -> gain 10\n", ref ret, (byte)0, (byte)3);
            return ret;
        }

        public static byte getAnalogInputPolarity(byte channel)
        {
            byte ret = 0;
            getParameter("\nEnter the analog input mode for channel " + channel + "\n\t0 -> Bipolar\n\t1 -> Unipolar\n", ref ret, (byte)0, (byte)1);
            return ret;
        }

        #endregion

        #region Methods to display board information

        /// <summary>
        /// Keeps only the top 16 bits of the configuration word, so 0x12345678 becomes 0x1234, and
        /// maps four known codes to a name. Any other code gives "Unknown module". openBoard prints
        /// the low 16 bits separately.
        /// </summary>
        private static string getModule(uint moduleConfiguration)
        {
            moduleConfiguration = (moduleConfiguration >> 16) & 0xffff;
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

        /// <summary>
        /// Turns each byte of the 32-bit value into one character, most significant byte first.
        /// SizeOf gives 4 for a uint, so i runs 3, 2, 1, 0 and the shifts are 24, 16, 8 and 0 bits.
        /// Zero bytes are appended as characters too, so the result always has four characters.
        /// </summary>
        private static string getRevision(uint revision)
        {
            string ret = "";

            int asciiSize = System.Runtime.InteropServices.Marshal.SizeOf(revision);
            for(int i = asciiSize-1 ; i >= 0 ; --i)
            {
                ret += System.Convert.ToChar((revision >> (i * 8))  & 0xFF);
            }

            return ret;
        }

        #endregion

        #region Open Board

        /// <summary>
        /// Returns true only when every step from the DLL version read to the driver version read
        /// succeeds. On any exception it prints the message and returns false, which can happen
        /// after a board has already been opened.
        /// </summary>
        public static bool openBoard(cl_PCI3009 PCI3009)
        {
            byte nbBoard = 0;
            uint version = 0;

            try
            {
                // Read the dll version
                int ret = PCI3009.i_GetDLLVersion(ref version);
                if (ret != 0)
                { 
                    throw new System.Exception("i_PCI3009_GetDLLVersion error " + ret);
                }

                // Prints the high and low 16 bits as four hex digits each; for example, 0x00010002
                // prints as 0001-0002.
                Console.WriteLine("\nDLL version: \t\t" + ((version >> 16) & 0xffff).ToString("X4") + "-" + (version & 0xffff).ToString("X4"));            

                /*aPCI3009GetNumberOfBoards récupération du nombre de boards connectées*/
                ret = PCI3009.i_GetNumberOfBoards(ref nbBoard);

                if(ret != 0)
                {
                    throw new System.Exception("i_GetNumberOfBoards error " + ret);
                }

                // Guarantees that nbBoard is at least 1 before nbBoard - 1 is used as the upper
                // index bound below.
                if(nbBoard == 0)
                {
                    throw new System.Exception("No board found!");
                }

                Console.WriteLine("\nNumber of boards = " + nbBoard);

                byte boardIndex = 0;
                uint identifierSize = 50;
                // One byte beyond identifierSize is allocated; trailing unused bytes are still
                // decoded and printed by the ASCII conversion below.
                byte[] boardID = new byte[identifierSize + 1];
                uint UI_Nr = 0;
                uint device_Nr = 0;
                uint bus_Nr = 0;
                uint baseAddr0 = 0;
                uint baseAddr1 = 0;
                uint baseAddr2 = 0;
                uint baseAddr3 = 0;
                byte interruptLine = 0;
                uint moduleConfig = 0;
                uint revision = 0;
            /*Récupération de la configuration des boards*/
                for (int i = 0; i < nbBoard; i++)
                {
                    // The same output variables are reused for every board and are overwritten by
                    // each i_GetBoardInformation call.
                    boardIndex = (byte)i;
                    ret = PCI3009.i_GetBoardInformation(  boardIndex
                                                        , identifierSize
                                                        , boardID
                                                        , ref UI_Nr
                                                        , ref device_Nr
                                                        , ref bus_Nr
                                                        , ref baseAddr0
                                                        , ref baseAddr1
                                                        , ref baseAddr2
                                                        , ref baseAddr3
                                                        , ref interruptLine
                                                        , ref moduleConfig
                                                        , ref revision);

                    if (ret != 0)
                    {
                        throw new System.Exception("i_GetNumberOfBoards error " + ret);
                    }

                    Console.WriteLine("\nBoard index:\t\t" + boardIndex);
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(boardID));
                    Console.WriteLine("Base address 0:\t\t0x" + baseAddr0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + baseAddr1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + baseAddr2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + baseAddr3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + UI_Nr);
                    Console.WriteLine("Device Number:\t\t" + device_Nr);
                    Console.WriteLine("Bus Number:\t\t" + bus_Nr);
                    Console.WriteLine("Interrupt line:\t\t" + interruptLine);
                    // The low 16 bits of moduleConfig are printed as two characters, bits 8 to 15
                    // first and then bits 0 to 7.
                    Console.WriteLine("Module configuration:\t" + getModule(moduleConfig) + " version : " + System.Convert.ToChar((moduleConfig >> 8) & 0xff) + System.Convert.ToChar(moduleConfig & 0xff));
                    Console.WriteLine("Revision :\t\t" + getRevision(revision));
                }
                /*Open via Index or Identifier*/
                byte openMode = 0;
                getParameter("Do you want to open board via Index (0) or via Identifier (1)?\n", ref openMode, (byte)0, (byte)1);
                if (openMode == 0)
                {
                    byte index = 0;
                    // With one board the prompt reads (0) and the range is 0 to 0; with three
                    // boards it reads (0 to 2) and the range is 0 to 2.
                    getParameter("Enter the index of the board (0" +(nbBoard > 1? " to " + (nbBoard - 1) : "")+ ")\n", ref index, (byte)0, (byte)(nbBoard - 1));

                    /*récupérer l'index de la carte à ouvrir*/
                    ret = PCI3009.i_OpenBoardViaIndex(index);

                    if (ret != 0)
                    {
                        throw new System.Exception("i_OpenBoardViaIndex error " + ret);
                    }
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    // The identifier text is passed to the driver unchanged, without the range
                    // check used on the index path.
                    string boardIdentifier = Console.ReadLine();

                    ret = PCI3009.i_OpenBoardViaIdentifer(boardIdentifier);

                    if (ret != 0)
                    {
                        throw new System.Exception("i_OpenBoardViaIdentifer error " + ret);
                    }
                }

                /*Lecture de la version du driver*/
                ret = PCI3009.i_GetDeviceDriverVersion(ref version);
                // version is reused for the driver version and printed in the same high-low hex
                // format as the DLL version.
                if(ret != 0)
                {
                    throw new System.Exception("i_PCI3009_GetDeviceDriverVersion error " + ret);
                }
                Console.WriteLine("\nDevice driver version: \t"+((version >> 16) & 0xffff).ToString("X4") + "-" + (version & 0xffff).ToString("X4"));
            }
            catch (System.Exception ex)
            {
                // The end-of-input exception from getParameter also lands here, so running out of
                // input makes openBoard return false instead of throwing.
                Console.Write(ex.Message);
                return false;
            }

            return true;
        }

        #endregion
    }
}
