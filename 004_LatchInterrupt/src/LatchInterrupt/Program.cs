/*
 * Runs a console sample that sets up both counters of a board, arms latching on two external
 * strobes and prints the latched values each time an interrupt arrives. Main opens the board
 * through Utils.openBoard, then calls i_InitCounter, i_InitExternalStrobe for strobes 0 and 1,
 * i_SetBoardIntRoutine and i_EnableLatchInterrupt in that order. Each of these steps runs only
 * while i_Error is still 0. The Program instance hooks v_Interrupt to the driver object's event;
 * v_Interrupt stores latched values and increments a counter, and Main's loop polls that counter
 * to decide when to print. After the loop, Main disables the latch interrupt, removes the
 * interrupt routine if it was installed, and closes the board if it was opened.
 */
using System;
using PCI3009_NET;
using Utils; 

namespace LatchInterrupt {
    /// <summary>
    /// Holds the state that the interrupt handler writes and that Main's polling loop reads through
    /// the interruptClient instance.
    /// </summary>
    class Program {

        /// <summary>
        /// Counts every call to v_Interrupt, whatever its source or mask. Main only checks whether
        /// it has grown past the last shown count, so its absolute value does not matter.
        /// </summary>
        private int i_InterruptCounter;
	    /// <summary>
	    /// Keeps the last value stored for counter A until another A event replaces it, so a
	    /// printed line can pair a fresh B value with an older A value.
	    /// </summary>
	    private long dw_CounterAValue;
	    /// <summary>
	    /// Keeps the last value stored for counter B, in the same way as the A field.
	    /// </summary>
	    private long dw_CounterBValue;

        /// <summary>
        /// Subscribes v_Interrupt to the driver's event and sets the b_EventHandlerInitialised
        /// flag. Main builds this object before it opens the board and before i_SetBoardIntRoutine,
        /// so the handler is attached before any interrupt routine is installed.
        /// </summary>
        public Program(cl_PCI3009 PCI3009) {

            PCI3009.e_EventHandlerDelegate += new cl_PCI3009.v_EventHandlerDelegate(v_Interrupt);
            PCI3009.b_EventHandlerInitialised = 1;

            // Starting at 0 matches i_ShownInterruptCounter in Main, so the first interrupt raises
            // the count to 1 and is printed.
            i_InterruptCounter = 0;
        }

        /// <summary>
        /// Handles one driver event. Only source 1 is examined: masks 0x1 or 0x10001 store
        /// dw_Value[0] as counter A, masks 0x2 or 0x10002 store it as counter B, and any other mask
        /// stores nothing. The counter is incremented at the end in every case, so Main prints a
        /// line even when no stored value changed.
        /// </summary>
        public void v_Interrupt(object sender , cl_PCI3009.cl_EventHandlerArgs e) {
        //--------------------------------
        // Interrupt function
        //--------------------------------
        //--------------------------------
      
        // Is an counter interrupt ?
        // +++++++++++++++++++++++++
        switch (e.dw_InterruptSrc)
        {
            // Any other source goes to the outer default, and only the interrupt counter changes.
            case 1:
            {
                //--------------------------------
                // Check all interrupt cause
                // +++++++++++++++++++++++++
                switch (e.dw_InterruptMask)
                {
                    //--------------------------------
                    //Store the value of counter A 
                    // +++++++++++++++++++++++++
                    case 0x1:
                    // The two labels differ only in bit 16 (0x10000), so 0x1 and 0x10001 both
                    // store counter A.
                    case 0x10001:
                    {
                        // Only element 0 of dw_Value is read, and the B case reads the same
                        // element, so the mask alone decides which field receives it.
                        dw_CounterAValue = e.dw_Value[0];
                        break;
                    }

                	//--------------------------------
                    //Store the value of counter B 
                    // +++++++++++++++++++++++++
                    case 0x2:
                    // A mask with both low bits set, such as 0x3 or 0x10003, matches neither A nor
                    // B and stores nothing.
                    case 0x10002:
                    {
                        dw_CounterBValue = e.dw_Value[0];
                        break;
                    }  

                    default: break;

                }

                break;

            }

            default: break;

        }


        //--------------------------------
        // Increment interrupt counter
        // +++++++++++++++++++++++++
        i_InterruptCounter++;

    }

