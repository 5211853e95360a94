using System;
using PCI3009_NET;

namespace Read1AnalogInput
{
    class Program
    {
        /// <summary>
        /// Written by the interrupt handler and read and reset by Main. The two only communicate
        /// through this counter, _digitalValue and _analogValue.
        /// </summary>
        public static int _interruptCount;
        public static byte _channel;
        public static double _analogValue;
        public static cl_PCI3009 _PCI3009;
        public static Int64 _digitalValue;
        #region Handlers
        /// <summary>
        /// Runs when the board raises an interrupt after a conversion started with the interrupt
        /// flag set. It keeps the first value the driver delivers in _digitalValue, converts it
        /// into _analogValue and then increments _interruptCount, which Main polls to know the
        /// sample is ready.
        /// </summary>
        public static void v_Interrupt(object sender, cl_PCI3009.cl_EventHandlerArgs e)
        {
            Int32 i32_RetVal = 0;

            // Only e.dw_Value[0] is used because a single channel is read per conversion. _channel
            // must still hold the channel given to i_AnalogInputInitChannel, so the conversion
            // applies that channel's gain and polarity.
            i32_RetVal = _PCI3009.i_AnalogInputConvertDigitalToRealAnalogValue(_channel, e.dw_Value[0], ref _analogValue);

            if (i32_RetVal != 0)
            {
                Console.WriteLine("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: Error = " + i32_RetVal.ToString());
            }
            _digitalValue = e.dw_Value[0];
            // Increment last, so Main does not see a new count before _digitalValue and
            // _analogValue have been written.
            _interruptCount++;
        }
        #endregion

