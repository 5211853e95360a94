/*
 * Opens a PCI3009 board, sets up its chronometer from values the user enters, and then reports
 * measurements until a key is pressed or an error occurs. When the user turns on interrupts, a
 * Program instance subscribes v_Interrupt to the board's event. The handler stores the latest
 * value and increments a counter, and Main polls that counter to decide when to convert and print.
 * When interrupts are off, Main calls i_ReadChronoValue on every pass with the timeout the user
 * entered. The order of setup matters: the board must be open first, the handler must be attached
 * and flagged before i_SetBoardIntRoutine, and initChrono must run before i_EnableChrono. Any
 * exception ends the loop and falls through to disabling the chronometer, resetting the interrupt
 * routine if it was used, and closing the board.
 */
using System;
using System.Threading;
using PCI3009_NET;
using Utils;

namespace Chrono
{
    /// <summary>
    /// A Program class roughly encapsulate interrupt handlers 
    /// and keep track of interrupt occurrences.
    /// </summary>
    class Program
    {
        // member variable
        private Int32 i_InterruptCounter;
        /// <summary>
        /// Holds only the most recent event value, because each event overwrites it. If events
        /// arrive faster than Main polls, the values in between are never displayed.
        /// </summary>
        private Int64 dw_ChronoValue;

        /// <summary>
        /// A Program class constructor roughly set a new event handler(EventHandler).
        /// </summary>
        public Program(cl_PCI3009 PCI3009)
        {
            // attach the application handler to the event
            PCI3009.e_EventHandlerDelegate += new cl_PCI3009.v_EventHandlerDelegate(v_Interrupt);

            // Notify the library that the EventHandler is intialised
            PCI3009.b_EventHandlerInitialised = 1;

            // initialize the interrupt counter
            i_InterruptCounter = 0;

        }

        /// <summary>
        /// v_Interrupt
        /// </summary>
        /// <param name="sender">object sender that calls event.</param>
        /// <param name="e">cl_PCI3009.cl_EventHandlerArgs e argument from event.</param>
        public void v_Interrupt(Object sender, cl_PCI3009.cl_EventHandlerArgs e)
        {
            // Only element 0 of the event's value array is kept.
            dw_ChronoValue = e.dw_Value[0];
            // Main treats a rise in this count as the signal that a new value is waiting.
            i_InterruptCounter++;
        }

        /// <summary>
        /// This function maps the main chronometer function i_InitChrono().
        /// </summary>
        private static void initChrono(cl_PCI3009 PCI3009, ref Byte chronoMode, ref Byte timingUnit, ref Int64 timingInterval, ref Int64 realTimingInterval)
        {
            Int32 iReturnValue=0;
            // getParameter keeps asking until the input parses and lies within the bounds, so
            // afterwards the mode is always 0..7 and the unit 0..4.
            Utils.Utils.getParameter<Byte>("\nGet the chronometer mode(0 to 7)", ref chronoMode, 0, 7);
            Utils.Utils.getParameter<Byte>("\nGet the timing unit:\n"
                                           +"0: ns\n"
                                           +"1: us\n"
                                           +"2: ms\n"
                                           +"3: s\n"
                                           +"4: mn", 
                                           ref timingUnit,
                                           0,
                                           4);
            String timingIntervalString="\nGet the timing interval:\n"
                                         +"+--------------+--------------------------+--------------------------+\n"
                                         +"| b_TimingUnit | dw_TimingInterval (min.) | dw_TimingInterval (max.) |\n"
                                         +"+--------------+--------------------------+--------------------------+\n"
                                         +"| ns (0)       | 50                       | 4294967295               |\n"
                                         +"+--------------+--------------------------+--------------------------+\n"
                                         +"| us (1)       |  1                       |  107374182               |\n"
                                         +"+--------------+--------------------------+--------------------------+\n"
                                         +"| ms (2)       |  1                       |     107374               |\n"
                                         +"+--------------+--------------------------+--------------------------+\n"
                                         +"|  s (3)       |  1                       |        107               |\n"
                                         +"+--------------+--------------------------+--------------------------+\n"
                                         +"| mn (4)       |  1                       |          2               |\n"
                                         +"+--------------+--------------------------+--------------------------+\n";
            // Only the overall bound of 0 to 4294967295 is checked here. The per-unit limits shown
            // in the table are not checked by this call, so a value outside them reaches
            // i_InitChrono, and a nonzero return from it is thrown below.
            Utils.Utils.getParameter<Int64>(timingIntervalString, ref timingInterval, 0, 4294967295L);

            // The driver writes realTimingInterval through its ref parameter.
            iReturnValue = PCI3009.i_InitChrono(chronoMode,
                                                timingUnit,
                                                timingInterval,
                                                ref realTimingInterval);
            if (iReturnValue != 0)
            {
                // The throw carries the driver's code up to Main's catch, which is followed by the
                // shutdown steps.
                throw new System.Exception("\ni_InitChrono: Error = " + iReturnValue);
            }
        }