        /// <summary>
        /// Sets up the board as a chain of steps gated on i_Error. Once any step returns a nonzero
        /// code, the remaining setup steps and the polling loop are skipped. Cleanup is gated on
        /// b_InterruptRuning and b_BoardOpen instead, so whatever was set up is still undone after
        /// a later failure.
        /// </summary>
        static void Main(string[] args) {
            // Holds the result of the most recent driver call. 0 means success, and the negative
            // codes are turned into text by the switch that follows each call.
            int i_Error = 0;

            string strData;

            // Variable declaration

            byte b_StopEvent = 0;
            // The last interrupt count already printed. The loop prints only when the handler's
            // count is higher than this.
            int i_ShownInterruptCounter = 0;

            // Level chosen for strobe A, limited to 0 or 1 by the input loop, and passed as the
            // second argument of i_InitExternalStrobe.
            byte ExternalStrobeAAction = 0;
            byte ExternalStrobeBAction = 0;

            // Becomes 1 only after openBoard returns true, so i_CloseBoard at the end runs only
            // for a board that was opened.
            byte b_BoardOpen = 0;
            // Becomes 1 only when i_SetBoardIntRoutine returns 0. It alone decides whether
            // i_ResetBoardIntRoutine runs during cleanup, whatever i_Error holds by then.
            byte b_InterruptRuning = 0;

            // Instance of the PCI-3009 class
            cl_PCI3009 PCI3009 = new cl_PCI3009();

            // Create interrupt client
            Program interruptClient = new Program(PCI3009);
            //--------------------------------
            // Print info
            // +++++++++++++++++++++++++
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| APCI-3009 incremental counter SAMPLE30:           |");
            Console.Write("\n| Initialise counter                                |");
            Console.Write("\n| 1*32-Bit counter / simple mode / hysteresis ON    |");
            Console.Write("\n| Read counter with interrupt                       |");
            Console.Write("\n+---------------------------------------------------+");

            Console.Write("\n| Press any key for start the sample                |");
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n| Press any key to quit                             |");
            Console.Write("\n+---------------------------------------------------+");
            Console.Write("\n");
            // Waits for one key before touching the board, so the banner stays readable.
            Console.ReadKey();

            //--------------------------------
            // Open board
            //--------------------------------
            if (Utils.Utils.openBoard(PCI3009) == false)
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                // Keeps the message printed by openBoard on screen until a key is pressed.
                Console.ReadKey();
                return;
            }
            // This line is reached only when openBoard returned true, so from here on cleanup must
            // close the board.
            b_BoardOpen = 1;

            //--------------------------------
            // Configure and initialise the 
            // counter area
            // +++++++++++++++++++++++++

            if(i_Error == 0)
            {

                // Initialise the counter area 
                // +++++++++++++++++++++++++++
                i_Error = PCI3009.i_InitCounter(cl_PCI3009.PCI3009_32BIT_COUNTER, //Counter range
                                                cl_PCI3009.PCI3009_SIMPLE_MODE, //First counter operating mode
                                                cl_PCI3009.PCI3009_HYSTERESIS_ON, //First counter operating option
                                                cl_PCI3009.PCI3009_SIMPLE_MODE, //Second counter operating mode
                                                cl_PCI3009.PCI3009_HYSTERESIS_ON); //Second counter operating option



                // Error analyse
                // +++++++++++++
                switch (i_Error)
                {
                    // Only 0 lets the later steps run. Any other code leaves i_Error nonzero,
                    // which skips strobe setup, interrupt setup and polling and goes straight to
                    // cleanup.
                    case 0: 
                    {
                            Console.Write("\ni_InitCounter OK");	  
                            break;
                    }
                    case -1: 
                    {
                        Console.Write("\ni_InitCounter: The handle parameter of the board is wrong"); 
                        break;
                    }
                    case -2: 
                    {
                        Console.Write("\ni_InitCounter: The module is not a counter module"); 
                        break;
                    }
                    case -3: 
                    {
                        Console.Write("\ni_InitCounter: The selected counter range is wrong"); 
                        break;
                    }
                    case -4: 
                    {
                        Console.Write("\ni_InitCounter: The selected first counter operating mode is wrong"); 
                        break;
                    }
                    case -5: 
                    {
                        Console.Write("\ni_InitCounter: The selected first counter operating option is wrong"); 
                        break;
                    }
                    case -6: 
                    {
                        Console.Write("\ni_InitCounter: The selected second counter operating mode is wrong"); 
                        break;
                    }
                    case -7: 
                    {
                        Console.Write("\ni_InitCounter: The selected second counter operating option is wrong"); 
                        break;
                    }
                    // Codes not listed above are printed as a number and still stop all later
                    // setup steps.
                    default: 
                    {
                        Console.Write("\ni_InitCounter: Error = {0}", i_Error); 
                        break;
                    }
                }
            }



