/*
 * Console helpers shared by the sample: a generic prompt loop that re-asks until typed text
 * converts to the requested type and lies within bounds, thin wrappers that call it with fixed
 * prompts and ranges, and openBoard, which lists the PCI3009 boards and opens one. openBoard works
 * in a fixed order: DLL version, board count, information for each board, open by index or by
 * identifier, then device driver version. Inside openBoard, a nonzero status or the end of input
 * becomes an exception, which is printed and turned into a false result. getModule and getRevision
 * only format fields returned by i_GetBoardInformation.
 */
using System;
using System.Runtime.InteropServices;
using PCI3009_NET;

namespace Utils
{
    public class Utils
    {
        /// <summary>
        /// Prompts until the value lies in [low, high], both ends inclusive. If text does not
        /// convert, including an out-of-range byte such as "300", the exception is swallowed,
        /// parameter keeps its previous value and the prompt is shown again.
        /// </summary>
        public static void getParameter<T>(String displayString, ref T parameter, T low, T high) where T : IComparable
        {

            bool parsed;
            do
            {
                Console.Write(displayString);
                String stdin = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (stdin == null)
                    throw new System.IO.EndOfStreamException();
                // Reset on each pass, so a value that parsed earlier but was out of range cannot
                // count as parsed when the next entry fails to convert.
                parsed = false;
                try
                {
                    // Try convert the string value in the type of the parameter
                    parameter = (T)Convert.ChangeType(stdin, typeof(T));
                    // parsed becomes true only after a successful conversion, so failed text
                    // re-prompts without its value being compared. The bounds then use T's own
                    // CompareTo: for a byte prompt with high 7, an entry of 8 compares greater and
                    // the prompt is shown again.
                    parsed = true;
                }
                catch (Exception)
                {
                    // Ignore exception
                }
            } while (!parsed || parameter.CompareTo(low) < 0 || parameter.CompareTo(high) > 0);
        }

        public static byte getChannelCount()
        {
            byte ch_count = 0;
            // Because the range is 1 to 16, 0 is never returned.
            getParameter<byte>("\nEnter the number of channels to read:\n", ref ch_count, 1, 16);
            return ch_count;
        }

        public static byte getInterruptMode()
        {
            byte mode = 0;
            getParameter<byte>("\nDo you want to enable/disable interrupt:\n\t0 -> Disabled\n\t1 -> Enabled\n", ref mode, 0, 1);
            return mode;
        }

        public static byte getConvertTimeUnit()
        {
            byte timing = 0;
            // Only 1 or 2 is accepted, matching the two listed units.
            getParameter<byte>("\nEnter the timing unit :\n\t1 -> us\n\t2 -> ms\n", ref timing, 1, 2);
            return timing;
        }

        public static int getConvertTimeValue()
        {
            int value = 0;
            // T is int here, so text such as 70000 converts but fails the 65535 upper bound and is
            // asked for again.
            getParameter<int>("\nEnter the convert time value: ", ref value, 1, 65535);
            return value;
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
            // Returns the menu code 0 to 3, not the gain factor itself.
            getParameter<byte>("\nEnter the gain for channel " + channel + ":\n\t0 -> gain 1\n\t1 -> gain 2\n\t2 -> gain 5\n\t3 -> gain 10\n", ref gain, 0, 3);
            return gain;
        }

        public static byte getAnalogInputPolarity(byte channel)
        {
            byte polarity = 0;
            getParameter<byte>("\nEnter the analog input mode for channel " + channel + "\n\t0 -> Bipolar\n\t1 -> Unipolar\n", ref polarity, 0, 1);

            return polarity;
        }

        static String getModule(uint moduleConfiguration)
        {
            // Keeps only bits 16 to 31 of the configuration. openBoard prints the lower 16 bits
            // separately as two version characters.
            moduleConfiguration = (moduleConfiguration >> 16) & 0xFFFF;
            if (moduleConfiguration == 0x5343)
                return "Incremental counter";
            else if (moduleConfiguration == 0x5349)
                return "SSI";
            else if (moduleConfiguration == 0x4449)
                return "Digital IO";
            else if (moduleConfiguration == 0x4348)
                return "Chronometer";
            else return "Unknown module";
        }

