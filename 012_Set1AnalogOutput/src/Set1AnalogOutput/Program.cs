/*
 * Opens one board, writes a single analog output value chosen by the operator, then closes the
 * board. Utils.openBoard does the board discovery and opening; if it fails, Main closes the board
 * and exits early. On success, Main reads a channel in 0 to 3 and a code in 0 to 4095 and passes
 * both to i_AnalogOutputWrite1Channel. It then prints a message for the returned code. The same
 * cl_PCI3009 instance is used for the open, the write and the close, so those calls must happen in
 * that order on that one object.
 */
using System;
using PCI3009_NET;

namespace Set1AnalogOutput
{
    class Program
    {
        static void Main(string[] args)
        {
            int i_ReturnCode = 0;
            byte user_Choice = 1; // 1: close the board before exiting
            byte channelToset = 0;
            int voltageToSet = 0;
            String userInput;
            // This object holds the board opened inside openBoard, so the write and the close
            // below must use this same instance.
            cl_PCI3009 PCI3009 = new cl_PCI3009();
            Console.Write("\nSet 1 voltage analog output.");
            Console.Write("\nPress any key to start\n");
            Console.ReadKey();
            //
            // Open board
            //
            if (!Utils.Utils.openBoard(PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                Console.ReadKey();
                return;
            }
            // Nothing has changed i_ReturnCode since it was set to 0, so this block runs whenever
            // openBoard returned true.
            if (i_ReturnCode == 0)
            {
                Console.Write("\nSelect the analog output channel (0 - 3): ");
                do
                {
                    userInput = Console.ReadLine();
                    try
                    {
                        // A byte cannot be negative, so only the upper bound of 3 limits the loop.
                        // An unparseable entry is put out of range and asked for again.
                        channelToset = Convert.ToByte(userInput);
                    }
                    catch (Exception)
                    {
                        channelToset = byte.MaxValue;
                    }
                } while (channelToset < 0 || channelToset > 3);

                Console.Write("\nSelect the voltage to set: ");
                Console.Write("\n0 for -10V");
                Console.Write("\n2048 for 0V");
                Console.Write("\n4095 for 10V\n");
                // Text that parses but lies outside the range, such as 5000 or -5, does not throw;
                // the loop condition rejects it instead and the prompt repeats.
                do
                {
                    userInput = Console.ReadLine();
                    try
                    {
                        // Values above 32767 throw, as does bad text, and are put out of range so
                        // that they are asked for again.
                        voltageToSet = Convert.ToInt16(userInput);
                    }
                    catch (Exception)
                    {
                        voltageToSet = -1;
                    }
                } while (voltageToSet < 0 || voltageToSet > 4095);

                // write analog output
                i_ReturnCode = PCI3009.i_AnalogOutputWrite1Channel(channelToset, voltageToSet);
                // A nonzero code only prints a message; execution still goes on to close the
                // board.
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_AnalogOutputWrite1Channel OK");
                        break;
                    case -1:
                        Console.Write("\ni_AnalogOutputWrite1Channel: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_AnalogOutputWrite1Channel: The channel number parameter is wrong");
                        break;
                    case -3:
                        Console.Write("\ni_AnalogOutputWrite1Channel: The channel value parameter is wrong");
                        break;
                    default:
                        Console.Write("\ni_AnalogOutputWrite1Channel: Error = {0}", i_ReturnCode);
                        break;
                }
            }

            // user_Choice is fixed at 1 and never changed, so the board is closed on every path
            // that reaches this point.
            if (user_Choice == 1)
            {
                // Close the board
                i_ReturnCode = PCI3009.i_CloseBoard();
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_CloseBoard OK");
                        break;
                    case -1:
                        Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong");
                        break;
                    default:
                        Console.Write("\ni_CloseBoard: Error = {0}", i_ReturnCode);
                        break;
                }
            }
            Console.WriteLine("\nPress any key");
            Console.ReadKey();
        }
    }
}
