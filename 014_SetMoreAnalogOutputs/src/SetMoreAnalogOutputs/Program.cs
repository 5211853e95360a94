/*
 * Opens a PCI3009 board through the shared openBoard routine, asks for a code for each of four
 * analog output channels, writes all four in one call and prints the result. It then closes the
 * board. The prompts describe the 0 to 4095 code range as -10 V to 10 V, with 2048 as 0 V. The
 * channel-number array and the value array are filled in the same loop, so entry n of each refers
 * to channel n. If opening fails, the board is closed and the program waits for a key and returns
 * before any value is asked for.
 */
using System;
using PCI3009_NET;
using Utils;

namespace SetMoreAnalogOutputs
{
    class Program
    {
        static void Main(string[] args)
        {
            int i_ReturnCode = (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR;
            byte b_ExitProgram = (byte)ENUMS.EXIT_PROGRAM.EXIT_PROGRAM_YES;

            /* Variables dedicated to the board configuration */
            byte uc_Channel;
            // uc_Channels and i_Values are parallel arrays of length four that are handed together
            // to the multi-channel write; their length matches the channel count of 4 passed with
            // them.
            byte[] uc_Channels = new byte[4];
            int[] i_Values = new int[4];

            string s_Input;
            cl_PCI3009 PCI3009 = new cl_PCI3009();
            Console.Write("\nSet more voltage analog output.");
            Console.Write("\nPress any key to start\n");
            Console.ReadKey();

            /*Open board*/
            if (!Utils.Utils.openBoard(PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                Console.ReadKey();
                return;
            }

            if (i_ReturnCode == (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR)
            {
                /* Values to give for each channel */
                for (uc_Channel = 0; uc_Channel < 4; uc_Channel++)
                {
                    Console.Write("\n\nSelect the voltage to set on channel {0}: ", uc_Channel);
                    Console.Write("\n0 for -10V");
                    Console.Write("\n2048 for 0V");
                    Console.Write("\n4095 for 10V\n");
                    /* Take a value to convert */
                    do
                    {
                        // At the end of input ReadLine returns null. Convert.ToInt16(null) returns
                        // 0 rather than throwing, so that channel is accepted with code 0 and the
                        // loop does not spin.
                        s_Input = Console.ReadLine();
                        try
                        {
                            // Convert.ToInt16 throws on empty, non-numeric or overflowing input.
                            // A bad entry, negative input or values above 4095 are asked for
                            // again.
                            i_Values[uc_Channel] = Convert.ToInt16(s_Input);
                        }
                        catch (Exception)
                        {
                            // retry
                            i_Values[uc_Channel] = -1;
                        }
                    } while (i_Values[uc_Channel] < 0 || i_Values[uc_Channel] > 4095);

                    // Channel numbers are the identity 0 to 3, so the write targets channels 0, 1,
                    // 2 and 3 in that order, each with the code typed for it.
                    uc_Channels[uc_Channel] = uc_Channel;
                }

                /* Performs a voltage analog ouput writing on 4 channels */
                i_ReturnCode = PCI3009.i_AnalogOutputWriteMoreChannels(4, uc_Channels, i_Values);
                // The numbered error cases name the entry of the two arrays that the driver
                // rejected. For example, CHAN2_VALUE points at i_Values[2] and CHAN2_NBR at
                // uc_Channels[2]. Any code without its own case is printed as a number.
                switch (i_ReturnCode)
                {
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels OK");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_BOARD_HANDLE:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The handle parameter of the board is wrong");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_NBR_CHANNELS:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: Wrong channels number selection");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN0_NBR:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The channel index 0 number parameter is wrong");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN0_VALUE:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The channel index 0 value parameter is wrong");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN1_NBR:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The channel index 1 number parameter is wrong");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN1_VALUE:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The channel index 1 value parameter is wrong");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN2_NBR:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The channel index 2 number parameter is wrong");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN2_VALUE:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The channel index 2 value parameter is wrong");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN3_NBR:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The channel index 3 number parameter is wrong");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN3_VALUE:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: The channel index 3 value parameter is wrong");
                        break;
                    default:
                        Console.Write("\ni_AnalogOutputWriteMoreChannels: Error = {0}", i_ReturnCode);
                        break;
                }

            }
            /* The program is over, the board is closed*/
            if (b_ExitProgram == (byte)ENUMS.EXIT_PROGRAM.EXIT_PROGRAM_YES)
            {
                // The close result is checked separately from the write result, so a failed write
                // is still followed by a close and its own report.
                i_ReturnCode = PCI3009.i_CloseBoard();
                switch (i_ReturnCode)
                {
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_NO_ERROR:
                        Console.Write("\ni_CloseBoard OK");
                        break;
                    case (int)ENUMS.ERROR_CODES.ERROR_CODE_BOARD_HANDLE:
                        Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong");
                        break;
                    default:
                        Console.Write("\ni_CloseBoard: Error = {0}", i_ReturnCode);
                        break;
                }
            }

            // The final key wait keeps the console window open so the printed results can be read.
            Console.WriteLine("\nPress any key");
            Console.ReadKey();
        }
    }
}