        static void Main(string[] args)
        {
            Int32 i32_RetVal;
            byte u8_InterruptMode = 0;
            int eventCount = 0;
            // The board object is static so the interrupt handler can reach it through _PCI3009.
            _PCI3009 = new cl_PCI3009();
            Console.Write("\nRead a single channel.");
            // open and initialize the PCI-3009
            if (!Utils.Utils.openBoard(_PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                _PCI3009.i_CloseBoard();
                Console.ReadKey();
                return;
            }
            try
            {
                // The mode must be set before the channel is initialised. A -3 result means a
                // conversion is still running, and the mode cannot be changed then.
                i32_RetVal = _PCI3009.i_AnalogInputInitMode(Utils.Utils.getAnalogInputMode());
                if (i32_RetVal == -1)
                {
                    throw new Exception("\ni_AnalogInputInitMode: The handle parameter of the board is wrong");
                }
                if (i32_RetVal == -2)
                {
                    throw new Exception("\ni_AnalogInputInitMode: Wrong single/diff mode");
                }
                if (i32_RetVal == -3)
                {
                    throw new Exception("\ni_AnalogInputInitMode: A conversion is already started");
                }
                if (i32_RetVal != 0)
                {
                    throw new Exception("\ni_AnalogInputInitChannel: Error = " + i32_RetVal.ToString());
                }
                Console.WriteLine("\ni_AnalogInputInitMode OK");
                _channel = 0;
                // 0 to 15 covers the 16 channels that getChannelCount also allows.
                Utils.Utils.getParameter("\nEnter channel to read:\n", ref _channel, (byte)0, (byte)15);
                i32_RetVal = _PCI3009.i_AnalogInputInitChannel(_channel, Utils.Utils.getAnalogInputGain(_channel), Utils.Utils.getAnalogInputPolarity(_channel));
                if (i32_RetVal != 0)
                {
                    throw new Exception("\ni_AnalogInputInitChannel: Error = " + i32_RetVal.ToString());
                }
                Console.WriteLine("\ni_AnalogInputInitChannel channel " + _channel.ToString() + " OK");
                byte u8_ConvertTimeUnit = Utils.Utils.getConvertTimeUnit();
                Int32 i32_ConvertTimeValue = Utils.Utils.getConvertTimeValue();
                u8_InterruptMode = Utils.Utils.getInterruptMode();
                // In interrupt mode, the routine must be installed before any read that uses the
                // interrupt flag. Otherwise i_AnalogInputRead1Channel returns -7.
                if (u8_InterruptMode == 1)
                {
                    // Install the interrupt routine of the board
                    i32_RetVal = _PCI3009.i_SetBoardIntRoutine();
                    if (i32_RetVal != 0)
                    {
                        throw new Exception("\ni_SetBoardIntRoutine: Error = " + i32_RetVal.ToString());
                    }
                   // Register the board EventHandler to the interrupt handler
                    _PCI3009.e_EventHandlerDelegate += new cl_PCI3009.v_EventHandlerDelegate(v_Interrupt);

                    // And now enable the event handler
                     _PCI3009.b_EventHandlerInitialised = 1;
                }
                // Every sample is printed from this saved position, so each one overwrites the
                // line before it instead of scrolling.
                int x = Console.CursorLeft;
                int y = Console.CursorTop;
                do
                {
                     // In interrupt mode, this call starts the conversion and the value comes back
                     // through v_Interrupt. Otherwise the raw value is returned in _digitalValue.
                     i32_RetVal = _PCI3009.i_AnalogInputRead1Channel(_channel, u8_ConvertTimeUnit, i32_ConvertTimeValue, u8_InterruptMode, ref _digitalValue);
                    if (i32_RetVal == -1)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: The handle parameter of the board is wrong");
                    }
                    if (i32_RetVal == -2)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: Wrong channel number");
                    }
                    if (i32_RetVal == -3)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: Channel not initialised");
                    }
                    if (i32_RetVal == -4)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: Wrong convert time unit");
                    }
                    if (i32_RetVal == -5)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: Wrong convert time");
                    }
                    if (i32_RetVal == -6)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: Wrong interrupt flag");
                    }
                    if (i32_RetVal == -7)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: Interrupt routine not installed see function \"i_PCI3009_SetBoardIntRoutine\"");
                    }
                    if (i32_RetVal == -8)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: A conversion is already started");
                    }

                    if (i32_RetVal != 0)
                    {
                        throw new Exception("\ni_AnalogInputRead1Channel: Error = " + i32_RetVal.ToString());
                    }
                    if (u8_InterruptMode != 0)
                    {
                        // Waiting for the interrupt handler is called by the thread to get the data and convert it to a real value
                        while (_interruptCount == eventCount)  
                            System.Threading.Thread.Sleep(100);
                        // eventCount is always 0 here, so this puts the counter back to 0 and the
                        // next pass waits for a new interrupt.
                        _interruptCount = eventCount;
                    }
                    else
                    {
                        i32_RetVal = _PCI3009.i_AnalogInputConvertDigitalToRealAnalogValue(_channel, _digitalValue, ref _analogValue);

                        if (i32_RetVal == -1)
                        {
                            throw new Exception("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: The handle parameter of the board is wrong");
                        }

                        if (i32_RetVal == -2)
                        {
                            throw new Exception("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: Wrong channels number selection ");
                        }

                        if (i32_RetVal == -3)
                        {
                            throw new Exception("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: Wrong channel index 0 number");
                        }

                        if (i32_RetVal != 0)
                        {
                            throw new Exception("\ni_AnalogInputConvertMoreDigitalToRealAnalogValues: Error = " + i32_RetVal.ToString());
                        }
                    }
                    Console.SetCursorPosition(x, y);
                    // The trailing spaces clear any leftover characters from a longer earlier
                    // line. In interrupt mode, both values come from the handler.
                    Console.Write("\nChannel {0} = 0x{1:X} = {2}              ", _channel, _digitalValue, _analogValue.ToString("0.0000"));
                } while (!Console.KeyAvailable);
                // The key that stopped the loop is read, so the final key wait waits for a new one.
                Console.ReadKey(true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            // The interrupt routine is removed only if it was requested, and this happens before
            // the board is closed. It also runs after an exception, as long as interrupt mode was
            // chosen.
            if (u8_InterruptMode != 0)
            {
                i32_RetVal = _PCI3009.i_ResetBoardIntRoutine();
                if (i32_RetVal != 0)
                {
                    Console.Write("\ni_ResetBoardIntRoutine error = " + i32_RetVal.ToString());
                }
                else
                {
                    Console.Write("\ni_ResetBoardIntRoutine OK");
                }
            }
            // The board is closed on every path after openBoard succeeds, including after an
            // exception in the try block.
            i32_RetVal = _PCI3009.i_CloseBoard();
            if (i32_RetVal == 0)
            {
                Console.Write("\ni_CloseBoard OK");
            }
            else if (i32_RetVal == -1)
            {
                Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong");
            }
            else
            {
                Console.Write("\ni_CloseBoard error = " + i32_RetVal.ToString());
            }
            Console.WriteLine("\nPress any key");
            Console.ReadKey();
        }
    }
}
