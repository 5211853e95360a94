/*
 * Console helpers for the PCI-3009 samples. A generic prompt loop parses a typed value and keeps
 * asking until it lies in a closed range, and small wrappers use it for channel count, interrupt
 * mode, timing, input mode, gain and polarity. openBoard reads the DLL version, counts the boards,
 * prints each board's information, asks whether to open by index or by identifier, opens the board
 * and then reads the device driver version, in that order. Every failure inside openBoard, whether
 * a nonzero driver code or an exception from the prompts, ends as a printed message and a false
 * return.
 */
using PCI3009_NET;
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace Utils
{
    public class Utils
    {
        /// <summary>
        /// Get parameter from std input
        /// </summary>
        public static void getParameter<T>(
            string displayString,
            ref T parameter,
            T low,
            T high)
            where T : IComparable
        {
            //Asking parameter to user, checking parameters if in interval ([low, high]) and parsing parameters
            bool parsed;
            // The loop ends only when the text converted to T and the result lies in [low, high];
            // the || short-circuits, so CompareTo is not reached after a failed parse.
            do
            {
                Console.Write(displayString);

                string tmp = Console.ReadLine();
                // At the end of the input nothing more can be asked.
                if (tmp == null)
                    throw new System.IO.EndOfStreamException();
                parsed = false;
                try
                {
                    // Convert.ChangeType throws for text that is not a number of type T and, for
                    // byte, for numbers outside 0..255, so an entry like 300 is caught below
                    // rather than wrapped.
                    parameter = (T) Convert.ChangeType(tmp, typeof(T));
                    parsed = true;
                }
                catch (Exception)
                {
                    // In a do-while, continue jumps to the condition, where an unparsable entry
                    // makes the prompt show again.
                    continue;
                }
            } while (!parsed || (parameter.CompareTo(low) < 0) || (parameter.CompareTo(high) > 0));
        }

        /// <summary>
        /// Get count of channel to read/manage
        /// </summary>
        public static byte getChannelCount()
        {
            byte channel = 0;
            // The (byte) casts make low and high the same type as channel, so T is inferred as
            // byte and CompareTo compares bytes; accepted entries are 1 to 16.
            getParameter("\nEnter the number of channels to read:\n", ref channel, (byte)1, (byte)16);
            return channel;
        }

        /// <summary>
        /// Get interrupt mode
        /// </summary>
        public static byte getInterruptMode()
        {
            byte interrupt = 0;
            // The prompt shows the enum values, but the accepted range 0..1 is written literally,
            // so the two must be kept in step if the enum changes.
            getParameter(
                "\nDo you want to enable/disable interrupt:\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_IRQ_MODE.PCI3009_IRQ_DISABLE + " -> Disabled\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_IRQ_MODE.PCI3009_IRQ_ENABLE + " -> Enabled\n",
                ref interrupt, (byte)0, (byte)1);
            return interrupt;
        }

        /// <summary>
        /// Get convert time unit
        /// </summary>
        public static byte getConvertTimeUnit()
        {
            byte unit = 0;
            // Accepts only 1 and 2; the prompt lists the microsecond and millisecond enum values
            // as the choices.
            getParameter(
                "\nEnter the timing unit :\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_TIMER_UNIT.PCI3009_TUNIT_US + " -> us\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_TIMER_UNIT.PCI3009_TUNIT_MS + " -> ms\n",
                ref unit, (byte)1, (byte)2);
            return unit;
        }

        /// <summary>
        /// Get convert time value
        /// </summary>
        public static int getConvertTimeValue()
        {
            int value = 0;
            // T is int here because the literals 1 and 65535 are int, so any whole number from 1
            // to 65535 is accepted.
            getParameter("\nEnter the convert time value: ", ref value, 1, 65535);
            return value;
        }

        /// <summary>
        /// Get analog input mode
        /// </summary>
        public static byte getAnalogInputMode()
        {
            byte mode = 0;
            getParameter(
                "\nEnter the analog input mode\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_AI_MODE.PCI3009_AI_SINGLE_ENDED + " -> Single-Ended\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_AI_MODE.PCI3009_AI_DIFFERENTIAL + " -> Differential\n",
                ref mode, (byte)0, (byte)1);
            return mode;
        }

        /// <summary>
        /// Get analog input gain for channel
        /// </summary>
        public static byte getAnalogInputGain(
            byte channel)
        {
            byte gain = 0;
            // Accepts 0 to 3, one entry for each of the four gains listed, so typing the factor 10
            // is refused since only 0..3 pass.
            getParameter(
                "\nEnter the gain for channel " + channel + ":\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_AI_GAIN.PCI3009_AI_GAIN_1 + " -> gain 1\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_AI_GAIN.PCI3009_AI_GAIN_2 + " -> gain 2\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_AI_GAIN.PCI3009_AI_GAIN_5 + " -> gain 5\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_AI_GAIN.PCI3009_AI_GAIN_10 + " -> gain 10\n",
                ref gain, (byte)0, (byte)3);
            return gain;
        }

        /// <summary>
        /// Get analog input mode of channel
        /// </summary>
        public static byte getAnalogInputPolarity(
            byte channel)
        {
            byte polarity = 0;
            getParameter(
                "\nEnter the analog input mode for channel " + channel + "\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_AI_POLARITY.PCI3009_AI_POLARITY_BIPOLAR + " -> Bipolar\n" +
                "\t" + (byte)CL_Common.ED_PCI3009_AI_POLARITY.PCI3009_AI_POLARITY_UNIPOLAR + " -> Unipolar\n",
                ref polarity, (byte)0, (byte)1);
            return polarity;
        }

        /// <summary>
        /// module id (translate with right format)
        /// </summary>
        private static string getModule(
            uint moduleConfiguration)
        {
            // Keeps the upper 16 bits of the configuration word; for example 0x53430000 plus any
            // lower bits becomes 0x5343 and maps to Incremental counter. The lower 16 bits are
            // printed separately by openBoard as two version characters.
            moduleConfiguration = (moduleConfiguration >> 16) & 0xffff;
            switch (moduleConfiguration)
            {
                case 0x5343: // 'SC'
                    return "Incremental counter";
                case 0x5349: // 'SI'
                    return "SSI";
                case 0x4449: // 'DI'
                    return "Digital IO";
                case 0x4348: // 'CH'
                    return "Chronometer";
            }

            return "Unknown module";
        }

        /// <summary>
        /// revision (translate with right format)
        /// </summary>
        private static string getRevision(uint revision)
        {
            string rev = "";
            // Marshal.SizeOf of a uint is 4, so i runs 3, 2, 1, 0 and the bytes are taken from
            // most to least significant: 0x11223344 yields the characters for 0x11, 0x22, 0x33 and
            // 0x44 in that order.
            for (int i = Marshal.SizeOf(revision) - 1; i >= 0; i--)
            {
                rev += Convert.ToChar(((revision >> i * 8)) & 0xff);
            }

            return rev;
        }

        /// <summary>
        /// Open board via index (main board) function
        /// </summary>
        public static bool openBoard(cl_PCI3009 PCI3009)
        {
            try
            {
                byte numberOfBoard = 0;
                uint dllVersion = 0;
                int error = 0;

                // get dll version
                error = PCI3009.i_GetDLLVersion(ref dllVersion);
                if (error != 0)
                {
                    throw new Exception("i_PCI3009_GetDLLVersion error " + error);
                }
                // The upper and lower 16 bits are printed as two four-digit hex groups, so
                // 0x00010002 prints as 0001-0002.
                Console.WriteLine("\nDLL version: \t\t" + ((dllVersion >> 16) & 0xffff).ToString("X4") + "-" + (dllVersion & 0xffff).ToString("X4"));

                // get number of boards
                error = PCI3009.i_GetNumberOfBoards(ref numberOfBoard);
                if (error != 0)
                {
                    throw new Exception("i_GetNumberOfBoards error " + error);
                }
                // Throwing here also keeps numberOfBoard - 1, used below as the top index, from
                // wrapping to 255.
                if (numberOfBoard == 0)
                {
                    throw new Exception("No board found!");
                }
                Console.WriteLine("\nNumber of boards = " + numberOfBoard);

                // get board information
                byte BoardIndex = 0;
                uint MaxNumberOfIdentifierChar = 50;
                // One byte more than the maximum given to the driver; the same array is passed for
                // every board in the loop and decoded as ASCII for printing.
                byte[] Identifier = new byte[MaxNumberOfIdentifierChar + 1];
                uint UiNumber = 0;
                uint DeviceNumber = 0;
                uint BusNumber = 0;
                uint BaseAddress0 = 0;
                uint BaseAddress1 = 0;
                uint BaseAddress2 = 0;
                uint BaseAddress3 = 0;
                byte InterruptLine = 0;
                uint ModuleConfiguration = 0;
                uint Revision = 0;
                for (int index = 0; index < numberOfBoard; index++)
                {
                    BoardIndex = (byte)index;
                    error = PCI3009.i_GetBoardInformation(
                        BoardIndex,
                        MaxNumberOfIdentifierChar,
                        Identifier,
                        ref UiNumber,
                        ref DeviceNumber,
                        ref BusNumber,
                        ref BaseAddress0,
                        ref BaseAddress1,
                        ref BaseAddress2,
                        ref BaseAddress3,
                        ref InterruptLine,
                        ref ModuleConfiguration,
                        ref Revision);
                    if (error != 0)
                    {
                        throw new Exception("i_GetNumberOfBoards error " + error);
                    }

                    Console.WriteLine("\nBoard index:\t\t" + BoardIndex);
                    Console.WriteLine("Identifier:\t\t" + System.Text.Encoding.ASCII.GetString(Identifier));
                    Console.WriteLine("Base address 0:\t\t0x" + BaseAddress0.ToString("X"));
                    Console.WriteLine("Base address 1:\t\t0x" + BaseAddress1.ToString("X"));
                    Console.WriteLine("Base address 2:\t\t0x" + BaseAddress2.ToString("X"));
                    Console.WriteLine("Base address 3:\t\t0x" + BaseAddress3.ToString("X"));
                    Console.WriteLine("UI Number:\t\t" + UiNumber);
                    Console.WriteLine("Device Number:\t\t" + DeviceNumber);
                    Console.WriteLine("Bus Number:\t\t" + BusNumber);
                    Console.WriteLine("Interrupt line:\t\t" + InterruptLine);
                    // Bits 16 to 31 choose the module text in getModule, and bits 8 to 15 and 0 to
                    // 7 each become one character of the version.
                    Console.WriteLine("Module configuration:\t" + getModule(ModuleConfiguration) + " version : " + Convert.ToChar(((ModuleConfiguration >> 8) & 0xff)) + Convert.ToChar((ModuleConfiguration & 0xff)));
                    Console.WriteLine("Revision :\t\t" + getRevision(Revision));
                }
                // open via index or via identifier
                byte boardOpenType = 0;
                // An end of input here throws EndOfStreamException from getParameter, which the
                // catch below turns into a false return.
                getParameter(
                    "Do you want to open board via Index (" + (byte)CL_Common.ED_PCI3009_OPEN_TYPE.PCI3009_OPEN_BOARD_INDEX + ") or via Identifier (" + (byte)CL_Common.ED_PCI3009_OPEN_TYPE.PCI3009_OPEN_BOARD_ID + ")?\n",
                    ref boardOpenType,
                    (byte)0,
                    (byte)1);

                if (boardOpenType ==(byte) CL_Common.ED_PCI3009_OPEN_TYPE.PCI3009_OPEN_BOARD_INDEX)
                {
                    byte index = 0;
                    // With 1 board the prompt reads (0) and only 0 is accepted; with 3 boards it
                    // reads (0 to 2) and the range is 0..2.
                    getParameter(
                        "Enter the index of the board (0" + ((numberOfBoard > 1) ? " to " + (numberOfBoard - 1) : "") + ")\n",
                        ref index,
                        (byte)0,
                        (byte)(numberOfBoard - 1));
                    error = PCI3009.i_OpenBoardViaIndex(index);
                    if (error != 0)
                    {
                        throw new Exception("i_OpenBoardViaIndex error " + error);
                    }
                }
                else
                {
                    Console.WriteLine("Enter the identifier of the board:\n");

                    // The identifier line is passed to the driver as typed, without the range
                    // check used for the index.
                    string identifier = Console.ReadLine();
                    error = PCI3009.i_OpenBoardViaIdentifer(identifier);
                    if (error != 0)
                    {
                        throw new Exception("i_OpenBoardViaIdentifer error " + error);
                    }
                }

                // get device driver version
                error = PCI3009.i_GetDeviceDriverVersion(ref dllVersion);
                if (error != 0)
                {
                    throw new Exception("i_PCI3009_GetDeviceDriverVersion error " + error);
                }
                // dllVersion is reused to receive the device driver version, which is read only
                // after a board is open and printed in the same hex format.
                Console.WriteLine("\nDevice driver version: \t" + ((dllVersion >> 16) & 0xffff).ToString("X4") + "-" + (dllVersion & 0xffff).ToString("X4"));
            }
            catch (Exception exception)
            {
                // Every failure path in the try ends here, so the caller sees only false and the
                // message; a board opened before a later step failed is left open here, and Main
                // closes it on a false return.
                Console.Write(exception.Message);
                return false;
            }

            // Reached only when every driver call returned 0 and the chosen board is open.
            return true;
        }
    }
}