             //--------------------------------
            // Initialise counter external strobe A
            //--------------------------------

            if(i_Error == 0)
            { 


                // Get the external strobe action level
                // ++++++++++++++++++++++++++++++++
                Console.Write("\nGet the external strobe A action level");
                Console.Write("\n   0 : Low edge latch");
                Console.Write("\n   1 : High edge latch\n");

                // Repeats until 0 or 1 is read. Text that Convert.ToByte rejects, such as "x" or
                // "256", becomes byte.MaxValue (255), which fails the >= 2 test and prompts again.
                do
                {
                    strData = Console.ReadLine();
                    try
                    {

                        //Convert strData to ExternalStrobeAAction
                        ExternalStrobeAAction = Convert.ToByte(strData);
                    }
                    catch (Exception)
                    {
                        // Out of range, so the level is asked for again
                        ExternalStrobeAAction = byte.MaxValue;
                    }
                }
                while (ExternalStrobeAAction < 0 || ExternalStrobeAAction >= 2);


                // Initialise external strobe A 
                // ++++++++++++++++++++++++++++++++
                i_Error = PCI3009.i_InitExternalStrobe(0, ExternalStrobeAAction);



                // Error analyse
                // +++++++++++++
                switch (i_Error)
                {
                    // Here the first argument 0 selects strobe A. This block runs only when
                    // i_InitCounter returned 0, so the "not initialised" code -3 is reported but
                    // not expected on this path.
                    case 0: 
                    {
                        Console.Write("\ni_InitExternalStrobe OK");
                        break;
				    }
                    case -1: 
                    {
                        Console.Write("\ni_InitExternalStrobe: The handle parameter of the board is wrong"); 
                        break;
                    }
                    case -2: 
                    {
                        Console.Write("\ni_InitExternalStrobe: The module is not a counter module"); 
                        break;
                    }
                    case -3: 
                    {
                        Console.Write("\ni_InitExternalStrobe: Counter not initialised see function i_InitCounter"); 
                        break;
                    }
                    case -4: 
                    {
                        Console.Write("\ni_InitExternalStrobe: External strobe selection is wrong"); 
                        break;
                    }
                    case -5: 
                    {
                        Console.Write("\ni_InitExternalStrobe: External strobe level parameter is wrong"); 
                        break;
                    }
                    // Like the counter step, any nonzero code here skips strobe B and everything
                    // after it.
                    default: 
                    {
                        Console.Write("\ni_InitExternalStrobe: Error = {0}", i_Error); 
                        break;
                    }
                }
            }

            //--------------------------------
            // Initialise counter external strobe B
            //--------------------------------

