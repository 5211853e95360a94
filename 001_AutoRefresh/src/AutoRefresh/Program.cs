/*
 * Runs an interactive autorefresh acquisition on one board from the console. After Utils.openBoard
 * opens the board, it sets the input mode and asks for a number of distinct channels, each with
 * its own gain and polarity, collecting their numbers in a list and in a bit mask. It then starts
 * autorefresh with a user-chosen timing and polls the board until a key is pressed, converting the
 * selected raw values to volts and redrawing them at a fixed cursor position. A failing setup or
 * conversion call throws, and one handler prints the message. After the try block, autorefresh is
 * stopped and the board closed, whether acquisition succeeded or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCI3009_NET;

namespace AutoRefresh
{
    class Program
    {
        static void Main(string[] args)
        {

            // Holds the status of each board call. 0 means success, and each negative value is
            // mapped to its own message below.
            int Code = 0;
            // Filled by the read call together with the raw values and printed above the channel
            // lines on each pass.
            long Counter = 0;

            // One board object is opened by openBoard and then used by every later call, including
            // the stop and close at the end.
            cl_PCI3009 PCI3009 = new cl_PCI3009();


            Console.Write("\nAutorefresh sample.");

            // Open an instance of PCI3009
            if (!Utils.Utils.openBoard(PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                Console.ReadKey();
                return;
            }


            // Any exception thrown in setup or in the loop jumps to the catch. Execution then goes
            // on to the stop and close calls, so both run after every outcome of this block.
            try // Try at the begining of the acquisition
            {
                // Bit n is set for each chosen board channel n. For example, channels 0 and 3 give
                // 0x0009.
                int ChannelsAutoRefreshMask = 0x0000;
                List<byte> channels = new List<byte>();
                // The 16 slots are indexed directly by board channel number 0 to 15, so the read
                // call can fill every channel's slot.
                long[] AnalogInputRaw = new long[16];

                
                byte countChannels = Utils.Utils.getChannelCount();
                // One converted value per chosen channel, in the order of the channels list.
                double[] AnalogInputConverted = new double[countChannels];

                // Set the analog input mode
                Code = PCI3009.i_AnalogInputInitMode(Utils.Utils.getAnalogInputMode());
                if (Code == -1)
                {
                    throw new Exception("\ni_AnalogInputInitMode: The handle parameter of the board is wrong");
                }
                else if (Code == -2)
                {
                    throw new Exception("\ni_AnalogInputInitMode: Wrong single/diff mode");
                }
                else if (Code == -3)
                {
                    throw new Exception("\ni_AnalogInputInitMode: A conversion is already started");
                }
                else if (Code != 0)
                {
                    throw new Exception("\ni_AnalogInputInitMode: Error = " + Code);
                }
                // Error codes from the mode setup end the acquisition like those of the steps below.
                Console.Write("\ni_AnalogInputInitMode OK");

                // Runs until countChannels distinct channels are accepted, because a duplicate
                // does not count.
                for (byte i = 0; i < countChannels; i++)
                {
                    byte channel = 0;
                    Utils.Utils.getParameter<byte>("\nChoose channel to use: \n", ref channel, 0, 15);
                    if (channels.Contains(channel))
                    {
                        Console.WriteLine("\nChannel already selected");
                        // Undoes the coming increment so a duplicate does not use up a slot. At i
                        // = 0 the list is empty and Contains is false, so i is at least 1 here and
                        // the byte cannot wrap.
                        i--;
                    }
                    else
                    {
                        Code = PCI3009.i_AnalogInputInitChannel(channel,
                            Utils.Utils.getAnalogInputGain(channel), Utils.Utils.getAnalogInputPolarity(channel));
                        if (Code == -1)
                            throw new Exception("\ni_AnalogInputInitChannel: The handle parameter of the board is wrong");
                        else if (Code == -2)
                            throw new Exception("\ni_AnalogInputInitChannel: Wrong channel number");
                        else if (Code == -3)
                            throw new Exception("\ni_AnalogInputInitChannel: Wrong gain");
                        else if (Code == -4)
                            throw new Exception("\ni_AnalogInputInitChannel: Wrong polarity");
                        else if (Code == -5)
                            throw new Exception("\ni_AnalogInputInitChannel: A conversion is already started");
                        else if (Code != 0)
                            throw new Exception("\ni_AnalogInputInitChannel: Error = " + Code);
                        Console.WriteLine("\ni_AnalogInputInitChannel channel " + channel + " OK");
                        // For example, channel 5 ORs in 1 << 5 = 0x20.
                        ChannelsAutoRefreshMask |= (1 << channel);

                        channels.Add(channel);
                    }
                }
                

                // Start an autorefresh conversion on one or more analogue input channel
                Code = PCI3009.i_AnalogInputStartAutoRefresh(ChannelsAutoRefreshMask,
                    Utils.Utils.getConvertTimeUnit(), Utils.Utils.getConvertTimeValue());
                if (Code == -1)
                    throw new Exception("\ni_AnalogInputStartAutoRefresh: The handle parameter of the board is wrong");
                else if (Code == -2)
                    throw new Exception("\ni_AnalogInputStartAutoRefresh: Wrong channels mask selection");
                else if (Code == -3)
                    throw new Exception("\ni_AnalogInputStartAutoRefresh: Wrong channel 0 mask");
                else if (Code == -4)
                    throw new Exception("\ni_AnalogInputStartAutoRefresh: Channel 0 not initialised");
                else if (Code != 0)
                    throw new Exception("\ni_AnalogInputStartAutoRefresh: Error = " + Code);
                Console.WriteLine("\ni_AnalogInputStartAutoRefresh OK");

                


                // The position after the setup messages is saved, so each pass redraws over the
                // same block instead of scrolling.
                int LeftPos = Console.CursorLeft;
                int TopPos = Console.CursorTop;

                // The body runs at least once, and KeyAvailable is tested after each pass without
                // blocking, so the loop polls as fast as the calls return.
                do
                {

                    // Read all autorefresh values and the counter
                    Code = PCI3009.i_AnalogInputReadAutoRefreshValueAndCounter(AnalogInputRaw, ref Counter);
                    // Read errors are only printed, not thrown. The loop goes on and converts
                    // whatever AnalogInputRaw currently holds.
                    if (Code == -1)
                    {
                        Console.Write("\ni_AnalogInputReadAutoRefreshValueAndCounter: The handle parameter of the board is wrong");
                    }
                    else if (Code == -2)
                    {
                        Console.Write("\ni_AnalogInputReadAutoRefreshValueAndCounter: No conversion started");
                    }
                    else if (Code != 0)
                    {
                        Console.Write("\ni_AnalogInputReadAutoRefreshValueAndCounter: Error = " + Code);
                    }

                    // Convert to float: each chosen channel takes its own board-channel slot, in
                    // the order of the channel list.
                    long[] ChannelRaw = channels.Select(channel => AnalogInputRaw[channel]).ToArray();
                    // Takes the count, the channel numbers and the matching raw values, and writes
                    // the results into AnalogInputConverted in the same order.
                    Code = PCI3009.i_AnalogInputConvertMoreDigitalToRealAnalogValues(countChannels,
                        channels.ToArray(), ChannelRaw, AnalogInputConverted);
                    if (Code == -1)
                        throw new Exception("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: The handle parameter of the board is wrong");
                    else if (Code == -2)
                        throw new Exception("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: Wrong channels number selection ");
                    else if (Code == -3)
                        throw new Exception("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: Wrong channel index 0 number");
                    else if (Code != 0)
                        throw new Exception("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: Error = " + Code);




                    Console.SetCursorPosition(LeftPos, TopPos);

                    Console.Write("\n\nCounter = {0}", Counter);
                    for (byte i = 0; i < countChannels; i++)
                    {
                        // Both arrays are indexed by list position i and paired with channels[i].
                        Console.Write("\nChannel {0} = 0x{1:X} = {2}V", channels[i], ChannelRaw[i], AnalogInputConverted[i].ToString("0.0000"));
                    }

                }
                while (Console.KeyAvailable == false);
                // The key that stopped the loop is read, so the final key wait waits for a new one.
                Console.ReadKey(true);

            }
            catch (Exception e)
            {
                // The thrown messages begin with a newline, so each starts on its own line.
                Console.WriteLine(e.Message);
            }


            // Also reached when setup failed before autorefresh started, in which case the -2
            // branch can be taken.
            Code = PCI3009.i_AnalogInputStopAutoRefresh();
            if (Code == 0)
            {
                Console.Write("\ni_AnalogInputStopAutoRefresh OK");
            }
            else if (Code == -1)
            {
                Console.Write("\ni_AnalogInputStopAutoRefresh: The handle parameter of the board is wrong");
            }
            else if (Code == -2)
            {
                Console.Write("\ni_AnalogInputStopAutoRefresh: No conversion started");
            }
            else if (Code != 0)
            {
                Console.Write("\ni_AnalogInputStopAutoRefresh: Error = {0}", Code);
            }

            // Closing follows stopping, so the board is released only after its conversion is
            // ended.
            Code = PCI3009.i_CloseBoard();
            if (Code == 0)
            {
                Console.Write("\ni_CloseBoard OK");
            }
            else if (Code == -1)
            {
                Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong");
            }
            else
            {
                Console.Write("\ni_CloseBoard error = " + Code);
            }
            Console.WriteLine("\nPress any key");
            // Keeps the console open until the user has read the final status lines.
            Console.ReadKey();
        }
    }
}
