/*
 * Console sample that opens a PCI3009 board, configures its chronometer from typed parameters,
 * then reads a chronometer channel or the port on request until the user chooses to exit. Main
 * runs openBoard first, then initChrono, then the read loop, and all three use the same cl_PCI3009
 * object. initChrono and each read turn a nonzero driver status into an exception. The single
 * catch in Main prints that exception and then falls through to i_CloseBoard, so the board is
 * closed after an error as well as after a normal exit.
 */
using System;
using PCI3009_NET;
using Utils;

namespace Chrono
{
    class Program
    {
        /// <summary>
        /// Asks for the mode, the timing unit and the interval, re-prompting each until it is in
        /// range, then passes them to i_InitChrono. All four values are ref, so the caller's
        /// variables keep the chosen settings and the interval the driver reports back in
        /// realTimingInterval. A nonzero status is thrown for Main's catch.
        /// </summary>
        static void initChrono(cl_PCI3009 PCI3009, ref byte chronoMode, ref byte timingUnit, ref Int64 timingInterval, ref Int64 realTimingInterval)
        {
            Int32 status = 0;

            Utils.Utils.getParameter<byte>("\nGet the chronometer mode(0 to 7)", ref chronoMode, 0, 7);

            Utils.Utils.getParameter<byte>("\nGet the timing unit:\n0: ns\n1: us\n2: ms\n3: s\n4: mn", ref timingUnit, 0, 4);

            String rangeTable = "\nGet the timing interval:\n" +
                                "+--------------+--------------------------+--------------------------+\n" +
                                "| b_TimingUnit | dw_TimingInterval (min.) | dw_TimingInterval (max.) |\n" +
                                "+--------------+--------------------------+--------------------------+\n" +
                                "| ns (0)       | 50                       | 4294967295               |\n" +
                                "+--------------+--------------------------+--------------------------+\n" +
                                "| us (1)       |  1                       |  107374182               |\n" +
                                "+--------------+--------------------------+--------------------------+\n" +
                                "| ms (2)       |  1                       |     107374               |\n" +
                                "+--------------+--------------------------+--------------------------+\n" +
                                "|  s (3)       |  1                       |        107               |\n" +
                                "+--------------+--------------------------+--------------------------+\n" +
                                "| mn (4)       |  1                       |          2               |\n" +
                                "+--------------+--------------------------+--------------------------+\n";

            // Only 0 to 4294967295 is enforced here, which is the ns maximum from the table. The
            // per-unit limits in the table are not checked by this code, so unit 4 with interval 5
            // passes the prompt and goes to i_InitChrono.
            Utils.Utils.getParameter<Int64>(rangeTable, ref timingInterval, 0L, 4294967295L);

            // realTimingInterval is filled by this call through its ref argument.
            status = PCI3009.i_InitChrono(chronoMode, timingUnit, timingInterval, ref realTimingInterval);
            if (status != 0)
                throw new Exception("\ni_InitChrono error = " + status);
            Console.Write("\ni_InitChrono OK");
        }
        static void Main(string[] args)
        {
            Int32 status = 0;
            cl_PCI3009 PCI3009 = new cl_PCI3009();
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| APCI-3009 ReadChronoChannel example:              |");
            Console.Write("\n|     1/ Select channel or port to read             |");
            Console.Write("\n|     2/ Read the displayed result                  |");
            Console.Write("\n+---------------------------------------------------+\n");
            // Waits for one key press before any board access.
            Console.ReadKey();
            try
            {
                byte chronoMode = 0;
                byte timingUnit = 0;
                Int64 timingInterval = 0;
                Int64 realTimingInterval = 0;

                // If opening fails, this returns before the i_CloseBoard below, so that close is
                // only reached once openBoard has succeeded.
                if (Utils.Utils.openBoard(PCI3009) == false)
                {
                    // A step of openBoard after the open may have failed, so the board is closed.
                    PCI3009.i_CloseBoard();
                    Console.ReadKey();
                    return;
                }

                // Reached only after openBoard returned true. An exception here skips the loop and
                // goes to the catch.
                initChrono(PCI3009, ref chronoMode, ref timingUnit, ref timingInterval, ref realTimingInterval);

                while (true)
                {
                    byte readSelection = 0;
                    byte readValue = 0;

                    Utils.Utils.getParameter<byte>("\nRead selection \n\t0 -> channel\n\t1 -> port\n\t2 -> Exit sample\n", ref readSelection, 0, 2);

                    // Quit test
                    if (readSelection == 2)
                        break;

                    // Display port value
                    if (readSelection == 1)
                    {
                        status = PCI3009.i_ReadChronoPortValue(ref readValue);
                        if (status != 0)
                            throw new Exception("\ni_ReadChronoPortValue error : " + status);
                        // ToString("X") prints hex without padding, so a value of 10 shows as A.
                        Console.WriteLine("\ni_ReadChronoPortValue OK port value : " + readValue.ToString("X"));
                    }
                    // Display channel value
                    else
                    {
                        // readSelection is reused: it was 0 to choose a channel read and now holds
                        // the channel. That value goes unchanged to i_ReadChronoChlValue as the
                        // channel number, so 0, 1 and 2 read E, F and G.
                        Utils.Utils.getParameter<byte>("\nEnter the channel to read channel\n\t0 -> channel E\n\t1 -> channel F\n\t2 -> channel G\n\t3 -> Cancel\n", ref readSelection, 0, 3);

                        // Cancel
                        if (readSelection == 3)
                            continue;

                        // E is the default label because the switch has no arm for 0.
                        String channelSTR = "E";
                        switch (readSelection)
                        {
                            case 1: channelSTR = "F"; break;
                            case 2: channelSTR = "G"; break;
                        }

                        status = PCI3009.i_ReadChronoChlValue(readSelection, ref readValue);
                        if (status != 0)
                            throw new Exception("\ni_ReadChronoChlValue error : " + status);

                        Console.WriteLine("\ni_ReadChronoChlValue OK channel " + channelSTR + " value : " + readValue.ToString("X"));
                    }
                }
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }

            // Reached after a normal exit from the loop and after any caught exception, but not
            // after the early return when openBoard fails.
            status = PCI3009.i_CloseBoard();
            if (status != 0)
            {
                Console.Write("\ni_CloseBoard: Error = {0}", status);
            }
            else
                Console.Write("\ni_CloseBoard OK");
        }
    }
}