            if(i_Error == 0)
            { 

                // Get the external strobe action level
                // ++++++++++++++++++++++++++++++++
                Console.Write("\nGet the external strobe B action level");
                Console.Write("\n   0 : Low edge latch");
                Console.Write("\n   1 : High edge latch\n");

                // Uses the same loop as strobe A: an entry that is not 0 or 1 is replaced by 255
                // and the prompt repeats.
                do
                {
                    strData = Console.ReadLine();
                    try
                    {

                        //Convert strData to ExternalStrobeBAction
                        ExternalStrobeBAction = Convert.ToByte(strData);
                    }
                    catch (Exception)
                    {
                        // Out of range, so the level is asked for again
                        ExternalStrobeBAction = byte.MaxValue;
                    }
                }
                while (ExternalStrobeBAction < 0 || ExternalStrobeBAction >= 2);

                // Initialise external strobe B 
                // ++++++++++++++++++++++++++++++++
                i_Error = PCI3009.i_InitExternalStrobe(1, ExternalStrobeBAction);



                // Error analyse
                // +++++++++++++
                switch (i_Error)
                {
                    // Same codes as for strobe A. The call above passes 1 as its first argument,
                    // so it configures strobe B.
                    case 0: 
                    {
                        Console.Write("\ni_InitExternalStrobe OK");
                        break;
				    }
                    case -1: 
                    {
                        Console.Write("\ni_InitExternalStrobe: The handle parameter of the board is wrong"); 
                        break;
                    }
                    case -2: 
                    {
                        Console.Write("\ni_InitExternalStrobe: The module is not a counter module"); 
                        break;
                    }
                    case -3: 
                    {
                        Console.Write("\ni_InitExternalStrobe: Counter not initialised see function i_InitCounter"); 
                        break;
                    }
                    case -4: 
                    {
                        Console.Write("\ni_InitExternalStrobe: External strobe selection is wrong"); 
                        break;
                    }
                    case -5: 
                    {
                        Console.Write("\ni_InitExternalStrobe: External strobe level parameter is wrong"); 
                        break;
                    }
                    default: 
                    {
                        Console.Write("\ni_InitExternalStrobe: Error = {0}", i_Error); 
                        break;
                    }
                }
            }

           
            //--------------------------------
            // Set board interrupt Routine
            // +++++++++++++++++++++++++


            if(i_Error == 0)
            {   
                // Initialise interrupt routine
                // +++++++++++++++++++++++++
                i_Error = PCI3009.i_SetBoardIntRoutine();


                // Error analyse
                // +++++++++++++
                switch (i_Error)
                {
                    // This is the only place that sets b_InterruptRuning, so a failed install is
                    // never followed by a reset call during cleanup.
                    case 0: {
                            Console.Write("\ni_SetBoardIntRoutine OK");
                            b_InterruptRuning = 1;
                            break;
                    }
                    case -1: {
                        Console.Write("\ni_SetBoardIntRoutine: The handle parameter of the board is wrong"); 
                        break;
                    }
                    case -2: {
                        Console.Write("\ni_SetBoardIntRoutine: Function call level error"); 
                        break;
                    }
                    case -3: {
                        Console.Write("\ni_SetBoardIntRoutine: Wrong calling mode"); 
                        break;
                    }
                    case -4: {
                        Console.Write("\ni_SetBoardIntRoutine: Interrupt function already installed for this board"); 
                        break;
                    }
                    case -5: {
                        Console.Write("\ni_SetBoardIntRoutine: Interrupt installation error"); 
                        break;
                    }
                    default: {
                        Console.Write("\ni_SetBoardIntRoutine: Error = {0}", i_Error); 
                        break;
                    }
                }
            }

            //--------------------------------
            // Configure interrupt
            // +++++++++++++++++++++++++

            if(i_Error == 0)
            {           


                // Initialise interrupt
                // +++++++++++++++++++++++++
                i_Error = PCI3009.i_EnableLatchInterrupt();
                // Error analyse
                // +++++++++++++
                switch (i_Error)
                {
                    // Enabling comes after i_SetBoardIntRoutine. The -4 text names that routine as
                    // a prerequisite, and the i_Error gate has already ensured it succeeded.
                    case 0: {
                            Console.Write("\ni_EnableLatchInterrupt OK");	  						  
                            break;
                    }
                    case -1: {
                        Console.Write("\ni_EnableLatchInterrupt: The handle parameter of the board is wrong"); 
                        break;
                    }
                    case -2: {
                        Console.Write("\ni_EnableLatchInterrupt: The module is not a counter module"); 
                        break;
                    }
                    case -3: {
                        Console.Write("\ni_EnableLatchInterrupt: Counter not initialised see function i_InitCounter"); 
                        break;
                    }
                    case -4: {
                        Console.Write("\ni_EnableLatchInterrupt: Interrupt routine not installed see function i_SetBoardIntRoutine"); 
                        break;
                    }
                    default: {
                        Console.Write("\ni_EnableLatchInterrupt: Error = {0}", i_Error); 
                        break;
                    }
                }
            }


