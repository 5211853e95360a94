/*
 * Runs one fixed pass over a PCI-3009 incremental counter from the console. Utils.openBoard lists
 * the boards and opens one, then the counter is set up as one 32-bit simple counter with
 * hysteresis, cleared, read, written with a value the user types, and read again. The local error
 * code chains these steps: each runs only while error is still 0, so the first nonzero return
 * skips every later hardware call and only its message is printed. Closing is gated on boardOpened
 * instead of error, so an opened board is closed even after a failed step.
 */
using PCI3009_NET;
using System;

namespace ReadWriteClearCounter
{
    /// <summary>
    /// Holds only Main; all board access goes through the cl_PCI3009 instance created there and the
    /// static Utils helpers.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Holds the return code of the last driver call; 0 means success and negative values
            // are the codes decoded in each switch below.
            int error = 0;
            // Int64 rather than Int32 so it can hold every 32-bit unsigned counter value up to
            // 4294967295 and also the -1 used by the input loop.
            Int64 CounterValue = 0;
            // Set to 1 only once openBoard has returned true; the final close block tests this
            // flag rather than error.
            byte boardOpened = 0;
            string strNbrOfValue = "";

            // Create an instance of board PCI-3009
            cl_PCI3009 PCI3009 = new cl_PCI3009();

            // Display function description
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| APCI-3009 incremental counter SAMPLE22:           |");
            Console.Write("\n| Initialise counter                                |");
            Console.Write("\n| 1*32-Bit counter / simple mode / hysteresis ON    |");
            Console.Write("\n| Read / wrire / clear counter                      |");
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| Press any key for start the sample                |");
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| Press any key to quit                             |");
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n");

            // Wait for a key press
            Console.ReadKey();