        /// <summary>
        /// Main function
        /// </summary>
        static void Main(string[] args)
        {
            Int32 iReturnValue = 0;

            // public chrono declaration.
            //===============
            Byte     b_ChronoMode = 0;
            Byte     b_TimingUnit = 0;
            Int64    dw_TimingInterval = 0;
            Int64    dw_RealTimingInterval = 0;
            // These are the outputs of i_ConvertChronoValue, and both loop branches that print a
            // value reuse them.
            Int64    dw_Hours = 0;
            Byte     b_Minutes = 0;
            Byte     b_Seconds = 0;
            Int64    ui_mSeconds = 0;
            Int64    ui_uSeconds = 0;
            Int64    ui_nSeconds = 0;

            // Select interrupt declaration.
            //===============
            Byte     enableInterrupt = 0;

            // Stays null when interrupts are off. The loop only reads its members when
            // enableInterrupt is nonzero.
            Program  interruptConfiguration = null;
            // Declared outside the try so the shutdown code after the catch can still use it.
            cl_PCI3009 PCI3009 = new cl_PCI3009();
            // Counts the interrupts already shown. It is compared with the handler's counter to
            // spot new values.
            Int32    localInterruptCounter = 0;

            // chrono declaration.
            //===============            
            Int64 timeout = 0;
            // Starts at 0, so a first status of 0 equals it and "Measurement not started." is not
            // printed on the first pass.
            Byte b_OldChronosStatus = 0;

            // Display console head.
            //======================
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| APCI-3009 ChronoRead example:                     |");
            Console.Write("\n| Initialise chronometer                            |");
            Console.Write("\n| Select chronometer mode                           |");
            Console.Write("\n| Read chronometer value with/without interrupt     |");
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| Press any key for start the sample                |");
            Console.Write("\n+---------------------------------------------------+\n");
            // Waits until the banner has been read. ReadKey consumes the key, so the KeyAvailable
            // check in the loop does not stop the sample at once.
            Console.ReadKey();

            try
            {
                // Open the board (function prototype is declare in Utils.cs).
                //==============
                if (Utils.Utils.openBoard(PCI3009) == false)
                {
                    // A step of openBoard after the open may have failed, so the board is closed.
                    PCI3009.i_CloseBoard();
                    // Keeps openBoard's error message visible until a key is pressed.
                    Console.ReadKey();
                    // Returning here skips the disable, reset and close steps at the end of Main,
                    // which is why the board is closed just above.
                    return;
                }

                Utils.Utils.getParameter<Byte>("\nEnable interrupt?\n\t0 -> no\n\t1 -> yes\n",
                                               ref enableInterrupt,
                                               0,
                                               1);
                // This one choice decides the setup below, the argument passed to i_EnableChrono
                // and which loop branch runs.
                if (enableInterrupt != 0)
                {
                    // Attach the application handler to the event,
                    // if the EventHandler isn't defined the interrupts are dropped.
                    //============
                    interruptConfiguration = new Program(PCI3009);

                    // Set board Interrupt handler.
                    //===============
                    iReturnValue = PCI3009.i_SetBoardIntRoutine();
                    if (iReturnValue != 0) { throw new System.Exception("i_SetBoardIntRoutine error " + iReturnValue); }
                    Console.Write("\ni_SetBoardIntRoutine OK");
                }
                else
                {
                    // The timeout only feeds i_ReadChronoValue in the polling branch. In interrupt
                    // mode it stays 0.
                    Utils.Utils.getParameter<Int64>("Get timeout (0 to 65535)", ref timeout, 0, 65535);
                }

                // Mode, unit and interval are asked for and sent to the driver before the
                // chronometer is enabled.
                initChrono(PCI3009, ref b_ChronoMode, ref b_TimingUnit, ref dw_TimingInterval, ref dw_RealTimingInterval);
                // enableInterrupt (0 or 1) is passed as the second argument, so the same user
                // choice reaches the driver.
                iReturnValue = PCI3009.i_EnableChrono(1, enableInterrupt);
                if (iReturnValue != 0) { throw new System.Exception("\ni_EnableChrono: Error = " + iReturnValue); }

                //==============
                while (true)
                {
                    // Cleared on each pass before a status call fills it.
                    Byte b_ChronosStatus = 0;

                    // If key pressed, stop the sample.
                    //=========
                    if (Console.KeyAvailable == true) { throw new System.Exception("\nKey pressed, stop the sample\n"); }

                    // Retrieve the number of interrupt. If interrupt occurred displayed it
                    //======================
                    if ((enableInterrupt != 0) && (interruptConfiguration.i_InterruptCounter > localInterruptCounter))
                    {
                        // The count is taken before the value, so an interrupt arriving meanwhile
                        // is shown on a later pass.
                        localInterruptCounter =  interruptConfiguration.i_InterruptCounter;
                        // Converts the value the handler stored, not a fresh read from the board.
                        iReturnValue = PCI3009.i_ConvertChronoValue(interruptConfiguration.dw_ChronoValue,
                                                                    ref dw_Hours,
                                                                    ref b_Minutes,
                                                                    ref b_Seconds,
                                                                    ref ui_mSeconds,
                                                                    ref ui_uSeconds,
                                                                    ref ui_nSeconds);
                        if (iReturnValue != 0) { throw new System.Exception("\ni_ConvertChronoValue: Error = " + iReturnValue); }
                        // The number after # is the interrupt count that was copied just above.
                        Console.Write("\nChrono value {0}h {1}mn {2}s {3}ms {4}us {5}ns -- #{6}",
                                      dw_Hours,
                                      b_Minutes,
                                      b_Seconds,
                                      ui_mSeconds,
                                      ui_uSeconds,
                                      ui_nSeconds,
                                      localInterruptCounter);
                    }
                    else if (enableInterrupt != 0)
                    {
                        // Read the progress status of chronometer.
                        //=========
                        iReturnValue= PCI3009.i_GetChronoProgressStatus(ref b_ChronosStatus);
                        if (iReturnValue != 0) { throw new System.Exception("\ni_GetChronoProgressStatus: Error = "+iReturnValue); }
                        // Only changes are printed. For example, a status that stays 1 for many
                        // passes prints "Measurement started." once.
                        if (b_ChronosStatus != b_OldChronosStatus)
                        {
                            // The values 0 to 3 have messages here. Anything else is reported as
                            // undefined.
                            if (b_ChronosStatus == 0)      { Console.Write("\nMeasurement not started."); }
                            else if (b_ChronosStatus == 1) { Console.Write("\nMeasurement started."); }
                            else if (b_ChronosStatus == 2) { Console.Write("\nMeasurement stopped."); }
                            else if (b_ChronosStatus == 3) { Console.Write("\nAn overflow occurred."); }
                            else                           { Console.Write("\nb_ChronosStatus undefined"); }
                            // Remembering the printed status stops the same message from repeating
                            // on the next pass.
                            b_OldChronosStatus = b_ChronosStatus;
                        }
                    }
                    else
                    {
                        // Read and display immediately.
                        //================
                        Int64 dw_ChronoValue = 0;
                        // Called on every pass with the user's timeout. The status it returns
                        // decides whether a value follows.
                        iReturnValue = PCI3009.i_ReadChronoValue(timeout,
                                                                 ref b_ChronosStatus,
                                                                 ref dw_ChronoValue);
                        if (iReturnValue != 0) { throw new System.Exception("\ni_ReadChronoValue: Error = " + iReturnValue); }


                        // Status 2 prints no message here because the value itself is printed
                        // below. Unlike the interrupt branch, these messages repeat on every pass,
                        // not only on a change.
                        if (b_ChronosStatus == 0)      { Console.Write("\nMeasurement not started."); }
                        else if (b_ChronosStatus == 1) { Console.Write("\nMeasurement started."); }
                        else if (b_ChronosStatus == 3) { Console.Write("\nAn overflow occurred."); }
                        else if (b_ChronosStatus == 4) { Console.Write("\nA timeout occurred."); }
                        else if (b_ChronosStatus != 2) { Console.Write("\nb_ChronosStatus undefined"); }

                        // Convert 64 bits value in hours, min, sec, msec, usec, nsec.
                        // Display value.
                        //================
                        if (b_ChronosStatus == 2)
                        {
                            // Only status 2 leads to a conversion, so with 0, 1, 3 or 4 just the
                            // message is shown.
                            iReturnValue = PCI3009.i_ConvertChronoValue(dw_ChronoValue,
                                                                        ref dw_Hours,
                                                                        ref b_Minutes,
                                                                        ref b_Seconds,
                                                                        ref ui_mSeconds,
                                                                        ref ui_uSeconds,
                                                                        ref ui_nSeconds);
                            // A conversion failure ends the loop like any other driver error.
                            if (iReturnValue != 0) { throw new System.Exception("\ni_ConvertChronoValue: Error = " + iReturnValue); }
                            Console.Write("\nChrono value {0}h {1}mn {2}s {3}ms {4}us {5}ns",
                                          dw_Hours,
                                          b_Minutes,
                                          b_Seconds,
                                          ui_mSeconds,
                                          ui_uSeconds,
                                          ui_nSeconds);
                        }
                    }
                }//while
            }
            catch (System.Exception ex)
            {
                // Display Exception.
                //=============
                Console.Write(ex.Message);
            }

            // Disable chrono measurement
            //=================
            iReturnValue = PCI3009.i_DisableChrono();
            // Shutdown errors are printed rather than thrown, so each later step still runs.
            if (iReturnValue != 0)
            {
                Console.Write("\ni_DisableChrono: Error = {0}", iReturnValue);
            }
            else
            {
                Console.Write("\ni_DisableChrono OK");
            }

            // reset the Interrupt handler if used
            if (enableInterrupt != 0)
            {
                // Runs only when the user turned on interrupts, undoing the i_SetBoardIntRoutine
                // call made during setup.
                iReturnValue = PCI3009.i_ResetBoardIntRoutine();
                if (iReturnValue != 0)
                {
                    Console.Write("\ni_ResetBoardIntRoutine: Error = {0}", iReturnValue);
                }
                else
                {
                    Console.Write("\ni_ResetBoardIntRoutine OK");
                }
            }

            // Close the board
            //================
            iReturnValue = PCI3009.i_CloseBoard();
            // Closing the board is the last driver call and runs whether or not the earlier
            // shutdown steps succeeded.
            if (iReturnValue != 0)
            {
                Console.Write("\ni_CloseBoard: Error = {0}", iReturnValue);
            }
            else
            {
                Console.Write("\ni_CloseBoard OK");
            }

            // Pauses two seconds so the final status messages stay readable before the program
            // exits.
            Thread.Sleep(2000);
        }//Main
    }
}