            //--------------------------------
            // Read counter with interrupt
            // +++++++++++++++++++++++++
            while((i_Error == 0) && (b_StopEvent == 0))
            {
                //--------------------------------
                // Any key pressed ?
                // +++++++++++++++++++++++++
                if(Console.KeyAvailable)
                {
                    // The key is read, so the final key wait waits for a new one.
                    Console.ReadKey(true);
                    // Setting b_StopEvent ends the loop after this pass. The interrupt check below
                    // still runs once more, so a final pending count is printed.
                    b_StopEvent = 1;
                }

                //--------------------------------
                // If an interrupt occur since the last display
                // +++++++++++++++++++++++++
                if(interruptClient.i_InterruptCounter > i_ShownInterruptCounter)
                {
                    // The count is copied before printing, so interrupts that arrive during the
                    // print are shown on a later pass. If several arrive between passes, only one
                    // line is printed; for example, the count jumps from 3 to 5 and only 5
                    // appears.
                    i_ShownInterruptCounter = interruptClient.i_InterruptCounter;
                    //--------------------------------
                    // Display latch result
                    // +++++++++++++++++++++++++
                    
                    Console.Write("\nCounter Latch A value = {0} Counter Latch B value = {1} interrupt counter = {2} ", 
                                   interruptClient.dw_CounterAValue, interruptClient.dw_CounterBValue, i_ShownInterruptCounter);

                    


                }

  
            }


            //--------------------------------
            // Disable interrupt
            // +++++++++++++++++++++++++
            if(i_Error == 0)
            {
    
                // Disable interrupt
                // +++++++++++++++++++
                i_Error = PCI3009.i_DisableLatchInterrupt();

                // Error analyse
                // +++++++++++++
                switch (i_Error)
                {
                    // Disabling runs only if i_Error is still 0, meaning every setup step and the
                    // loop finished without error. After a setup failure this step is skipped.
                    case 0: {
                            Console.Write("\ni_DisableLatchInterrupt OK");
                            break;
                    }
                    case -1: {
                        Console.Write("\ni_DisableLatchInterrupt: The handle parameter of the board is wrong"); 
                        break;
                    }
                    case -2: {
                        Console.Write("\ni_DisableLatchInterrupt: The module is not a counter module"); 
                        break;
                    }
                    case -3: {
                        Console.Write("\ni_DisableLatchInterrupt: Counter not initialised see function i_InitCounter"); 
                        break;
                    }
                    default: {
                        Console.Write("\ni_DisableLatchInterrupt: Error = {0}", i_Error); 
                        break;
                    }

                }
            }

            //--------------------------------
            // Reset board interrupt Routine
            // +++++++++++++++++++++++++
            if(b_InterruptRuning == 1)
            {
                // Reset interrupt routine
                // +++++++++++++++++++++++++
                i_Error = PCI3009.i_ResetBoardIntRoutine();

 
    

                // Error analyse
                // +++++++++++++
                switch (i_Error)
                {
                    // Runs whenever the routine was installed, even if i_Error is nonzero. It
                    // overwrites i_Error, and the close step below overwrites it again.
                    case 0: {
                            Console.Write("\ni_ResetBoardIntRoutine OK");
                            break;
                    }
                    case -1: {
                        Console.Write("\ni_ResetBoardIntRoutine: The handle parameter of the board is wrong"); 
                        break;
                    }
                    case -2: {
                        Console.Write("\ni_ResetBoardIntRoutine: Function call level error"); 
                        break;
                    }
                    case -3: {
                        Console.Write("\ni_ResetBoardIntRoutine: Interrupt function nor installed for this board"); 
                        break;
                    }
                    default: {
                        Console.Write("\ni_ResetBoardIntRoutine: Error = {0}", i_Error); 
                        break;
                    }
                }
            }

           

           
	        //--------------------------------
            // Close the board
            //--------------------------------
            if(b_BoardOpen == 1)
            { 
                // Close PCI3009 board
                // +++++++++++++++++++    
                i_Error = PCI3009.i_CloseBoard();



                // Error analyse
                // +++++++++++++
                switch (i_Error)
                {
                    // The close step runs whenever openBoard succeeded, however the steps after it
                    // turned out.
                    case 0: 
                    {
                        Console.Write("\ni_CloseBoard OK");
                        break;
                    }
                    case -1: 
                    {
                        Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong"); 
                        break;
                    }
                    default: 
                    {
                        Console.Write("\ni_CloseBoard: Error = {0}", i_Error); 
                        break;
                    }
                }
            }
            Console.WriteLine("\nPress any key");
            // Keeps the cleanup results on screen until a key is pressed.
            Console.ReadKey();
        }
    }
}