        static String getRevision(uint revision)
        {
            String versionString = "";

            // Marshal.SizeOf of a uint is 4, so i runs from 3 down to 0 and shifts by 24, 16, 8
            // and 0, taking the highest byte first. Each byte becomes one character, so 0x31323334
            // yields "1234".
            for (Int32 i = (Marshal.SizeOf(revision) - 1); i >= 0; i--)
                versionString += Convert.ToChar((byte)(revision >> (i * 8)));
            return versionString;
        }
        public static Boolean openBoard(cl_PCI3009 PCI3009)
        {
            byte count;
            UInt32 dwVersion;
            Int32 status;
            byte boardIndex;
            UInt32 bufferLength;
            byte[] identifier;
            UInt32 pcibusnr, devicenr, uinr, basead0, basead1, basead2, basead3;
            byte intline;
            UInt32 conf, revision;
            try
            {
                count = 0;
                dwVersion = 0;
                status = PCI3009.i_GetDLLVersion(ref dwVersion);
                if (status != 0)
                    throw new Exception("i_PCI3009_GetDLLVersion error " + status);
                // Prints the upper and lower 16 bits as two four-digit hex groups; for example,
                // 0x00020010 prints 0002-0010.
                Console.WriteLine("\nDLL version: \t\t" + ((dwVersion >> 16) & 0xFFFF).ToString("X4") + "-" + (dwVersion & 0xFFFF).ToString("X4"));

                status = PCI3009.i_GetNumberOfBoards(ref count);
                if (status != 0)
                    throw new Exception("i_GetNumberOfBoards error " + status);
                // This check also ensures that count - 1 in the index prompt cannot wrap to 255.
                if (count == 0)
                    throw new Exception("No board found!");
                Console.WriteLine("\nNumber of boards = " + count);

                boardIndex = 0;
                bufferLength = 50;
                // The array holds bufferLength + 1 bytes, and the whole array, trailing bytes
                // included, is decoded when printed.
                identifier = new byte[bufferLength + 1];
                uinr = 0;
                devicenr = 0;
                pcibusnr = 0;
                basead0 = 0;
                basead1 = 0;
                basead2 = 0;
                basead3 = 0;
                intline = 0;
                conf = 0;
                revision = 0;

                for (Int32 j = 0; j < count; j++)
                {
                    // The cast cannot lose bits because count is itself a byte.
                    boardIndex = (byte)j;
                    status = PCI3009.i_GetBoardInformation(boardIndex, bufferLength, identifier, ref uinr, ref devicenr, ref pcibusnr, ref basead0, ref basead1, ref basead2, ref basead3, ref intline, ref conf, ref revision);
                    if (status != 0)
                        throw new Exception("i_GetNumberOfBoards error " + status);

                    Console.WriteLine("\nBoard index:\t\t" + boardIndex);
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(identifier));
                    Console.WriteLine("Base address 0:\t\t0x" + basead0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + basead1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + basead2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + basead3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + uinr);
                    Console.WriteLine("Device Number:\t\t" + devicenr);
                    Console.WriteLine("Bus Number:\t\t" + pcibusnr);
                    Console.WriteLine("Interrupt line:\t\t" + intline);
                    // Bits 8 to 15 and 0 to 7 of conf are printed as two characters after the
                    // module name.
                    Console.WriteLine("Module configuration:\t" + getModule(conf) + " version : " + Convert.ToChar((byte)(conf >> 8)) + Convert.ToChar((byte)conf));
                    Console.WriteLine("Revision :\t\t" + getRevision(revision));
                }
                byte boardAccess = 0;
                Utils.getParameter<byte>("Do you want to open board via Index (0) or via Identifier (1)?\n", ref boardAccess, 0, 1);
                if (boardAccess == 0)
                {
                    byte index = 0;
                    // The prompt and the upper bound follow count: with 3 boards it shows (0 to 2)
                    // and accepts 0 to 2, while with one board it shows (0) and accepts only 0.
                    Utils.getParameter<byte>("Enter the index of the board (0" + ((count > 1) ? " to " + (count - 1) : "") + ")\n", ref index, 0, (byte)(count - 1));
                    status = PCI3009.i_OpenBoardViaIndex(index);
                    if (status != 0)
                        throw new Exception("i_OpenBoardViaIndex error " + status);
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");
                    String stdin = Console.ReadLine();
                    // The typed identifier is passed exactly as entered.
                    status = PCI3009.i_OpenBoardViaIdentifer(stdin);
                    if (status != 0)
                        throw new Exception("i_OpenBoardViaIdentifer error " + status);
                }

                // dwVersion is reused here to hold the driver version once a board is open.
                status = PCI3009.i_GetDeviceDriverVersion(ref dwVersion);
                if (status != 0)
                    throw new Exception("i_PCI3009_GetDeviceDriverVersion error " + status);
                Console.WriteLine("\nDevice driver version: \t" + ((dwVersion >> 16) & 0xFFFF).ToString("X4") + "-" + (dwVersion & 0xFFFF).ToString("X4"));
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                // Any failure, including one after the board was opened, gives false. Main then
                // calls i_CloseBoard before returning.
                return false;
            }
            return true;
        }
    }
}
