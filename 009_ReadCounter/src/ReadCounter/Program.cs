/*
 * Runs an interactive console sample against one board. Utils.openBoard picks and opens a board on
 * the shared cl_PCI3009 object, and the counter is set up as a 32-bit counter in simple mode. The
 * user then chooses latch register 0 or 1, and the program latches and reads that register
 * repeatedly until a key is pressed or a call fails. The int error holds each call's return code
 * and gates every later stage, so the first nonzero code skips all remaining stages except
 * closing. Closing depends on boardOpened rather than on error, so an opened board is closed after
 * any failure.
 */
using System;
using PCI3009_NET;
using Utils;

namespace ReadCounter
{
    class Program
    {
        static void Main(string[] args)
        {
            int error = 0;
            Int64 counterValue = 0;
            byte latchRegister = 0;

            // The same option byte is passed to i_InitCounter as both the first and the second
            // operating option.
            byte option = cl_PCI3009.PCI3009_HYSTERESIS_ON;

            byte stopSample = 0;

            byte boardOpened = 0;

            // A single driver object is used for the whole run; openBoard opens the board on it,
            // and every later call, including the close, goes through it.
            cl_PCI3009 PCI3009 = new cl_PCI3009();

            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| APCI-3009 incremental counter SAMPLE05:           |");
            Console.Write("\n| Initialise counter                                |");
            Console.Write("\n| 1*32-Bit counter / simple mode / hysteresis ON    |");
            Console.Write("\n| Read counter                                      |");
            Console.Write("\n+---------------------------------------------------+");

            Console.Write("\n| Press any key for start the sample                |");
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| Press any key to quit                             |");
            Console.Write("\n+---------------------------------------------------+");

            Console.Write("\n");
            // Blocks until a key is pressed so the banner can be read before the board enumeration
            // output and prompts start.
            Console.ReadKey();

            if (!Utils.Utils.openBoard(PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                Console.ReadKey();
                return;
            }

            // Set only after openBoard returns true; this is what lets the close stage run even
            // when error later becomes nonzero.
            boardOpened = 1;

            //******************************
            //     Initialise counter 
            //******************************
            if (error == 0)
            {

                
                // Both counter halves get the same simple mode and option. A nonzero return is
                // only printed below, and that value left in error skips both the latch prompt and
                // the read loop.
                error = PCI3009.i_InitCounter(cl_PCI3009.PCI3009_32BIT_COUNTER, cl_PCI3009.PCI3009_SIMPLE_MODE, option, cl_PCI3009.PCI3009_SIMPLE_MODE, option);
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

            //*************************************
            // Request latch register number 
            //*************************************
            if (error == 0)
            {
                Console.Write("\nGet latch register number (0 or 1):");
                
                // Convert.ToByte throws on text that is not a number in 0 to 255. The exception is
                // swallowed and latchRegister is put out of range, so the loop asks again.
                do
                {
                    string choice = Console.ReadLine();
                    try
                    {
                        // Example: "1" gives 1 and ends the loop, while "2" gives 2 and "x" throws
                        // and gives 255, so both ask again. A byte is never negative, so only the
                        // upper bound decides.
                        latchRegister = Convert.ToByte(choice);
                    }
                    catch (Exception)
                    {
                        latchRegister = byte.MaxValue;
                    }
                } while (!((latchRegister >= 0) && (latchRegister < 2)));
                
            }

            //*************************************
            // Read counter 
            //*************************************
            if (error == 0)
            {
                // The loop ends on the first nonzero result from either call, or after a key
                // press. The key is checked (and read) before latching, so one more reading is
                // taken and printed after the key is seen.
                while (error == 0 && stopSample == 0)
                {
                    // KeyAvailable does not block, so while no key is pressed the loop runs
                    // continuously and prints a latch line and a value on every pass.
                    if (Console.KeyAvailable == true)
                    {
                        // Intercept is true, so the key is consumed without echo and is not left
                        // over to satisfy the final ReadKey before the closing prompt.
                        Console.ReadKey(true);
                        stopSample = 1;
                    }

                    // Latches the counter into the chosen register. Its code goes into error, so a
                    // failure here ends the loop once the message is printed.
                    error = PCI3009.i_LatchCounter(latchRegister);
                    switch (error)
                    {
                        case 0:
                            Console.Write("\ni_LatchCounter OK");
                            break;
                        case -1:
                            Console.Write("\ni_LatchCounter: The handle parameter of the board is wrong");
                            break;
                        case -2:
                            Console.Write("\ni_LatchCounter: The module is not a counter module");
                            break;
                        case -3:
                            Console.Write("\ni_LatchCounter: Counter not initialised see function i_InitCounter");
                            break;
                        case -4:
                            Console.Write("\ni_LatchCounter: The selected latch register parameter is wrong");
                            break;
                        default:
                            Console.Write("\ni_LatchCounter: Error = {0}", error);
                            break;
                    }

                    // The register is read only after a successful latch of the same register
                    // number in this pass.
                    if (error == 0)
                    {
                        // counterValue is passed by ref and filled by the library; it is printed
                        // only when the call returns 0.
                        error = PCI3009.i_ReadLatchRegisterValue(latchRegister, ref counterValue);
                        switch (error)
                        {
                            case 0:
                                Console.Write("\nCounter latch register {0} value = {1}", latchRegister, counterValue);
                                break;
                            case -1:
                                Console.Write("\ni_ReadLatchRegisterValue: The handle parameter of the board is wrong");
                                break;
                            case -2:
                                Console.Write("\ni_ReadLatchRegisterValue: The module is not a counter module");
                                break;
                            case -3:
                                Console.Write("\ni_ReadLatchRegisterValue: Counter not initialised see function i_InitCounter");
                                break;
                            case -4:
                                Console.Write("\ni_ReadLatchRegisterValue: The selected latch register parameter is wrong");
                                break;
                            default:
                                Console.Write("\ni_ReadLatchRegisterValue: Error = {0}", error);
                                break;
                        }
                    }
                }
            }


            //*************************************
            // Close board 
            //*************************************
            if (boardOpened == 1)
            {
                // error is overwritten with the close result, so an earlier failure code is not
                // kept past this point.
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

            // Keeps the console open until a new key is pressed, because the key that stopped
            // sampling was already consumed.
            Console.WriteLine("\nPress any key");
            Console.ReadKey();

        }
    }
}
