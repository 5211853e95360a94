/*
 * Runs an interactive console session that opens a PCI3009 board, sets up its chronometer, then
 * switches chronometer channels on or off. Main calls Utils.openBoard to list the boards and open
 * one. It then calls initChrono to read a mode, unit and interval and pass them to i_InitChrono,
 * and loops asking for a channel and a state. Any nonzero driver return becomes an exception that
 * ends the loop, and once the open step has run the board is closed whether the session ended
 * normally or by an exception.
 */
using System;
using PCI3009_NET;
using Utils;

namespace Chrono
{
    class Program
    {
        /// <summary>
        /// Fills the four ref arguments in order: mode, unit and interval come from console
        /// prompts, and realTimingInterval is written back by i_InitChrono. The mode range 0 to 7
        /// and the unit range 0 to 4 are enforced by getParameter's retry loop.
        /// </summary>
        private static void initChrono(cl_PCI3009 PCI3009, ref byte chronoMode, ref byte timingUnit, ref long timingInterval, ref long realTimingInterval)
        {
            int ret = 0;

            //chronometer mode
            Utils.Utils.getParameter("\nGet the chronometer mode(0 to 7)", ref chronoMode, (byte)0, (byte)7);

            //timing unit
            Utils.Utils.getParameter("\nGet the timing unit:\n0: ns\n1: us\n2: ms\n3: s\n4: mn", ref timingUnit, (byte)0, (byte)4);

            //timing interval
            string msg;
            // The table is shown as the interval prompt and lists limits per unit; for example ns
            // allows 50 to 4294967295 but mn only 1 to 2.
            msg = "\n";
            msg += "Get the timing interval:\n";
            msg += "+--------------+--------------------------+--------------------------+\n";
            msg += "| b_TimingUnit | dw_TimingInterval (min.) | dw_TimingInterval (max.) |\n";
            msg += "+--------------+--------------------------+--------------------------+\n";
            msg += "| ns (0)       | 50                       | 4294967295               |\n";
            msg += "+--------------+--------------------------+--------------------------+\n";
            msg += "| us (1)       |  1                       |  107374182               |\n";
            msg += "+--------------+--------------------------+--------------------------+\n";
            msg += "| ms (2)       |  1                       |     107374               |\n";
            msg += "+--------------+--------------------------+--------------------------+\n";
            msg += "|  s (3)       |  1                       |        107               |\n";
            msg += "+--------------+--------------------------+--------------------------+\n";
            msg += "| mn (4)       |  1                       |          2               |\n";
            msg += "+--------------+--------------------------+--------------------------+\n";

            // The prompt accepts any value from 0 to 4294967295 whatever unit was chosen, so an
            // interval of 5 with unit mn passes here. The per-unit limits in the table are not
            // applied by this code, and a nonzero result from i_InitChrono below becomes an
            // exception.
            Utils.Utils.getParameter(msg, ref timingInterval, 0, 4294967295);

            ret = PCI3009.i_InitChrono(chronoMode, timingUnit, timingInterval, ref realTimingInterval);
            if(ret != 0)
            {
                // The exception reaches Main's catch, which prints the message and then falls
                // through to closing the board.
                throw new System.Exception("\ni_InitChrono error = " + ret);
            }
            Console.Write("\ni_InitChrono OK");
        }
        static void Main(string[] args)
        {
            int ret = 0;
            cl_PCI3009 PCI3009 = new cl_PCI3009();


            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| APCI-3009 SetChronoChannel example:               |");
            Console.Write("\n| Select channel to set                             |");
            Console.Write("\n| Select channel state to set (On, Off)             |");
            Console.Write("\n+---------------------------------------------------+\n");

            // Waits for a key press before any board access begins.
            Console.ReadKey();
            try
            {
                byte chronoMode = 0;
                byte timingUnit = 0;
                long timingInterval = 0;
                long realTimingInterval = 0;

                if(Utils.Utils.openBoard(PCI3009) == false)
                {
                    // A step of openBoard after the open may have failed, so the board is closed.
                    PCI3009.i_CloseBoard();
                    Console.ReadKey();
                    return;
                }

                // init Chrono
                initChrono(PCI3009, ref chronoMode, ref timingUnit, ref timingInterval, ref realTimingInterval);

                // Repeats until channel 3 is chosen; a driver error or the end of input leaves
                // through the exception handler instead.
                while(true)
                {
                    // Read channel to set 
                    byte channel = 0;
                    Utils.Utils.getParameter("\nEnter the channel to set:\n\t0 -> channel H\n\t" +
                                                                                    "1 -> channel A\n\t" +
                                                                                    "2 -> channel B\n\t" +
                                                                                    "3 -> Exit sample\n", ref channel, (byte)0, (byte)3);
                    // Choosing 3 exits before the state prompt, so 3 is never passed to the driver
                    // as a channel.
                    if (channel == 3)
                    {
                        break;
                    }

                    // Read state to set
                    byte state = 0;
                    Utils.Utils.getParameter("\nEnter the level of the channel\n\t" +
                                                               "0 -> set OFF\n\t" +
                                                               "1 -> set ON \n\t" +
                                                               "2 -> Cancel\n", ref state, (byte)0, (byte)2);

                    // State 2 skips the driver call and goes back to the channel prompt.
                    if (state != 2)
                    {
                        // The channel number 0, 1 or 2 goes to the driver unchanged; the letter H,
                        // A or B is used only in the printed message.
                        string strChannel = "H";
                        if (channel == 1)
                        {
                            strChannel = "A";
                        }
                        else if (channel == 2)
                        {
                            strChannel = "B";
                        }

                        // Only state 1 reaches this branch, so its message prints ON; the else
                        // branch is reached with state 0 and prints OFF.
                        if (state != 0)
                        {
                            ret = PCI3009.i_SetChronoChlOn(channel);
                            if (ret != 0)
                            {
                                throw new System.Exception("\ni_SetChronoChlOn error : " + ret);
                            }
                            Console.WriteLine("\ni_SetChronoChlOn OK channel " + strChannel + " state : " + ((state) == 1 ? "ON" : "OFF"));
                        }
                        else
                        {
                            ret = PCI3009.i_SetChronoChlOff(channel);
                            if (ret != 0)
                            {
                                throw new System.Exception("\ni_SetChronoChlOff error : " + ret);
                            }
                            Console.Write("\ni_SetChronoChlOff OK channel " + strChannel + " state : " + ((state) == 1 ? "ON" : "OFF"));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Console.Write(ex.Message);
            }

            // Reached after the loop breaks or after an exception is caught, so the board opened
            // by openBoard is closed in both cases.
            ret = PCI3009.i_CloseBoard();
            if (ret != 0)
            {
                Console.Write("\ni_CloseBoard: Error = {0}", ret);
            }
            else
            {
                Console.Write("\ni_CloseBoard OK");
            }
        }
    }
}