            // get boards informations, config
            if(!Utils.Utils.openBoard(PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                // Waits so the message printed by openBoard stays visible before the program
                // returns without running any counter step.
                Console.ReadKey();
                return;
            }
            boardOpened = 1;

            //
            // Initialise counter
            // Counter range 0   => one 32-Bit counter
            // OP_Mode_1 = 0Fh OP_Opt_1 = 60h => simple counter with hysteresis
            // OP_Mode_2 = 0Fh OP_Opt_2 = 60h => simple counter with hysteresis
            //
            if (error == 0)
            {
                // The arguments are the 32-bit range, then simple mode (0Fh) with hysteresis on
                // (60h) for each of the two operating-mode pairs, as in the block comment above.
                error = PCI3009.i_InitCounter(cl_PCI3009.PCI3009_32BIT_COUNTER, cl_PCI3009.PCI3009_SIMPLE_MODE,
                    cl_PCI3009.PCI3009_HYSTERESIS_ON, cl_PCI3009.PCI3009_SIMPLE_MODE, cl_PCI3009.PCI3009_HYSTERESIS_ON);
                // Each driver call reports through its return value; the negative codes are
                // specific to each call, and any other nonzero code falls to default and is
                // printed as a number. With error nonzero here, every later step up to the close
                // is skipped.
                switch (error)
                {
                    case 0:
                        Console.Write("\ni_InitCounter OK");
                        break;
                    case -1:
                        Console.Write("\ni_InitCounter: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_InitCounter: The module is not a counter module");
                        break;
                    case -3:
                        Console.Write("\ni_InitCounter: The selected counter range is wrong");
                        break;
                    case -4:
                        Console.Write("\ni_InitCounter: The selected first counter operating mode is wrong");
                        break;
                    case -5:
                        Console.Write("\ni_InitCounter: The selected first counter operating option is wrong");
                        break;
                    case -6:
                        Console.Write("\ni_InitCounter: The selected second counter operating mode is wrong");
                        break;
                    case -7:
                        Console.Write("\ni_InitCounter: The selected second counter operating option is wrong");
                        break;
                    default:
                        Console.Write("\ni_InitCounter: Error = {0}", error);
                        break;
                }
            }

            //
            // Clear the counter value
            //
            if (error == 0)
            {
                // Runs only after i_InitCounter returned 0; -3 is the code for a counter that was
                // never initialised, which is why init must come first.
                error = PCI3009.i_ClearCounterValue();
                switch (error)
                {
                    case 0:
                        Console.Write("\ni_ClearCounterValue OK");
                        break;
                    case -1:
                        Console.Write("\ni_ClearCounterValue: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_ClearCounterValue: The module is not a counter module");
                        break;
                    case -3:
                        Console.Write("\ni_ClearCounterValue: Counter not initialised see function i_InitCounter");
                        break;
                    default:
                        Console.Write("\ni_ClearCounterValue: Error = {0}", error);
                        break;
                }
            }

            //
            // read 32-Bit counter
            //
            if (error == 0)
            {
                // On success the driver writes the reading into CounterValue through the ref
                // argument; coming right after the clear, it shows the counter before the user's
                // value is written.
                error = PCI3009.i_Read32BitCounterValue(ref CounterValue);
                switch (error)
                {
                    case 0:
                        Console.Write("\nCounter value = {0}", CounterValue);
                        break;
                    case -1:
                        Console.Write("\ni_Read32BitCounterValue: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_Read32BitCounterValue: The module is not a counter module");
                        break;
                    case -3:
                        Console.Write("\ni_Read32BitCounterValue: Counter not initialised see function i_InitCounter");
                        break;
                    default:
                        Console.Write("\ni_Read32BitCounterValue: Error = {0}", error);
                        break;
                }
            }

            //
            // Write the counter value
            //
            if (error == 0)
            {
                // The loop accepts the whole range that the prompt states.
                Console.Write("\nGet the counter value to write (0 - 4294967295):");
                // Example: entering abc, -3 or 5000000000 asks again, since abc fails to parse and
                // the other two fall outside 0..4294967295; entering 1000 leaves the loop with
                // CounterValue = 1000.
                do
                {
                    // Each pass reads one line; an empty or non-numeric entry makes
                    // Convert.ToInt64 throw, and so does a number beyond the Int64 range.
                    strNbrOfValue = Console.ReadLine();
                    try
                    {
                        // After a parse failure CounterValue is put out of range, so continue
                        // tests a value that makes the loop ask again.
                        CounterValue = Convert.ToInt64(strNbrOfValue);
                    }
                    catch (Exception)
                    {
                        CounterValue = -1;
                        continue;
                    }
                } while ((CounterValue < 0) || (CounterValue > 4294967295));

                // This is called only after the loop, so the value passed always lies in
                // 0..4294967295.
                error = PCI3009.i_Write32BitCounterValue(CounterValue);
                // A successful write is only reported here; the read that follows is what shows
                // the value the counter now holds.
                switch (error)
                {
                    case 0:
                        Console.Write("\ni_Write32BitCounterValue OK");
                        break;
                    case -1:
                        Console.Write("\ni_Write32BitCounterValue: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_Write32BitCounterValue: The module is not a counter module");
                        break;
                    case -3:
                        Console.Write("\ni_Write32BitCounterValue: Counter not initialised see function i_InitCounter");
                        break;
                    default:
                        Console.Write("\ni_Write32BitCounterValue: Error = {0}", error);
                        break;
                }
            }

            //
            // read 32-Bit counter
            //
            if (error == 0)
            {
                // Second read into the same ref variable, replacing the value just written with
                // what the board now reports.
                error = PCI3009.i_Read32BitCounterValue(ref CounterValue);
                switch (error)
                {
                    case 0:
                        Console.Write("\nCounter value = {0}", CounterValue);
                        break;
                    case -1:
                        Console.Write("\ni_Read32BitCounterValue: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_Read32BitCounterValue: The module is not a counter module");
                        break;
                    case -3:
                        Console.Write("\ni_Read32BitCounterValue: Counter not initialised see function i_InitCounter");
                        break;
                    default:
                        Console.Write("\ni_Read32BitCounterValue: Error = {0}", error);
                        break;
                }
            }

            //
            // Close board
            //
            if (boardOpened == 1)
            {
                // error is overwritten by the close result, so the code printed here belongs only
                // to the close, not to an earlier failed step whose message was already shown.
                error = PCI3009.i_CloseBoard();
                switch (error)
                {
                    case 0:
                        Console.Write("\ni_CloseBoard OK");
                        break;
                    case -1:
                        Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong");
                        break;
                    default:
                        Console.Write("\ni_CloseBoard: Error = {0}", error);
                        break;
                }
            }

            // Wait for a key press
            Console.WriteLine("\nPress any key");
            // Keeps the console window open until a key is pressed so the results can be read.
            Console.ReadKey();
        }
    }
}
