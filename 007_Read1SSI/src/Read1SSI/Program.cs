/*
 * Reads one SSI counter of a PCI-3009 board from a console loop. Utils.openBoard lists the boards
 * and opens one. The user then enters the profile, position and turn counter lengths, the output
 * clock and the counting mode, and these go to i_InitSSI. Its return code, held in ret, gates
 * every later step. If init returns 0, the user picks counter 0 to 2, and the position and turn
 * counter are read and printed repeatedly until a key is pressed or a read returns non-zero. The
 * board is then closed whatever ret holds.
 */
using System;
using PCI3009_NET;

namespace Read1SSI
{
    class Program
    {
        static void Main(string[] args)
        {
            int ret = 0;

            byte reading_done = 0;   // Reading done
            byte ssi = 0;                    // Selected SSI 
            byte profileLength = 0;          // SSI profile length (in bits)
            byte positionLength = 0;         // SSI position data bits length 
            byte numberOfTurns = 0;          // SSI turn counter data length (in bits)
            long outputClock = 0;            // SSI output clock (in Hz)
            long position = 0;               // SSI position data (in LSB)
            long turnCounter = 0;            // SSI turn counter data (in LSB)
            byte countingMode = 0;           // SSI binary/Gray counting mode
            string str;

            // The same instance is opened by openBoard and then used for the SSI init, the reads
            // and the close, so every call goes through it.
            cl_PCI3009 PCI3009 = new cl_PCI3009();

            System.Console.Write("\nRead 1 SSI counter.");
            System.Console.Write("\nPress any key to start\n");
            System.Console.ReadKey();

            if (!Utils.Utils.openBoard(PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                System.Console.ReadKey();
                return;
            }

            if (ret == 0)
            {
                // The bounds in these prompts match the ranges the loops enforce. Values outside a
                // range, and text that is not a number, are asked for again.
                System.Console.Write("\n\nSet the SSI profile length (1 to 32): ");
                do
                {
                    str = System.Console.ReadLine();
                    // Convert.ToByte throws on non-numeric text and on values outside 0 to 255.
                    // For example, "300" overflows, the catch sets 255, that fails the 1 to 32
                    // test, and the prompt loop repeats.
                    try { profileLength = System.Convert.ToByte(str); } catch (Exception) { profileLength = byte.MaxValue; }
                } while ((profileLength < 1) || (profileLength > 32));
                System.Console.Write("\n\nSet the SSI position data length (1 to 31): ");
                do
                {
                    str = System.Console.ReadLine();
                    try { positionLength = System.Convert.ToByte(str); } catch (Exception) { positionLength = byte.MaxValue; }
                } while ((positionLength < 1) || (positionLength > 31));
                System.Console.Write("\n\nSet the SSI turn counter data length (0 to 31): ");
                do
                {
                    str = System.Console.ReadLine();
                    try { numberOfTurns = System.Convert.ToByte(str); } catch (Exception) { numberOfTurns = byte.MaxValue; }
                } while (numberOfTurns > 31);
                System.Console.Write("\n\nSet the SSI output clock (252Hz to 5MHz): ");
                do
                {
                    str = System.Console.ReadLine();
                    // Text that parses but is out of range, such as "6000000", fails the loop test
                    // directly. Text that does not parse, such as "5MHz", sets 0, which is below
                    // 252 and is also asked for again.
                    try { outputClock = System.Convert.ToInt32(str); } catch (Exception) { outputClock = 0; }
                } while ((outputClock < 252) || (outputClock > 5000000));
                System.Console.Write("\n\nSet the SSI counting mode (0: Binary / 1: Gray): ");
                do
                {
                    str = System.Console.ReadLine();
                    try { countingMode = System.Convert.ToByte(str); } catch (Exception) { countingMode = byte.MaxValue; }
                } while ((countingMode < 0) || (countingMode > 1));

                // A return of 0 means success, and negative codes identify the rejected argument.
                // ret keeps this value, so a failure here skips the counter selection and the read
                // loop.
                ret = PCI3009.i_InitSSI(profileLength, positionLength, numberOfTurns, outputClock, countingMode);

                // Codes -3 to -7 each name one of the five arguments in call order, and any other
                // code is printed as a number.
                switch (ret)
                {
                    case 0:
                        System.Console.Write("\ni_InitSSI OK");
                        break;
                    case -1:
                        System.Console.Write("\ni_InitSSI: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        System.Console.Write("\ni_InitSSI: The module is not a SSI module");
                        break;
                    case -3:
                        System.Console.Write("\ni_InitSSI: The selected SSI profile length is wrong");
                        break;
                    case -4:
                        System.Console.Write("\ni_InitSSI: The selected SSI position data length is wrong");
                        break;
                    case -5:
                        System.Console.Write("\ni_InitSSI: The selected SSI turn counter data length is wrong");
                        break;
                    case -6:
                        System.Console.Write("\ni_InitSSI: The selected SSI output clock is wrong");
                        break;
                    case -7:
                        System.Console.Write("\ni_InitSSI: The selected SSI counting mode parameter is wrong");
                        break;
                    default:
                        System.Console.Write("\ni_InitSSI: Error = {0}", ret);
                        break;
                }
            }

            // This block is reached with ret still 0 only when i_InitSSI succeeded.
            if (ret == 0)
            {
                System.Console.Write("\n\nSelect the counter to read (0 - 2): ");
                do
                {
                    str = System.Console.ReadLine();
                    try { ssi = System.Convert.ToByte(str); } catch (Exception) { ssi = byte.MaxValue; }
                } while ((ssi < 0) || (ssi > 2));
            }

            // A key press sets reading_done only after the check. The current pass still performs
            // one more read before the loop ends. The key is read here, so the final ReadKey waits
            // for a new one.
            while ((ret == 0) && (reading_done == 0))
            {
                // KeyAvailable does not block, so without a key press the loop keeps issuing reads
                // back to back.
                if (System.Console.KeyAvailable)
                {
                    System.Console.ReadKey(true);
                    reading_done = 1;
                }
                if (ret == 0)
                {
                    // position and turnCounter are overwritten by each call and printed only on 0.
                    // Any non-zero code is reported once, and then the loop condition ends the
                    // loop.
                    ret = PCI3009.i_Read1SSIValue(ssi, ref position, ref turnCounter);
                    switch (ret)
                    {
                        case 0:
                            System.Console.Write("\nPosition {0} Turn counter {1}", position, turnCounter);
                            break;
                        case -1:
                            System.Console.Write("\ni_Read1SSIValue: The handle parameter of the board is wrong");
                            break;
                        case -2:
                            System.Console.Write("\ni_Read1SSIValue: The module is not a SSI module");
                            break;
                        case -3:
                            System.Console.Write("\ni_Read1SSIValue: SSI not initialised");
                            break;
                        case -4:
                            System.Console.Write("\ni_Read1SSIValue: The selected SSI is wrong");
                            break;
                        case -5:
                            System.Console.Write("\ni_Read1SSIValue: This function does not support more than 32 bits profile length");
                            break;
                        default:
                            System.Console.Write("\ni_Read1SSIValue: Error = {0}", ret);
                            break;
                    }
                }
            }

            // openBoard succeeded, so the board is open here and is closed after the loop.
            {

                // ret is reused for the close result. This block runs after a successful or failed
                // init or read alike, because nothing here tests the earlier ret.
                ret = PCI3009.i_CloseBoard();

                switch (ret)
                {
                    case 0:
                        System.Console.Write("\ni_CloseBoard OK");
                        break;
                    case -1:
                        System.Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong");
                        break;
                    default:
                        System.Console.Write("\ni_CloseBoard: Error = {0}", ret);
                        break;
                }
            }

            // Every path that passes openBoard ends at this prompt, including a failed init or a
            // failed read.
            System.Console.WriteLine("\nPress any key");
            System.Console.ReadKey();
        }
    }
}
