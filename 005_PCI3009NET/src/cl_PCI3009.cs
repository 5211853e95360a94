/*
 * Wraps the native pci3009.dll driver so that each instance drives one PCI3009 board. An instance
 * stores the handle it gets from i_OpenBoardViaIdentifer or i_OpenBoardViaIndex in dw_BoardHandle
 * and passes it to every board-specific import, so an open must succeed before any of those calls.
 * Most wrappers convert the driver's UInt32 results into Int64 and cut Int64 or int arguments down
 * to UInt32 or ushort, and they return the driver's status unchanged, with 0 counting as success.
 * Interrupts come in through a delegate registered by i_SetBoardIntRoutine or
 * i_SetBoardIntRoutineNew. v_InterruptFunction copies the driver's data into a cl_EventHandlerArgs
 * and raises e_EventHandlerDelegate once the public flag b_EventHandlerInitialised is 1.
 */
namespace PCI3009_NET
{
    using System;
    using System.Runtime.InteropServices;

    //-----------------------------------------------------------------------------
    // CLASS   : cl_PCI3009
    // PURPOSE : Implements all functions for the PCI board PCI3009
    //-----------------------------------------------------------------------------
    public class cl_PCI3009
    {
        /* Interface Mode */
        public const UInt64 PCI3009_INCREMENTAL_COUNTER = 0x53490000;	//SI
        public const UInt64 PCI3009_SSI_COUNTER = 0x534F0000;		    //SO
        public const UInt64 PCI3009_DIGITAL_IO = 0x44490000;			    //DI
        /// <summary>
        /// Byte flags 0 and 1, the same type as the wrappers' flag parameters such as
        /// b_InterruptEnable, so they can be passed without a cast.
        /// </summary>
        public const byte PCI3009_DISABLE = 0;						//disable value
        public const byte PCI3009_ENABLE = 1;						//enable value
        public const byte PCI3009_SYNCHRONOUS_MODE = 1;				// Synchronous mode
        public const byte PCI3009_ASYNCHRONOUS_MODE = 0;				// Asynchronous mode
        /// <summary>
        /// The counter-range codes are 16 and 0. The 32-bit range is passed as 0, not 32, so the
        /// number in a name is not the value sent to i_InitCounter.
        /// </summary>
        public const byte PCI3009_16BIT_COUNTER = 16;
        public const byte PCI3009_32BIT_COUNTER = 0;
        /// <summary>
        /// These mode codes reuse values found elsewhere in this class: QUADRUPLE_MODE is 0 like
        /// PCI3009_32BIT_COUNTER and PCI3009_DISABLE. A constant's meaning therefore comes only
        /// from the argument position it is passed in.
        /// </summary>
        public const byte PCI3009_QUADRUPLE_MODE = 0;
        public const byte PCI3009_DOUBLE_MODE	= 3;
        public const byte PCI3009_SIMPLE_MODE = 0x0F;
        public const byte PCI3009_DIRECT_MODE = 0x80;
        /// <summary>
        /// HYSTERESIS_ON has the value 0x60, the same as PCI3009_INCREMENT below. The two cannot be
        /// told apart by value, only by the parameter that receives them.
        /// </summary>
        public const byte PCI3009_HYSTERESIS_ON = 0x60;
        public const byte PCI3009_HYSTERESIS_OFF = 0x00;
        public const byte PCI3009_INCREMENT = 0x60;
        public const byte PCI3009_DECREMENT = 0x00;
        /// <summary>
        /// Latch is 1 and clear is 0, the same pair of values as PCI3009_HIGH and PCI3009_LOW, so a
        /// mixed-up argument still compiles and goes to the driver.
        /// </summary>
        public const byte PCI3009_LATCH_COUNTER = 1;
        public const byte PCI3009_CLEAR_COUNTER = 0;
        public const byte PCI3009_LOW = 0;
        public const byte PCI3009_HIGH = 1;
        /// <summary>
        /// Six consecutive codes, 0 to 5, one for each pairing of edge and action that the names
        /// spell out. They fit the byte b_ReferenceAction argument of i_InitIndex.
        /// </summary>
        public const byte PCI3009_HIGH_EDGE_CLEAR_COUNTER = 0;
        public const byte PCI3009_HIGH_EDGE_LATCH_COUNTER = 1;
        public const byte PCI3009_LOW_EDGE_CLEAR_COUNTER = 2;
        public const byte PCI3009_LOW_EDGE_LATCH_COUNTER = 3;
        public const byte PCI3009_HIGH_EDGE_LATCH_AND_CLEAR_COUNTER	= 4;
        public const byte PCI3009_LOW_EDGE_LATCH_AND_CLEAR_COUNTER = 5;
        /// <summary>
        /// Source selectors 0 and 1, in the form taken by the byte b_SourceSelection of
        /// i_SetIndexAndReferenceSource.
        /// </summary>
        public const byte PCI3009_SOURCE_0 = 0;
        public const byte PCI3009_SOURCE_1 = 1;
        /// <summary>
        /// Binary is 1 and Gray is 0. This is the byte coding-format value that i_InitSSI forwards
        /// as b_SSICountingMode.
        /// </summary>
        public const byte PCI3009_BINARY_MODE = 1;
        public const byte PCI3009_GRAY_MODE = 0;

        // Analog Input
        public const byte PCI3009_SINGLE = 0;
        /// <summary>
        /// DIFF (1) and SINGLE (0) suit b_SingelDiffMode of i_AnalogInputInitMode. CONTINUOUS
        /// shares the value 1, so once again only the argument position gives the value its
        /// meaning.
        /// </summary>
        public const byte PCI3009_DIFF = 1;
        public const byte PCI3009_CONTINUOUS = 1;
        /// <summary>
        /// Gain selectors are the codes 0 to 3, not the factors themselves: a gain of 10 is passed
        /// as 3 and a gain of 5 as 2.
        /// </summary>
        public const byte PCI3009_1_GAIN = 0;
        public const byte PCI3009_2_GAIN = 1;
        public const byte PCI3009_5_GAIN = 2;
        public const byte PCI3009_10_GAIN = 3;
        /// <summary>
        /// Polarity codes are BIPOLAR 0 and UNIPOLAR 1, for the b_Polarity argument of
        /// i_AnalogInputInitChannel.
        /// </summary>
        public const byte PCI3009_BIPOLAR = 0;
        public const byte PCI3009_UNIPOLAR = 1;
        /// <summary>
        /// Time-unit codes 1 to 3, given as b_ConvertTimeUnit or b_DelayTimeUnit in the analog
        /// input wrappers, next to a ushort time value counted in that unit.
        /// </summary>
        public const byte PCI3009_MICRO_SECOND = 1;
        public const byte PCI3009_MILLI_SECOND = 2;
        public const byte PCI3009_SECOND = 3;
        /// <summary>
        /// Delay-mode codes 1 and 2, for b_DelayMode of i_AnalogInputInitSequence.
        /// </summary>
        public const byte PCI3009_DELAY_MODE_1 = 1;
        public const byte PCI3009_DELAY_MODE_2 = 2;
        public const byte PCI3009_ONE_SHOT_TRIGGER = 1;
        public const byte PCI3009_TRIGGER_START_A_SERIES = 0x11;
        /// <summary>
        /// PCI3009_LOW_HIGH_FRONT is 6, which equals PCI3009_LOW_FRONT (4) OR PCI3009_HIGH_FRONT
        /// (2), so the combined setting is the two single-edge bits together.
        /// </summary>
        public const byte PCI3009_LOW_FRONT = 4;
        public const byte PCI3009_HIGH_FRONT = 2;
        public const byte PCI3009_LOW_HIGH_FRONT = 6;

        //TMRCPTWAT
        public const long PCI3009_TIMER = 0x00004010;			//configured in timer mode
        public const long PCI3009_UP_COUNTER = 0x000E0000;		//configured in up counter mode
        public const long PCI3009_DOWN_COUNTER = 0x000A0000;	//configured in down counter mode
        public const long PCI3009_WATCHDOG = 0x00000000;		//configured in watchdog mode

        /// <summary>
        /// Output-action words for dw_OutputAction of i_TmrCptWatInit, also cut to UInt32 by the
        /// wrapper. Each fits in 32 bits.
        /// </summary>
        public const long PCI3009_SET_LOW = 0x00001000;		    //sets the output signal to low level
        public const long PCI3009_SET_HIGH = 0x00000800;		//sets the output signal to high level
        public const  long PCI3009_FLIP_FLOP = 0x00002800;		//toggles the output signal

        #region Specific variables and Constantes for Event Handler

        /// <summary>
        /// Carries one interrupt to subscribers. v_InterruptFunction builds a new instance for
        /// every interrupt it receives, so a handler owns the object it is given. dw_Value starts
        /// as 128 zeros and is replaced by an array of the exact size only in the legacy
        /// full-transfer-buffer case. Fields that a given source and mask do not fill keep their
        /// defaults of 0.
        /// </summary>
        public class cl_EventHandlerArgs:EventArgs
        {
            //value of the channel where the interrupt occurred,
            //depends of the mode and the purpose of the interrupt
            public long dw_InterruptSrc;
            //value used to distinguish the different interrupt events
            //(underflow, overflow, ...)
            public long dw_InterruptMask;
            //size of dw_Buffer (if dw_InterruptSrc= ENUM_ANALOG_INPUT)
            public long dw_NumberOfValue;
            //buffer used to store the incoming events
            public long[] dw_Value = new long[128];
            /// <summary>
            /// Keeps its 4 elements except in the legacy full-buffer interrupt, where it is resized
            /// to the data count plus 4 and the data follows the four header words.
            /// </summary>
            public UInt32[] dw_LegacyArgs = new UInt32[4];	//LegacyArgs[2] and a Legacy Args[3] = pointer on dw_Value[0]
                                            //LegacyArgs[0] = seqsize*2
                                            //LegacyArgs[1] = seqsize*2
        }

        /// <summary>
        /// Signature that subscribers implement. The source argument is the cl_PCI3009 instance
        /// that received the interrupt.
        /// </summary>
        public delegate void v_EventHandlerDelegate(object source,cl_EventHandlerArgs Args);
        /// <summary>
        /// Raised from inside the native callback, so handlers run on whatever thread the driver
        /// uses to call v_InterruptFunction, not necessarily on the thread that subscribed.
        /// </summary>
        public event v_EventHandlerDelegate e_EventHandlerDelegate;
        /// <summary>
        /// Managed form of the driver's callback. It has no UnmanagedFunctionPointer attribute, so
        /// the marshaller uses the platform's default calling convention. The pointer arguments
        /// point into memory owned by the driver, and v_InterruptFunction reads them only during
        /// the call.
        /// </summary>
        unsafe delegate void v_FunctionName(
                       System.UInt32 dw_BoardHandle,   // handle to the board
                       System.UInt32 dw_InterruptSrc,  // Source of the interrupt
                       UInt32 dw_InterruptMask, // cause of the interrupt
                       UInt32 * pdw_Value,// values (underflow,...)
                       System.UInt32 dw_UserCallingMode,//legacy
                       UInt32 * pv_UserSharedMemory    // shared buffer
                       );

        //global variables
        public byte b_EventHandlerInitialised;// flag to prevent event throwing before initialisation

        #endregion

        // board handle returned by the call of the open board function
        uint dw_BoardHandle;

        // >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> 
        // Functions for communicating with Dlls of the PCI30xx BASE Software 
        // <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<

        [DllImport("msvcrt.dll")]
        private static extern int _controlfp(int IN_New, int IN_Mask);

        /// <summary>
        /// The handle is passed by ref straight into the dw_BoardHandle field, so the field is
        /// written by the driver itself. The wrapper resets it to 0 when the status is not 0.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_OpenBoardViaIdentifer(string pc_Identification,
            ref UInt32 pdw_BoardHandle);

        /// <summary>
        /// Same as the identifier variant except that the board is picked by index and the handle
        /// comes back as out.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_OpenBoardViaIndex(byte b_Index,
            out UInt32 pdw_DeviceHandle);

        /// <summary>
        /// Needs no board handle, so it can be called before any board is opened, for example to
        /// bound the index given to i_OpenBoardViaIndex.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetNumberOfBoards(out byte b_NumberOfBoards);

        /// <summary>
        /// The only public import. It needs no instance or handle: the board is chosen by index,
        /// and pc_Identifier is a caller-supplied byte buffer whose length goes in as
        /// dw_IdentifierStringSize.
        /// </summary>
        [DllImport("pci3009.dll")]
        public static extern int i_PCI3009_GetBoardInformation(
                byte b_BoardIndex,
                UInt32 dw_IdentifierStringSize,
                byte[] pc_Identifier,
                out UInt32 pdw_UINumber,
                out UInt32 pdw_DeviceNumber,
                out UInt32 pdw_BusNumber,
                out UInt32 pdw_BaseAddress0,
                out UInt32 pdw_BaseAddress1,
                out UInt32 pdw_BaseAddress2,
                out UInt32 pdw_BaseAddress3,
                out byte pb_Interrupt,
                out UInt32 pdw_ModuleConfiguration,
                out UInt32 pdw_Revision
        );

        /// <summary>
        /// Needs no board handle and works before any open.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetDLLVersion(out UInt32 dw_Version);

        /// <summary>
        /// Unlike the DLL version, this query goes through the board handle, so it needs an open
        /// board.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetDeviceDriverVersion(UInt32 dw_BoardHandle,
            out UInt32 dw_Version);

        /// <summary>
        /// Takes only the handle. The wrapper does not clear dw_BoardHandle afterwards.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_CloseBoard(UInt32 dw_BoardHandle);

        /// <summary>
        /// Takes only the handle. It is the counterpart of both registration imports below.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ResetBoardIntRoutine(
            UInt32 dw_BoardHandle); // handle to the board

        /// <summary>
        /// Legacy registration. Besides the delegate it takes a calling mode, a shared-buffer size
        /// and two buffer pointers passed by ref; i_SetBoardIntRoutine passes 0 for all of them.
        /// </summary>
        [DllImport("pci3009.dll")]
        private unsafe static extern int i_PCI3009_SetBoardIntRoutine(
                   System.UInt32 dw_BoardHandle,
                   System.UInt32 dw_UserCallingMode,
                   System.UInt32 dw_GlobalBufferSize,       // Size of the legacy buffer
                   ref System.UInt32 ppv_UserBufferRing0,   // pointer on legacy shared buffer ring0
                   ref System.UInt32 ppv_UserBufferRing3,   // pointer on legacy shared buffer ring0
                   v_FunctionName v_Function      // User interrupt Routine
                   );

        /// <summary>
        /// Newer registration, with only the handle and the delegate. It is used together with
        /// b_NewInterrupt = 1, which changes how v_InterruptFunction parses a mask-4 analog
        /// interrupt.
        /// </summary>
        [DllImport("pci3009.dll")]
        private unsafe static extern int i_PCI3009_SetBoardIntRoutineNew(
                   System.UInt32 dw_BoardHandle,
                   v_FunctionName v_Function      // User interrupt Routine
                   );
         
        /// <summary>
        /// A ushort array is blittable, so the marshaller pins it and the driver writes into the
        /// caller's array directly. dw_Size goes along unchanged.
        /// </summary>
        [DllImport("pci3009.dll")]
        private unsafe static extern int l_PCI3009_ReadSequenceData(
            System.UInt32 dw_BoardHandle,
            System.UInt32 dw_Size, 
            ushort[] data
            ); 

        /// <summary>
        /// Two byte selectors and three 32-bit words. The public wrapper takes the words as Int64
        /// and cuts them to UInt32 before this call.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_TmrCptWatInit(
            UInt32 dw_BoardHandle,	// Handle of board
            byte b_TmrCptWat,	// Use TmrCntWat 0 or 1
            UInt32 dw_OperatingMode, // timer/up-down counter or watchdog
            UInt32 dw_ReloadValue,	// Reload value
            byte b_TimeBase,		// Time base
            UInt32 dw_OutputAction, // hight/low, toogle
            byte b_InterruptEnable	// Enable(1)/Disable(0) IRQ
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_TmrCptWatEnable(
            UInt32 dw_BoardHandle, // Handle of board
            byte b_TmrCptWat	// Use TmrCntWat 0 or 1
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_TmrCptWatDisable(
            UInt32 dw_BoardHandle, // Handle of board
            byte b_TmrCptWat	// Use TmrCntWat 0 or 1
        );

        /// <summary>
        /// Four out results: the current value as UInt32 and three status bytes. The wrapper
        /// converts the UInt32 into an Int64 for the caller.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_TmrCptWatGetStatus(
            UInt32 dw_BoardHandle, // Handle of board
            byte b_TmrCptWat,	// Use TmrCntWat 0 or 1
            out UInt32 pdw_Value,	// pointer to Write a value current value
            out byte pb_DownStatus,	// Down in progress
            out byte pb_TriggerStatus, // Watchdog Status
            out byte pb_OutputState 	// Output State
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_TmrCptWatTrigger(
            UInt32 dw_BoardHandle, // Handle of board
            byte b_TmrCptWat	// Use TmrCntWat 0 or 1
        );

        /// <summary>
        /// Action and level are bytes, and the two counts are UInt32. The wrapper accepts the
        /// counts as Int64 and keeps their low 32 bits.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputEnableDisableHardwareTrigger(UInt32 dw_BoardHandle,
            byte b_HardwareTriggerAction, byte b_HardwareTriggerLevel, UInt32 dw_HardwareTriggerCount,
            UInt32 dw_HardwareTriggerCycleCount);

        /// <summary>
        /// Action, status and state are ref, so the caller's current bytes are passed in as well as
        /// read back. Only the count is out.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputGetHardwareTriggerStatus(UInt32 dw_BoardHandle,
            ref byte pb_HardwareTriggerAction, ref byte pb_HardwareTriggerStatus,
            out UInt32 pdw_HardwareTriggerCount, ref byte pb_HardwareTriggerState);

        // >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> Analog Output Functions
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogOutputWrite1Channel(UInt32 dw_BoardHandle,
            byte b_Channel, ushort w_AnalogOutputValue);
        /// <summary>
        /// The channel list and the value list are parallel arrays of b_NbrOfChannels entries. The
        /// value list is built as ushort by the wrapper.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogOutputWriteMoreChannels(UInt32 dw_BoardHandle,
            byte b_NbrOfChannels, byte[] pb_ChannelList, ushort[] pw_AnalogOutputValueList);

        /// <summary>
        /// Channel, gain code and polarity code go through as bytes, for example PCI3009_10_GAIN
        /// (3) and PCI3009_BIPOLAR (0).
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputInitChannel(UInt32 dw_BoardHandle, // Handle of board
            byte b_Channel, byte b_Gain, byte b_Polarity);

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputInitMode(UInt32 dw_BoardHandle, // Handle of board
            byte b_SingelDiffMode);

        /// <summary>
        /// b_PotisCs picks the target, and the value comes back as UInt32. The wrapper widens it to
        /// Int64.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadPotis(UInt32 dw_BoardHandle, // Handle of board
            byte b_PotisCs, out UInt32 pdw_Value);

        /// <summary>
        /// Writes a UInt32 value to the target that b_PotisCs picks. The wrapper cuts the caller's
        /// Int64 down to this type.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_WritePotis(UInt32 dw_BoardHandle, // Handle of board
            byte b_PotisCs, UInt32 dw_Value);

        /// <summary>
        /// Takes only the handle. It is kept apart from i_WritePotis, so writing and saving are two
        /// separate calls.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SavePotis(UInt32 dw_BoardHandle); // Handle of board

        /// <summary>
        /// Converts one raw reading for one channel into a double through the out parameter. The
        /// wrapper cuts its Int64 input to UInt32 first.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputConvertDigitalToRealAnalogValue(UInt32 dw_BoardHandle, 
            byte b_Channel, UInt32 dw_DigitalValue, out double pd_AnalogValue);

        /// <summary>
        /// Three parallel arrays indexed by channel position. The double array is blittable and is
        /// pinned, so results land in the caller's array directly.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputConvertMoreDigitalToRealAnalogValues(UInt32 dw_BoardHandle, 
            byte b_NbrOfChannels, byte[] pb_ChannelList,
            UInt32[] pdw_DigitalValue, double[] pd_AnalogValue);

        /// <summary>
        /// Takes no element count, so how many entries it reads and writes is decided on the driver
        /// side. The New variant below passes an explicit size.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputConvertDMADigitalToRealAnalogValues(UInt32 dw_BoardHandle, 
            UInt32[] pdw_DigitalValue, double[] pd_AnalogValue);
            
        /// <summary>
        /// Like the variant above but with an explicit dw_Size and raw values as ushort rather than
        /// UInt32.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputConvertDMADigitalToRealAnalogValuesNew(UInt32 dw_BoardHandle,
            UInt32 dw_Size, ushort[] pw_DigitalValue, double[] pd_AnalogValue);

        /// <summary>
        /// Convert time is a ushort counted in the unit picked by b_ConvertTimeUnit. The raw result
        /// comes back as UInt32 and is copied to the caller only on success.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputRead1Channel(UInt32 dw_BoardHandle,
            byte b_Channel, byte b_ConvertTimeUnit, ushort w_ConvertTime, byte b_Interrupt,
            out UInt32 pdw_DigitalValue);

        /// <summary>
        /// Reads b_NbrOfChannels channels into a UInt32 array of that length, which the wrapper
        /// allocates.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputReadMoreChannels(UInt32 dw_BoardHandle,
            byte b_NbrOfChannels, byte[] pb_ChannelList, byte b_ConvertTimeUnit,
            ushort w_ConvertTime, byte b_Interrupt, UInt32[] pdw_DigitalValue);

        /// <summary>
        /// The value array must hold one entry per analog channel. The wrapper gives it 16 and
        /// copies all 16 back on success.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputReadAutoRefreshValueAndCounter(UInt32 dw_BoardHandle,
            UInt32[] pdw_ReadValue, out UInt32 pdw_CycleIndex);

        /// <summary>
        /// The convert time is declared UInt32 here, but the wrapper first cuts it to ushort, so
        /// values above 65535 wrap before they are widened again. For example, 70000 arrives as
        /// 4464.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputStartAutoRefresh(UInt32 dw_BoardHandle,
            ushort w_ChannelMask, byte b_ConvertTimeUnit, UInt32 w_ConvertTime);

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputStopAutoRefresh(UInt32 dw_BoardHandle);

        /// <summary>
        /// Sets up a whole acquisition sequence: channel list, convert and delay timing, the number
        /// of sequences, the DMA flag and how many sequences go into each interrupt. The two counts
        /// are UInt32, while the times are ushort.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputInitSequence(UInt32 dw_BoardHandle,
            byte b_NbrOfChannels, byte[] pb_ChannelList, byte b_ConvertTimeUnit, ushort w_ConvertTime,
            byte b_DelayMode, byte b_DelayTimeUnit, ushort w_DelayTime, UInt32 dw_NumberOfSequence,
            byte b_UseDMA, UInt32 dw_NumberOfSequenceForEachInterrupt);

        /// <summary>
        /// Release, start and stop each take only the handle. By their names they pair with the
        /// sequence set up by the call above.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputReleaseSequence(UInt32 dw_BoardHandle);

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputStartSequence(UInt32 dw_BoardHandle);

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputStopSequence(UInt32 dw_BoardHandle);

        /// <summary>
        /// One byte flag switches the analog compare logic.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputEnableDisableCompareLogic(UInt32 dw_BoardHandle,
            byte b_CompareLogicFlag);

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputGetAllCompareLogicStates(UInt32 dw_BoardHandle,
            out UInt32 pdw_CompareLogicStates);

        /// <summary>
        /// Managed form of the auto-refresh result given to callers.
        /// i_AnalogInputGetAutoRefreshCompareLogicStates fills it from str_AutoRefreshDataPackage
        /// and drops the reserved words.
        /// </summary>
        public class cl_AutoRefreshDataPackage
        {      
            /// <summary>
            /// Holds a UInt32 from the driver, widened to long so that values above 2147483647 stay
            /// positive.
            /// </summary>
            public long dw_ChannelIncrementValue;
            public double d_ChannelValue;
            /// <summary>
            /// The four flag bytes are copied one to one from str_DigitalizedValue. All six fields
            /// are set to 0 when the driver call fails.
            /// </summary>
            public byte b_Open;
            public byte b_IsInFirstRange;
            public byte b_IsInSecondRange;
            public byte b_IsInThirdRange;
        };
        /// <summary>
        /// Fixed 24-byte layout handed to the driver by ref: a 4-byte counter at 0, two reserved
        /// 16-bit words at 4 and 6, a double at 8, and the 8-byte str_DigitalizedValue at 16.
        /// Marshal.SizeOf therefore yields 16 + 8 = 24, the size the wrapper passes along.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct str_AutoRefreshDataPackage
        {
            [FieldOffset(0), MarshalAs(UnmanagedType.U4)]
            public UInt32 dw_ChannelIncrementValue;
            /// <summary>
            /// The two reserved words fill bytes 4 to 7, so the double begins on an 8-byte boundary
            /// at offset 8.
            /// </summary>
            [FieldOffset(4), MarshalAs(UnmanagedType.U2)]
            public UInt16 w_Reserved0;
            [FieldOffset(6), MarshalAs(UnmanagedType.U2)]
            public UInt16 w_Reserved1;
            [FieldOffset(8), MarshalAs(UnmanagedType.R8)]
            public double d_ChannelValue;

            /// <summary>
            /// The nested 8-byte struct takes bytes 16 to 23 and closes the layout at 24 bytes.
            /// </summary>
            [FieldOffset(16),MarshalAs(UnmanagedType.Struct,SizeConst=8)]
            public str_DigitalizedValue s_DigitalizedValue;
            
        };
        /// <summary>
        /// Eight bytes: four flag bytes at offsets 0 to 3, then two reserved 16-bit words at 4 and
        /// 6.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct str_DigitalizedValue
        {
            /// <summary>
            /// Offsets 0 to 3 match the order in which the wrapper copies b_Open and the three
            /// range flags into cl_AutoRefreshDataPackage.
            /// </summary>
            [FieldOffset(0), MarshalAs(UnmanagedType.U1)]
            public Byte b_Open;
            [FieldOffset(1), MarshalAs(UnmanagedType.U1)]
            public Byte b_IsInFirstRange;
            [FieldOffset(2), MarshalAs(UnmanagedType.U1)]
            public Byte b_IsInSecondRange;
            [FieldOffset(3), MarshalAs(UnmanagedType.U1)]
            public Byte b_IsInThirdRange;
            [FieldOffset(4), MarshalAs(UnmanagedType.U2)]
            public UInt16 w_Reserved0;
            [FieldOffset(6), MarshalAs(UnmanagedType.U2)]
            public UInt16 w_Reserved1;

        };

        /// <summary>
        /// The struct goes by ref together with its marshalled size (24), so the driver writes into
        /// the caller's struct.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputGetAutoRefreshCompareLogicStates(UInt32 dw_BoardHandle,
            byte b_Channel, ref str_AutoRefreshDataPackage ps_AutoRefreshDataPackage, uint dw_StructSize);

        /// <summary>
        /// The compare state of a single channel comes back as one byte.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputGetSingleCompareLogicStates(UInt32 dw_BoardHandle,
            byte b_Channel, out byte pb_CompareLogicStates);

        /// <summary>
        /// Two compare levels, A and B, each given as a mode byte and a double threshold, for one
        /// channel.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_AnalogInputInitCompareLogic(UInt32 dw_BoardHandle,
            byte b_Channel, byte b_CompareLevelAMode, double d_CompareLevelAValue,
            byte b_CompareLevelBMode, double d_CompareLevelBValue);

        /// <summary>
        /// CharSet.Ansi makes the marshaller pass the char array as single-byte characters. The
        /// wrapper adds a terminating NUL before the call.
        /// </summary>
        [DllImport("pci3009.dll", CharSet = CharSet.Ansi)]
        private static extern int i_PCI3009_PLFimrwareConfigure(UInt32 dw_BoardHandle,
            char[] pc_rbfPath);

        /// <summary>
        /// Revision and functionality below each return one UInt32, and the wrappers widen it to
        /// Int64 for the caller.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_PLFimrwareRevision(UInt32 dw_BoardHandle,
            out UInt32 pdw_Revision);

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_PLFimrwareFunctionality(UInt32 dw_BoardHandle,
            out UInt32 pdw_Functionality);

        // >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> Digital Input, Output functions
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitDigitalIO(UInt32 dw_BoardHandle, // Handle of board
            byte b_ChannelAMode, // Configures channel A in input or output
            byte b_ChannelBMode  // Configures channel B in input or output"
            );

        /// <summary>
        /// Reads one channel's status into a byte, whereas i_PCI3009_ReadDigitalIOPortValue returns
        /// the whole port as one byte.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadDigitalIOChlValue(UInt32 dw_BoardHandle, // Handle of board
            byte b_InputChannel, // Reads a digital input channel
            out byte pb_ChannelStatus
            );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadDigitalIOPortValue(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_PortValue // Reads a complete port
            );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetDigitalIOChlOff(UInt32 dw_BoardHandle, // Handle of board
            byte b_OutputChannel // Turns a digital output channel off
            );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetDigitalIOChlOn(UInt32 dw_BoardHandle, // Handle of board
            byte b_OutputChannel //  Turns a digital output channel on
            );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetDigitalIOMemoryOff(UInt32 dw_BoardHandle //Handle of board
            );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetDigitalIOMemoryOn(UInt32 dw_BoardHandle // Handle of board
            );

        /// <summary>
        /// Off and On each take a port value byte. The memory on and off calls above take only the
        /// handle.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetDigitalIOPortOff(UInt32 dw_BoardHandle, // Handle of board
            byte b_PortValue // // Sets a port to '0'
            );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetDigitalIOPortOn(UInt32 dw_BoardHandle, // Handle of board
            byte b_PortValue	//Sets a port at value (
            );

        // >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> SSI Interface functions

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitSSI(UInt32 dw_BoardHandle, // Handle of board
            byte b_SSIProfile, // transfer type
            byte b_PositionTurnLength, // SSI position length 1 - 30 Bit
            byte b_TurnCptLength, // SSI turn counter length 0 - 30 Bit
            UInt32 dw_SSIOutputClock, // SSI frequency in Hz 0 - 500000Hz
            byte b_SSICountingMode // coding format
            );

        /// <summary>
        /// Position and turn counter of one SSI channel come back as two UInt32 values.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_Read1SSIValue(
            UInt32 dw_BoardHandle, // Handle of board
            byte b_SelectedSSI, // Selects a SSI input channel
            out UInt32 pdw_Position,	// Actual position of the SSI input channel
            out UInt32 pdw_TurnCpt	// actual turn counter of the channel
        );

        /// <summary>
        /// Two UInt32 arrays with no length argument. The wrapper allocates 3 entries for each.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadAllSSIValue(
            UInt32 dw_BoardHandle, // Handle of board
            UInt32[] pdw_Position,	// all position values
            UInt32[] pdw_TurnCpt	// all turn counter values
        );

        /// <summary>
        /// Acquisition state comes back as a single byte. The inline notes above list the states it
        /// can signal.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetSSIAcquisitionStatus(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_Status // Acquisition in progress = 0
            // Acquisition ready = 1
            // Input buffer overlap
            // Timeout error
            // Data integrity error
        );

        /// <summary>
        /// b_ValueArraySize tells the driver the length of pdw_ValueArray. The wrapper allocates
        /// exactly that many UInt32 entries.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetSSIRawDataValue(
            UInt32 dw_BoardHandle, // Handle of board
            byte b_SelectedSSI, // Selects a SSI input channel, if channel
            // >3 all channels are selected an the
            // values are stored in ValueArray
            UInt32[] pdw_ValueArray, // 32 Bit value array of selected SSI inputs
            byte b_ValueArraySize	// Size of the value array
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetSSIValue(UInt32 dw_BoardHandle, // Handle of board
            byte b_SelectedSSI, // Selects a SSI input channel
            out UInt32 pdw_Position,// Actual position of the SSI input channel
            out UInt32 pdw_TurnCpt	// actual turn counter of the channel
        );

        /// <summary>
        /// Sets up raw-data mode with only a profile byte and the output clock in Hz.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitSSIRawData(UInt32 dw_BoardHandle, // Handle of board
            byte b_SSIProfile, // kind of transfer
            UInt32 dw_SSIOutputClock// SSI frequency in Hz 0 - 500000Hz
        );

        /// <summary>
        /// Same shape as i_PCI3009_GetSSIRawDataValue: a channel selector plus an array and its
        /// byte length.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_Read1SSIRawDataValue(
            UInt32 dw_BoardHandle,		// Handle of board
            byte b_SelectedSSI, // Selects a SSI input channel
            UInt32[] pdw_ValueArray, // 32 Bit value array
            byte b_ValueArraySize	// Size of the array
        );

        /// <summary>
        /// Reads raw data for all channels into one array whose length goes in as a byte, so at
        /// most 255 entries.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadAllSSIRawDataValue(
            UInt32 dw_BoardHandle,		// Handle of board
            UInt32[] pdw_ValueArray, // Array ( 32 Bit Values ) of SSI inputs
            byte b_ValueArraySize	// Size of the array
        );

        /// <summary>
        /// Takes only the handle. Judging by the names, this start pairs with the acquisition
        /// status polled through i_PCI3009_GetSSIAcquisitionStatus.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_StartSSIAcquisition(
            UInt32 dw_BoardHandle	// Handle of board
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadSSI1DigitalInput(UInt32 dw_BoardHandle, // Handle of board
            byte b_InputChannel, // Reads a digital input channel
            out byte pb_ChannelStatus
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadSSIAllDigitalInput(UInt32 dw_BoardHandle,// Handle of board
            out byte pb_ChannelStatus // Status digital input
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetSSIDigitalOutputOff(UInt32 dw_BoardHandle
            // Handle of board
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetSSIDigitalOutputOn(UInt32 dw_BoardHandle// Handle of board
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ClearCounterValue(UInt32 dw_BoardHandle // Handle of board
        );

        /// <summary>
        /// The test result comes back in a byte. The inline note gives 00h for OK and 01h for not
        /// OK.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_CounterAutoTest(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_TestStatus // PCI3009: OK = 00h ,Nok = 01h
        );

        /*********************************************************/

        /***   Counter Functions   ***/

        /*********************************************************/

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitCounter(UInt32 dw_BoardHandle, // Handle of board
            byte b_CounterRange, // Configures counter in 16 or 32 Bit
            byte b_FirstCounterModus, // Configures 1. counter
            byte b_FirstCounterOption, // Option max.for 16 Bit counter mode
            byte b_SecondCounterModus, // Configures 2. counter
            byte b_SecondCounterOption // Option max. for 16 Bit counter mode
        );

        /// <summary>
        /// The filter setting is passed as a single byte.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetInputFilter(UInt32 dw_BoardHandle, // Handle of board
            byte b_Filter
        );

        /// <summary>
        /// Four byte arguments: a reference action code (0 to 5 above), an index operation, an
        /// auto-latch mode and an interrupt flag.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitIndex(
            UInt32 dw_BoardHandle, // Handle of board
            byte b_ReferenceAction, // Referenece actions
            byte b_IndexOperation, // Strobe operation
            byte b_AutoMode, // Index automatic latch counter
            byte b_InterruptEnable	// Enable(1)/Disable(0) index interrupt
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_EnableIndex(
            UInt32 dw_BoardHandle	// Handle of board
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DisableIndex(UInt32 dw_BoardHandle // Handle of board
        );

        /// <summary>
        /// The index and reference status queries each return one byte.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetIndexStatus(
            UInt32 dw_BoardHandle, // Handle of board
            out byte pb_IndexStatus	// Output Field Index Status
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetIndexAndReferenceSource(UInt32 dw_BoardHandle, // Handle of board
            byte b_SourceSelection
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitReference(UInt32 dw_BoardHandle, // Handle of board
            byte b_ReferenceLevel
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetReferenceStatus(
            UInt32 dw_BoardHandle, // Handle of board
            out byte pb_ReferenceStatus	// Output Field Reference Status
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetUASStatus(
            UInt32 dw_BoardHandle, // Handle of board
            out byte pb_UASStatus
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetCBStatus(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_CBStatus
        );

        /// <summary>
        /// Returns two bytes, one for each 16-bit counter.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_Get16BitCBStatus(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_CBStatusCounter0,
            out byte pb_CBStatusCounter1
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetUDStatus(
            UInt32 dw_BoardHandle,		// Handle of board
            out byte pb_UDStatus
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetInterruptUDLatchedStatus(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_UDStatus
        );

        /*********************************************************/

        /***   Frequency Measurement Functions   ***/

        /*********************************************************/

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitFrequencyMeasurement(UInt32 dw_BoardHandle, // Handle of board
            byte b_TimingUnity, // Unit mili, second
            UInt32 dw_TimingInterval, // Timing interval for the measurement
            out UInt32 pdw_RealTimingInterval	// Real timing interval
        );

        /// <summary>
        /// Enabling takes an interrupt flag byte, while disabling takes only the handle.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_EnableFrequencyMeasurement(UInt32 dw_BoardHandle, // Handle of board
            byte b_InterruptEnable
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DisableFrequencyMeasurement(UInt32 dw_BoardHandle
            // Handle of board
        );

        /// <summary>
        /// Returns two status bytes and the latched counter value as UInt32. The wrapper widens
        /// that value to Int64 whatever the status.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadFrequencyMeasurement(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_Status, // Status of a measurements
            out byte pb_UDStatus, // Counter value under/overflow
            out UInt32 pdw_ReadValue // Latched values of the counter
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetDigitalChlOff(UInt32 dw_BoardHandle // Handle of board
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetDigitalChlOn(UInt32 dw_BoardHandle // Handle of board
        );

        /*********************************************************/

        /***   Latch Counter Functions   ***/

        /*********************************************************/

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_LatchCounter(UInt32 dw_BoardHandle, // Handle of board
            byte b_LatchReg // Select the latchs counter
        );

        /// <summary>
        /// Status and value of a latch register come from two separate calls, each selected by
        /// b_LatchReg.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadLatchRegisterStatus(
            UInt32 dw_BoardHandle,		// Handle of board
            byte b_LatchReg, // Select the latched counter
            out byte pb_LatchStatus	//Status of the latched counter
        );

        /// <summary>
        /// The latched value is UInt32. The wrapper copies it to the caller whatever the status.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadLatchRegisterValue(
            UInt32 dw_BoardHandle,		// Handle of board
            byte b_LatchReg, // Select the latched counter
            out UInt32 pdw_LatchValue	// latched value of the selected counter
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_EnableLatchInterrupt(
            UInt32 dw_BoardHandle	// Handle of board
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DisableLatchInterrupt(UInt32 dw_BoardHandle // Handle of board
        );

        /// <summary>
        /// The 16-bit counter read still returns a UInt32, and the wrapper widens it to Int64.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_Read16BitCounterValue(
            UInt32 dw_BoardHandle, // Handle of board
            byte b_SelectedCounter, // Select counter
            out UInt32 pw_CounterValue	// to be read counter value
        );

        /// <summary>
        /// The 32-bit read takes no counter selector and returns a UInt32.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_Read32BitCounterValue(
            UInt32 dw_BoardHandle, // Handle of board
            out UInt32 pw_CounterValue	// to be read counter value
        );

        /// <summary>
        /// The 16-bit write takes a ushort, and the wrapper cuts the caller's int down to it.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_Write16BitCounterValue(UInt32 dw_BoardHandle, // Handle of board
            byte b_SelectedCounter, // Select counter
            ushort w_WriteValue	// to be written counter value
        );

        /// <summary>
        /// The 32-bit write takes a UInt32, and the wrapper cuts the caller's Int64 down to it.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_Write32BitCounterValue(UInt32 dw_BoardHandle, // Handle of board
            UInt32 w_WriteValue	// to be written counter value
        );

        /*********************************************************/

        /***   Compare Register Functions   ***/

        /*********************************************************/

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitExternalStrobe(UInt32 dw_BoardHandle, // Handle of board
            byte b_ExternalStrobe, byte b_ExternalStrobeLevel
        );

        /// <summary>
        /// The compare value is UInt32, cut down from the Int64 the wrapper takes.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitCompareLogic(UInt32 dw_BoardHandle, // Handle of board
            UInt32 dw_CompareValue	// Comparing value
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_EnableCompareLogic(
            UInt32 dw_BoardHandle	// Handle of board
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DisableCompareLogic(UInt32 dw_BoardHandle // Handle of board
        );

        /*********************************************************/

        /***   Chronometer Functions   ***/

        /*********************************************************/

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_InitChrono(UInt32 dw_BoardHandle, // Handle of board
            byte b_ChronoMode, // Chronometer mode
            byte b_TimingUnit, // Base Clock for generator
            UInt32 dw_TimingInterval, // Timing interval for the measurement
            out UInt32 pdw_RealTimingInterval	// Real timing interval
        );

        /// <summary>
        /// Cycle mode and interrupt flag are bytes. PCI3009_CONTINUOUS (1) is one cycle-mode value.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_EnableChrono(UInt32 dw_BoardHandle, // Handle of board
            byte b_CycleMode, // Single or continuous mode
            byte b_InterruptEnable//Enable or disable the interrupt of the Chronometer
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DisableChrono(UInt32 dw_BoardHandle // Handle of board
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_GetChronoProgressStatus(
            UInt32 dw_BoardHandle, // Handle of board
            out byte pb_ChronoStatus	//Status of chronometer
        );

        /// <summary>
        /// dw_TimeOut limits the read. The status byte and the value come back through out
        /// parameters.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadChronoValue(UInt32 dw_BoardHandle, // Handle of board
            UInt32 dw_TimeOut, // Chronometer read time out
            out byte pb_ChronoStatus, //Status of chronometer
            out UInt32 pdw_ChronoValue	// Chronometer value in ns
        );

        /// <summary>
        /// Splits one UInt32 nanosecond count into hour, minute, second and sub-second parts. Hours
        /// and the sub-second parts are UInt32, while minutes and seconds are bytes.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ConvertChronoValue(UInt32 dw_BoardHandle, // Handle of board
            UInt32 dw_ChronoValue, //Chronometer value in ns
            out UInt32 pdw_Hour, // Chronometer value in hours
            out byte pb_Minute, // Chronometer value in minutes
            out byte pb_Second, //Chronometer value in seconds
            out UInt32 pdw_MilliSecond, // Remaining chronometer in ms
            out UInt32 pdw_MicroSecond, // Remaining chronometer in s
            out UInt32 pdw_NanoSecond	//Remaining chronometer in ns
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetChronoChlOn(UInt32 dw_BoardHandle, // Handle of board
            byte b_OutputChannel //  Turns a digital output channel on
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_SetChronoChlOff(UInt32 dw_BoardHandle, // Handle of board
            byte b_OutputChannel //  Turns a digital output channel off
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadChronoChlValue(UInt32 dw_BoardHandle, // Handle of board
            byte b_InputChannel, // Reads a digital input channel
            out byte pb_ChannelStatus	// input channel status
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_ReadChronoPortValue(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_PortValue // Reads the digital input port
        );

        /*********************************************************/

        /***  Digital Input and Output Functions   ***/

        /*********************************************************/

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DigitalInputRead1(UInt32 dw_BoardHandle, // Handle of board
            byte b_Channel, // Channel to be read
            out byte pb_Status	// Value of the selected channel
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DigitalInputReadAll(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_Status	// Values of the digital inputs
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DigitalOutputReadAll(UInt32 dw_BoardHandle, // Handle of board
            out byte pb_Status	// Values of the digital outputs
        );

        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DigitalOutputWriteAll(UInt32 dw_BoardHandle, // Handle of board
            byte b_WriteValue // Values to be set on the digital outputs
        );

        /// <summary>
        /// The filter time is a UInt32. The inline note gives its unit as 50 ns steps up to FFFFh.
        /// </summary>
        [DllImport("pci3009.dll")]
        private static extern int i_PCI3009_DigitalInputEnableDisableFilter(UInt32 dw_BoardHandle, // Handle of board
            byte b_Filter, // Filter enable = 1, filter disable = 0
            UInt32 dw_FilterTime// filter time in 50ns steps0000 - FFFFh(6ms)
        );

        /*********************************************************/

        /***   Event Handler Functions   ***/

        /*********************************************************/

        /// <summary>
        /// Local variable, used by the Event handler
        /// </summary>
        private v_FunctionName v_IntFunc;

        /// <summary>
        /// Set to 0 by i_SetBoardIntRoutine and to 1 by i_SetBoardIntRoutineNew, and 0 before
        /// either runs. Only v_InterruptFunction reads it, to decide whether a mask-4 analog
        /// interrupt is parsed with the legacy block layout.
        /// </summary>
        private byte b_NewInterrupt;

        /// <summary>
        /// Local eventhandler
        /// </summary>
        private unsafe void v_InterruptFunction(System.UInt32 dw_BoardHandle,   // Handle to the board
            System.UInt32 dw_InterruptSrc,  // Source of the interrupt
            System.UInt32 dw_InterruptMask, // Cause of the interrupt
            System.UInt32* pdw_Value,// Values (underflow,...)
            System.UInt32 dw_UserCallingMode,// Legacy
            System.UInt32* pv_UserSharedMemory    // Shared buffer
            )
        {
            // Runs inside the driver's callback, reached through the delegate in v_IntFunc. It
            // copies what the driver points at into a new cl_EventHandlerArgs and raises
            // e_EventHandlerDelegate only while b_EventHandlerInitialised is 1 and a handler is
            // subscribed. Otherwise the interrupt is dropped, after the arguments object has
            // already been allocated.
            cl_EventHandlerArgs Args = new cl_EventHandlerArgs();

            // Loop index shared by the three analog copy loops.
            int c;

            // No method in this class sets the flag to 1; the constructor sets it to 0. A caller
            // must set it after subscribing, or every interrupt is dropped here.
            if (b_EventHandlerInitialised == 1)
            {
                unsafe
                {
                    // Mask and source are copied for every interrupt that passes the flag,
                    // including source and mask pairs that no branch below handles.
                    Args.dw_InterruptMask = dw_InterruptMask;
                    Args.dw_InterruptSrc = dw_InterruptSrc;
                    // A source that is neither 0, 1 nor 2 reaches the event with only the mask and
                    // source filled in.
                    if (dw_InterruptSrc == 0) // analog input
                    {
                        // Analog masks 1 and 2 share one layout: word 0 is a count and the values
                        // follow it. A mask of 3 matches none of the three analog tests.
                        if (dw_InterruptMask == 1) // analog limit interrupt
                        {

                            // Example: for pdw_Value = {3, a, b, c}, dw_NumberOfValue becomes 3,
                            // and the loop runs c = 1, 2, 3, copying a, b and c into
                            // dw_Value[0..2].
                            Args.dw_NumberOfValue = *pdw_Value;
                            c = 1;
                            for (; c < *pdw_Value + 1; c++) //+1 pour contenir la taille dans la premiere case
                            {
                                Args.dw_Value[c - 1] = pdw_Value[c];
                            }
                        }
                        // Same layout and copy as mask 1. A count of 0 copies nothing, and
                        // dw_Value keeps its 128 zeros.
                        if (dw_InterruptMask == 2) // transfer buffer half full
                        {
                            Args.dw_NumberOfValue = *pdw_Value;
                            c = 1;
                            for (; c < *pdw_Value+1; c++) //+1 pour contenir la taille dans la premiere case
                            {
                                Args.dw_Value[c-1] = pdw_Value[c];
                            }
                        }
                        // Legacy registration only. After i_SetBoardIntRoutineNew, a mask-4
                        // interrupt skips this block and is raised with a count of 0 and an
                        // all-zero dw_Value.
                        if (b_NewInterrupt == 0 && dw_InterruptMask == 4) // transfer buffer full
                        {
                            // read size from second element
                            Args.dw_NumberOfValue = *(UInt32*)((byte*)pdw_Value + 4);

                            // The count word is halved to give the number of data elements: a
                            // second word of 200 yields 100 elements.
                            long dw_NrOfDataElem = Args.dw_NumberOfValue >> 1;

                            // dw_Value should contain amount of data
                            Array.Resize(ref Args.dw_Value, (int)dw_NrOfDataElem);

                            // Four header words plus the data: with 100 elements the array has 104
                            // entries.
                            Array.Resize(ref Args.dw_LegacyArgs, (int)dw_NrOfDataElem + 4);
                            // Headers 0 and 1 hold the first two words from the driver, and header
                            // 1 is the undivided count.
                            Args.dw_LegacyArgs[0] = *pdw_Value;
                            Args.dw_LegacyArgs[1] = *(UInt32*)((byte*)pdw_Value + 4);
                            // The array is pinned only for this block. Headers 2 and 3 both get
                            // the address of element 4, where the data copy starts, stored as a
                            // UInt32.
                            fixed (UInt32* pData = &Args.dw_LegacyArgs[4])
                            {
                                Args.dw_LegacyArgs[2] = (UInt32)pData;
                                Args.dw_LegacyArgs[3] = (UInt32)pData;
                            }

                            // The fourth word from the driver is read as the address of the data
                            // block, not as data.
                            UInt32* pBlockAdd = (UInt32*)(*(pdw_Value + 3));

                            // Each element goes into both arrays, shifted by the 4 header words in
                            // dw_LegacyArgs: element 0 lands in dw_LegacyArgs[4].
                            for (c=0; c < dw_NrOfDataElem; c++)
                            {
                                Args.dw_Value[c] = pBlockAdd[c];
                                Args.dw_LegacyArgs[4 + c] = pBlockAdd[c];
                            }
                        }
                    }
                    // For digital input, each listed mask copies word 0 into dw_Value[0]. Any
                    // other mask leaves dw_Value[0] at 0, yet the event is still raised.
                    if (dw_InterruptSrc == 1) // digital input
                    {
                        if (dw_InterruptMask == 1) // channel A rising
                        {
                            Args.dw_Value[0] = *pdw_Value;
                        }
                        // Each falling-edge mask equals the matching rising mask plus 65536: 65537
                        // = 1 + 65536, 65538 = 2 + 65536, and 65540 = 4 + 65536.
                        if (dw_InterruptMask == 65537) // channel A falling
                        {
                            Args.dw_Value[0] = * pdw_Value;
                        }
                        if (dw_InterruptMask == 2) // channel B rising
                        {
                            Args.dw_Value[0] = * pdw_Value;
                        }
                        if (dw_InterruptMask == 65538) // channel B falling
                        {
                            Args.dw_Value[0] = *pdw_Value;
                        }
                        if (dw_InterruptMask == 4) // channel C rising
                        {
                            Args.dw_Value[0] = *pdw_Value;
                        }
                        if (dw_InterruptMask == 65540) // channel C falling
                        {
                            Args.dw_Value[0] = *pdw_Value;
                        }
                        if (dw_InterruptMask == 16) // port rising
                        {
                            Args.dw_Value[0] = * pdw_Value;
                        }
                    }
                    // Digital output handles only mask 1. Its word 0 goes into dw_Value[0], and
                    // dw_NumberOfValue stays 0 for every digital source.
                    if (dw_InterruptSrc == 2) // digital output
                    {
                        if (dw_InterruptMask == 1) // digital output port
                        {
                            Args.dw_Value[0] = *pdw_Value;
                        }
                    }
                }
            
                // call the event-handler, if one is subscribed
                this.e_EventHandlerDelegate?.Invoke(this, Args);
            }
        }

        /// <summary>
        /// The ref parameter is forwarded as the driver's out argument, so its incoming value is
        /// ignored. No board handle is needed.
        /// </summary>
        public int i_GetDLLVersion(ref UInt32 version)
        {
            return i_PCI3009_GetDLLVersion(out version);
        }

        /// <summary>
        /// Uses dw_BoardHandle, which is still 0 unless an open has succeeded.
        /// </summary>
        public int i_GetDeviceDriverVersion(ref UInt32 version)
        {
            return i_PCI3009_GetDeviceDriverVersion(this.dw_BoardHandle, out version);
        }

        /// <summary>
        /// Needs no handle. The count it returns bounds the index that i_OpenBoardViaIndex and
        /// i_GetBoardInformation accept.
        /// </summary>
        public int i_GetNumberOfBoards(ref byte numberOfBoards)
        {
            return i_PCI3009_GetNumberOfBoards(out numberOfBoards);
        }

        /// <summary>
        /// Every ref parameter is forwarded as an out argument of the public import, so the
        /// caller's incoming values are not read. The instance's handle is not used.
        /// </summary>
        public int i_GetBoardInformation(
                byte b_BoardIndex,
                UInt32 dw_IdentifierStringSize,
                byte[] pc_Identifier,
                ref UInt32 pdw_UINumber,
                ref UInt32 pdw_DeviceNumber,
                ref UInt32 pdw_BusNumber,
                ref UInt32 pdw_BaseAddress0,
                ref UInt32 pdw_BaseAddress1,
                ref UInt32 pdw_BaseAddress2,
                ref UInt32 pdw_BaseAddress3,
                ref byte pb_Interrupt,
                ref UInt32 pdw_ModuleConfiguration,
                ref UInt32 pdw_Revision )
        {
                return i_PCI3009_GetBoardInformation(b_BoardIndex,
                dw_IdentifierStringSize,
                pc_Identifier,
                out pdw_UINumber,
                out pdw_DeviceNumber,
                out pdw_BusNumber,
                out pdw_BaseAddress0,
                out pdw_BaseAddress1,
                out pdw_BaseAddress2,
                out pdw_BaseAddress3,
                out pb_Interrupt,
                out pdw_ModuleConfiguration,
                out pdw_Revision);
        }

        /// <summary>
        /// On success the driver has already written the handle into dw_BoardHandle through the ref
        /// argument, and the method returns 0.
        /// </summary>
        public int i_OpenBoardViaIdentifer(string pc_Identification)
        {
            int status = 0;
            // The assignment inside the condition keeps the driver's status for the return value
            // while also testing it against 0.
            if((status = i_PCI3009_OpenBoardViaIdentifer(pc_Identification, ref dw_BoardHandle))
				!= 0)
            {
                // A failed open sets the field back to 0, so a handle that the driver may have
                // written partway is not kept and used by later calls.
                dw_BoardHandle = 0;
            }
            return status;
        }

        /// <summary>
        /// Same flow as the identifier variant, with the board chosen by index and the handle
        /// written through out.
        /// </summary>
        public int i_OpenBoardViaIndex(byte index)
        {
            int status = 0;
            if((status = i_PCI3009_OpenBoardViaIndex(index, out dw_BoardHandle))
				!= 0 )
            {
                dw_BoardHandle = 0;
            }
            return status;
        }

        /// <summary>
        /// dw_BoardHandle keeps its value after closing. Only a new successful open replaces it,
        /// and a failed one sets it to 0.
        /// </summary>
        public unsafe int i_CloseBoard()
        {
            return i_PCI3009_CloseBoard(dw_BoardHandle);
        }


        /// <summary>
        /// Registers v_InterruptFunction through the legacy import and returns the driver's status.
        /// The public flag b_EventHandlerInitialised still has to be 1 before any event is raised.
        /// </summary>
        public unsafe int i_SetBoardIntRoutine()
        {
            int i_Status = 0;       // Status of the function

            // These locals receive whatever the driver writes back through the ref arguments, and
            // they are discarded when the method returns.
            UInt32 pv_UserBufferRing0 = 0;          // pointer to legacy shared buffer (do not use)
            UInt32 pv_UserBufferRing3 = 0;           // pointer to legacy shared buffer (do not use)

            // The flag is set before registration, so an interrupt that arrives right after the
            // driver accepts the routine already uses the legacy mask-4 layout.
            b_NewInterrupt = 0;

            // The delegate is kept in a field of this instance so the garbage collector cannot
            // reclaim it while the driver still holds its function pointer. Each instance passes
            // its own delegate, so each board's interrupts reach the instance that opened it.
            if (v_IntFunc == null)
            {
                v_IntFunc = new v_FunctionName(this.v_InterruptFunction);
            }

            // Calling mode 0 and shared-buffer size 0 go to the driver together with the cached
            // delegate.
            i_Status = (i_PCI3009_SetBoardIntRoutine(dw_BoardHandle,   // Handle to the board
                                0,                          // Calling mode
                                0,							// Size of the shared Buffer ( legacy dont use)
                                ref pv_UserBufferRing0,     // pointer on shared buffer (do not use)
                                ref pv_UserBufferRing3,		// pointer on shared buffer (do not use)
                                v_IntFunc // Interrupt function
                ));

            return i_Status;

        }

        /// <summary>
        /// Registers the same handler through the newer import. It sets b_NewInterrupt to 1, so
        /// mask-4 analog interrupts are no longer unpacked.
        /// </summary>
        public unsafe int i_SetBoardIntRoutineNew()
        {
            int i_Status = 0;       // Status of the function

            // Set before registering for the same reason as in i_SetBoardIntRoutine: the first
            // interrupt must see the matching layout flag.
            b_NewInterrupt = 1;

            

            // This is the same delegate as in i_SetBoardIntRoutine, so registering through either
            // entry point reuses it once it exists.
            if (v_IntFunc == null)
            {
                v_IntFunc = new v_FunctionName(this.v_InterruptFunction);
            }

            i_Status = (i_PCI3009_SetBoardIntRoutineNew(dw_BoardHandle,   // Handle to the board
                                v_IntFunc // Interrupt function
                ));

            return i_Status;

        }

        /// <summary>
        /// Passes the caller's array and size straight through. The driver fills the caller's
        /// ushort array in place.
        /// </summary>
        public int ReadSequenceData(UInt32 dw_Size, ushort[] data)
        {
            return l_PCI3009_ReadSequenceData(this.dw_BoardHandle, dw_Size, data);
        }

        /// <summary>
        /// Takes only the handle. v_IntFunc is kept afterwards, so a later registration reuses the
        /// same delegate.
        /// </summary>
        public int i_ResetBoardIntRoutine()
        {
            return i_PCI3009_ResetBoardIntRoutine(this.dw_BoardHandle);

        }

        /// <summary>
        /// The driver's UInt32 is widened into the Int64 whatever the status, so 0xFFFFFFFF reaches
        /// the caller as 4294967295 rather than -1.
        /// </summary>
        public int i_ReadPotis(byte b_PotisCs, ref Int64 pdw_Value)
        {
            int i_Status = 0;
            UInt32 pdw_OutValue = 0;
            i_Status = i_PCI3009_ReadPotis(dw_BoardHandle, b_PotisCs, out pdw_OutValue);
            pdw_Value = pdw_OutValue;
            return i_Status;
        }


        /// <summary>
        /// The Int64 is cut to its low 32 bits in an unchecked context: 4294967296 becomes 0 and -1
        /// becomes 4294967295.
        /// </summary>
        public int i_WritePotis(byte b_PotisCs, Int64 dw_Value)
        {
            UInt32 tmpOutValue = (UInt32)dw_Value;
            return i_PCI3009_WritePotis(dw_BoardHandle, b_PotisCs, tmpOutValue);
        }

        public int i_SavePotis()
        {
            return i_PCI3009_SavePotis(dw_BoardHandle);
        }

        /// <summary>
        /// dw_SSIOutputClock is cut to UInt32 the same way. Values in the 0 to 500000 Hz range
        /// noted on the import pass through unchanged.
        /// </summary>
        public int i_InitSSI(byte b_SSIProfile, byte b_PositionTurnLength, byte b_TurnCptLength,
              Int64 dw_SSIOutputClock, byte b_SSICountingMode)
        {
            UInt32 tmp = (UInt32)dw_SSIOutputClock;
            return i_PCI3009_InitSSI(dw_BoardHandle, b_SSIProfile, b_PositionTurnLength, b_TurnCptLength, tmp,
                    b_SSICountingMode);
        }

        /// <summary>
        /// Position and turn count are copied back whatever the status the driver returns.
        /// </summary>
        public int i_Read1SSIValue(byte b_SelectedSSI, ref Int64 pdw_Position, ref Int64 pdw_TurnCpt)
        {
            UInt32 tmpv_Position = 0;
            UInt32 tmpv_TurnCpt = 0;
            int status = 0;
            status = i_PCI3009_Read1SSIValue(dw_BoardHandle, b_SelectedSSI,out tmpv_Position,out tmpv_TurnCpt);
            pdw_Position = tmpv_Position;
            pdw_TurnCpt = tmpv_TurnCpt;

            return status;
        }

        /// <summary>
        /// The caller's two arrays must each hold at least 3 entries, or the copy throws
        /// IndexOutOfRangeException after the driver call has already run.
        /// </summary>
        public int i_ReadAllSSIValue(byte b_SelectedSSI, Int64[] pdw_Position, Int64[] pdw_TurnCpt)
        {
            UInt32[] tmppdw_Position = new UInt32[3];
            UInt32[] tmppdw_TurnCpt = new UInt32[3];

            int status = 0;
            status = i_PCI3009_ReadAllSSIValue(dw_BoardHandle, tmppdw_Position, tmppdw_TurnCpt);

            int c = 0;
            // Copies exactly 3 entries per array, whatever the status, widening each UInt32 into
            // an Int64.
            for (; c < 3; c++)
            {
                pdw_Position[c] = tmppdw_Position[c];
                pdw_TurnCpt[c] = tmppdw_TurnCpt[c];
            }
            return status;
        }

        public int i_GetSSIAcquisitionStatus(ref byte pb_Status)
        {
            return i_PCI3009_GetSSIAcquisitionStatus(dw_BoardHandle, out pb_Status);
        }

        /// <summary>
        /// pdw_ValueArray must hold at least b_ValueArraySize entries. A size of 0 passes an empty
        /// array and copies nothing.
        /// </summary>
        public int i_GetSSIRawDataValue(byte b_SelectedSSI, Int64[] pdw_ValueArray, byte b_ValueArraySize)
        {
            // This temporary is exactly as long as the size byte passed to the driver, so the two
            // always agree.
            UInt32[] tmppdw_ValueArray = new UInt32[b_ValueArraySize];
            int status = 0;
            int c = 0;

            status = i_PCI3009_GetSSIRawDataValue(dw_BoardHandle, b_SelectedSSI, tmppdw_ValueArray, 
                        b_ValueArraySize);
            // Entries are copied back whatever the status, so after a failure the caller gets
            // whatever the temporary holds.
            for (c = 0; c < b_ValueArraySize; c++)
            {
                pdw_ValueArray[c] = tmppdw_ValueArray[c];
            }

            return status;
        }

        /// <summary>
        /// Same pattern as i_Read1SSIValue: both values are widened and copied whatever the status.
        /// </summary>
        public int i_GetSSIValue(byte b_SelectedSSI, ref Int64 pdw_Position, ref Int64 pdw_TurnCpt)
        {
            UInt32 tmpv_Position = 0;
            UInt32 tmpv_TurnCpt = 0;
            int status = 0;
            status = i_PCI3009_GetSSIValue(dw_BoardHandle, b_SelectedSSI, out tmpv_Position, out tmpv_TurnCpt);
            pdw_Position = tmpv_Position;
            pdw_TurnCpt = tmpv_TurnCpt;

            return status;
        }

        /// <summary>
        /// Cuts the clock to UInt32 before the call, so 4294967296 Hz would arrive as 0.
        /// </summary>
        public int i_InitSSIRawData(byte b_SSIProfile, Int64 dw_SSIOutputClock)
        {
            UInt32 tmpv_SSIOutputClock = (UInt32)dw_SSIOutputClock;
            return i_PCI3009_InitSSIRawData(dw_BoardHandle, b_SSIProfile, tmpv_SSIOutputClock);
        }

        /// <summary>
        /// Same sizing rule as i_GetSSIRawDataValue: the caller's array needs b_ValueArraySize
        /// entries.
        /// </summary>
        public int i_Read1SSIRawDataValue(byte b_SelectedSSI, Int64[] pdw_ValueArray, byte b_ValueArraySize)
        {
            UInt32[] tmppdw_ValueArray = new UInt32[b_ValueArraySize];
            int status = 0;
            int c = 0;

            status = i_PCI3009_Read1SSIRawDataValue(dw_BoardHandle, b_SelectedSSI,
                              tmppdw_ValueArray, b_ValueArraySize);
            for (c = 0; c < b_ValueArraySize; c++)
            {
                pdw_ValueArray[c] = tmppdw_ValueArray[c];
            }
            return status;
        }

        /// <summary>
        /// One array for all channels, sized by the byte b_ValueArraySize, so at most 255 entries.
        /// </summary>
        public int i_ReadAllSSIRawDataValue(Int64[] pdw_ValueArray, byte b_ValueArraySize)
        {
            UInt32[] tmppdw_ValueArray = new UInt32[b_ValueArraySize];
            int status = 0;
            int c = 0;

            status = i_PCI3009_ReadAllSSIRawDataValue(dw_BoardHandle, tmppdw_ValueArray,
                              b_ValueArraySize);
            for (c = 0; c < b_ValueArraySize; c++)
            {
                pdw_ValueArray[c] = tmppdw_ValueArray[c];
            }
            return status;
        }

        /// <summary>
        /// Takes only the handle.
        /// </summary>
        public int i_StartSSIAcquisition()
        {
            return i_PCI3009_StartSSIAcquisition(dw_BoardHandle);
        }

        /// <summary>
        /// The ref byte is forwarded as the driver's out argument, so its incoming value is
        /// ignored.
        /// </summary>
        public int i_ReadSSI1DigitalInput(byte b_InputChannel, ref byte pb_ChannelStatus)
        {
             return i_PCI3009_ReadSSI1DigitalInput(dw_BoardHandle, b_InputChannel, out pb_ChannelStatus);
        }

        public int i_ReadSSIAllDigitalInput(ref byte pb_ChannelStatus)
        {
            return i_PCI3009_ReadSSIAllDigitalInput(dw_BoardHandle, out pb_ChannelStatus);
        }

        public int i_SetSSIDigitalOutputOff()
        {
            return i_PCI3009_SetSSIDigitalOutputOff(dw_BoardHandle);
        }

        public int i_SetSSIDigitalOutputOn()
        {
            return i_PCI3009_SetSSIDigitalOutputOn(dw_BoardHandle);
        }


        //Chronometer
        public int i_InitChrono(byte b_ChronoMode, byte b_TimingUnit, Int64 dw_TimingInterval, ref Int64 pdw_RealTimingInterval)
        {
            // The caller's Int64 interval is cut to its low 32 bits, so 4294967296 arrives as 0.
            UInt32 tmpv_TimingInterval = (UInt32)dw_TimingInterval;
            // pdw_RealTimingInterval is written only when the driver returns 0, so on failure the
            // caller keeps its own value.
            UInt32 tmpv_RealTimingInterval;
            int status=0;
            if ((status = i_PCI3009_InitChrono(dw_BoardHandle, b_ChronoMode, b_TimingUnit, tmpv_TimingInterval, out tmpv_RealTimingInterval)) == 0)
            {
                pdw_RealTimingInterval = tmpv_RealTimingInterval;
            }
            return status;
        }

        /// <summary>
        /// b_CycleMode and b_InterruptEnable go to the driver unchanged.
        /// </summary>
        public int i_EnableChrono(byte b_CycleMode, byte b_InterruptEnable)
        {
            return i_PCI3009_EnableChrono(this.dw_BoardHandle, b_CycleMode, b_InterruptEnable);
        }

        public int i_DisableChrono()
        {
            return i_PCI3009_DisableChrono(this.dw_BoardHandle);
        }

        public int i_GetChronoProgressStatus(ref byte pb_ChronoStatus)
        {
            return i_PCI3009_GetChronoProgressStatus(this.dw_BoardHandle, out pb_ChronoStatus);
        }

        public int i_ReadChronoValue(Int64 dw_TimeOut, ref byte pb_ChronoStatus, ref Int64 pdw_ChronoValue)
        {
            // pdw_ChronoValue changes only on success. pb_ChronoStatus goes straight to the driver
            // as an out argument, so it is set whatever the status.
            UInt32 tmpv_ChronoValue;
            // The timeout is cut to 32 bits, so -1 becomes 4294967295.
            UInt32 tmpv_TimeOut = (UInt32)dw_TimeOut;
            int status = 0;
            if ((status = i_PCI3009_ReadChronoValue(dw_BoardHandle, tmpv_TimeOut, out pb_ChronoStatus, out tmpv_ChronoValue)) == 0)
            {
                pdw_ChronoValue = tmpv_ChronoValue;
            }
            return status;
        }

        /// <summary>
        /// Minute and second go straight to the driver as out bytes. Hours and the sub-second parts
        /// are copied into the Int64 arguments only when the status is 0.
        /// </summary>
        public int i_ConvertChronoValue(Int64 dw_ChronoValue, ref Int64 pdw_Hour, ref byte pb_Minute, ref byte pb_Second, 
                                        ref Int64 pdw_MilliSecond, ref Int64 pdw_MicroSecond, ref Int64 pdw_NanoSecond)
        {
            UInt32 tmpv_ChronoValue = (UInt32)dw_ChronoValue;
            UInt32 tmppdw_Hour, tmppdw_MilliSecond, tmppdw_MicroSecond, tmppdw_NanoSecond;
            int status = 0;
            // The input nanosecond count is cut to UInt32 first, so the largest value that can be
            // converted is 4294967295 ns.
            if ((status = i_PCI3009_ConvertChronoValue(dw_BoardHandle, tmpv_ChronoValue, out tmppdw_Hour, out pb_Minute, 
                out pb_Second, out tmppdw_MilliSecond, out tmppdw_MicroSecond, out tmppdw_NanoSecond)) == 0)
            {
            // Each UInt32 part is widened into its Int64. On failure these four keep whatever the
            // caller held.
            pdw_Hour = tmppdw_Hour;
            pdw_MilliSecond = tmppdw_MilliSecond;
            pdw_MicroSecond = tmppdw_MicroSecond;
            pdw_NanoSecond = tmppdw_NanoSecond;
            }
            return status;
        }

        /// <summary>
        /// The channel byte goes to the driver unchanged, and the same applies to the Off and read
        /// variants below.
        /// </summary>
        public int i_SetChronoChlOn(byte b_OutputChannel)
        {
            return i_PCI3009_SetChronoChlOn(this.dw_BoardHandle, b_OutputChannel);
        }

        public int i_SetChronoChlOff(byte b_OutputChannel)
        {
            return i_PCI3009_SetChronoChlOff(this.dw_BoardHandle, b_OutputChannel);
        }

        public int i_ReadChronoChlValue(byte b_InputChannel, ref byte pb_ChannelStatus)
        {
            return i_PCI3009_ReadChronoChlValue(this.dw_BoardHandle, b_InputChannel, out pb_ChannelStatus);
        }

        public int i_ReadChronoPortValue(ref byte pb_PortValue)
        {
            return i_PCI3009_ReadChronoPortValue(this.dw_BoardHandle, out pb_PortValue);
        }


        //TmrCptWat
        public int i_TmrCptWatInit(byte b_TmrCptWat,
            Int64 dw_OperatingMode,	// timer/up-down counter or watchdog
            Int64 dw_ReloadValue,	// Reload value
            byte b_TimeBase,		// Time base
            Int64 dw_OutputAction, // hight/low, toogle
            byte b_InterruptEnable	// Enable(1)/Disable(0) IRQ)
            )
        {
            // All three Int64 words are cut to UInt32. The mode and action constants of this class
            // fit, so they pass through unchanged.
            UInt32 tmpv_OperatingMode = (UInt32)dw_OperatingMode;
            UInt32 tmpv_ReloadValue = (UInt32)dw_ReloadValue;
            UInt32 tmpv_OutputAction = (UInt32)dw_OutputAction;
            return i_PCI3009_TmrCptWatInit(dw_BoardHandle, b_TmrCptWat, tmpv_OperatingMode, tmpv_ReloadValue,
            b_TimeBase, tmpv_OutputAction, b_InterruptEnable);
        }

        /// <summary>
        /// b_TmrCptWat selects unit 0 or 1, as the inline note says.
        /// </summary>
        public int i_TmrCptWatEnable(byte b_TmrCptWat	// Use TmrCntWat 0 or 1
            )
        {
            return i_PCI3009_TmrCptWatEnable(dw_BoardHandle, b_TmrCptWat);
        }

        public int i_TmrCptWatDisable(byte b_TmrCptWat	// Use TmrCntWat 0 or 1
            )
        {
            return i_PCI3009_TmrCptWatDisable(dw_BoardHandle, b_TmrCptWat);
        }

        /// <summary>
        /// The value is widened and copied whatever the status. The three status bytes go straight
        /// through as out arguments.
        /// </summary>
        public int i_TmrCptWatGetStatus(byte b_TmrCptWat,	// Use TmrCntWat 0 or 1
                                        ref Int64 pdw_Value,	// pointer to Write a value current value
                                        ref byte pb_DownStatus,	// Down in progress
                                        ref byte pb_TriggerStatus, // Watchdog Status
                                        ref byte pb_OutputState )	// Output State
        {
            UInt32 tmppdw_Value = 0;
            int status = 0;
            status = i_PCI3009_TmrCptWatGetStatus(dw_BoardHandle, b_TmrCptWat, out tmppdw_Value, 
            out pb_DownStatus, out pb_TriggerStatus, out pb_OutputState);
            pdw_Value = tmppdw_Value;
            return status;
        }
        

        /// <summary>
        /// Takes the same unit selector as enable and disable.
        /// </summary>
        public int i_TmrCptWatTrigger(byte b_TmrCptWat	// Use TmrCntWat 0 or 1
            )
        {
            return i_PCI3009_TmrCptWatTrigger(dw_BoardHandle, b_TmrCptWat);
        }


        // A N A L O G   O U T P U T   F U N C T I O N S
        public int i_AnalogOutputWrite1Channel(byte b_Channel, int w_AnalogOutputValue)
        {
            // The int is cut to ushort: 65535 stays as it is, 65536 becomes 0, and 70000 becomes
            // 4464.
            ushort tmp_AnalogOutputValue = (ushort)w_AnalogOutputValue;
            return i_PCI3009_AnalogOutputWrite1Channel(dw_BoardHandle, b_Channel, tmp_AnalogOutputValue);
        }

        /// <summary>
        /// pb_ChannelList is passed as it is, while the values are copied into a new ushort array
        /// of b_NbrOfChannels entries.
        /// </summary>
        public int i_AnalogOutputWriteMoreChannels(byte b_NbrOfChannels, byte[] pb_ChannelList,
            int[] pw_AnalogOutputValueList)
        {
            ushort[] tmpw_AnalogOutputValueList = new ushort[b_NbrOfChannels];
            int c = 0;
            // The caller's int array must hold at least b_NbrOfChannels entries. Each value is cut
            // to ushort as in i_AnalogOutputWrite1Channel.
            for (c=0; c < b_NbrOfChannels; c++)
            {
                tmpw_AnalogOutputValueList[c] = (ushort)pw_AnalogOutputValueList[c];
            }
            return i_PCI3009_AnalogOutputWriteMoreChannels(dw_BoardHandle,  //Handle of board
            b_NbrOfChannels,	// Number of channels
            pb_ChannelList,		// list of channels to write
            tmpw_AnalogOutputValueList);	// values to be written
        }

        //Analog Input

        public int i_AnalogInputInitChannel(byte b_Channel, byte b_Gain, byte b_Polarity)
        {
            // Channel, gain code and polarity code reach the driver unchanged.
            return i_PCI3009_AnalogInputInitChannel(this.dw_BoardHandle, b_Channel, b_Gain, b_Polarity);
        }

        /// <summary>
        /// Takes one byte, for example PCI3009_SINGLE (0) or PCI3009_DIFF (1).
        /// </summary>
        public int i_AnalogInputInitMode(byte b_SingelDiffMode)
        {
            return i_PCI3009_AnalogInputInitMode(this.dw_BoardHandle, b_SingelDiffMode);
        }

        public int i_AnalogInputEnableDisableHardwareTrigger(byte b_HardwareTriggerAction,
            byte b_HardwareTriggerLevel, Int64 dw_HardwareTriggerCount, Int64 dw_HardwareTriggerCycleCount)
        {
            // Both counts are cut to UInt32 before the call.
            UInt32 tmpv_HardwareTriggerCount = (UInt32)dw_HardwareTriggerCount;
            UInt32 tmpv_HardwareTriggerCycleCount = (UInt32)dw_HardwareTriggerCycleCount;
            return i_PCI3009_AnalogInputEnableDisableHardwareTrigger(this.dw_BoardHandle,
                b_HardwareTriggerAction, b_HardwareTriggerLevel, tmpv_HardwareTriggerCount,
                tmpv_HardwareTriggerCycleCount);
        }

        /// <summary>
        /// The three bytes go to the driver by ref with their current values. The count is widened
        /// to Int64 whatever the status.
        /// </summary>
        public int i_AnalogInputGetHardwareTriggerStatus(ref byte pb_HardwareTriggerAction,
            ref byte pb_HardwareTriggerStatus, ref Int64 pdw_HardwareTriggerCount,
            ref byte pb_HardwareTriggerState)
        {
            UInt32 tmppdw_HardwareTriggerCount = 0;
            int status = 0;

            status = i_PCI3009_AnalogInputGetHardwareTriggerStatus(this.dw_BoardHandle, ref pb_HardwareTriggerAction,
                ref pb_HardwareTriggerStatus, out tmppdw_HardwareTriggerCount, ref pb_HardwareTriggerState);
            pdw_HardwareTriggerCount = tmppdw_HardwareTriggerCount;
            return status;
        }

        /// <summary>
        /// The Int64 raw value is cut to UInt32. pd_AnalogValue is forwarded as an out argument.
        /// </summary>
        public int i_AnalogInputConvertDigitalToRealAnalogValue(byte b_Channel,
            Int64 dw_DigitalValue, ref double pd_AnalogValue)
        {
            UInt32 tmpv_DigitalValue = (UInt32)dw_DigitalValue;
            return i_PCI3009_AnalogInputConvertDigitalToRealAnalogValue(this.dw_BoardHandle, b_Channel,
                tmpv_DigitalValue, out pd_AnalogValue);
        }

        public int i_AnalogInputConvertMoreDigitalToRealAnalogValues(byte b_NbrOfChannels, byte[] pb_ChannelList,
            Int64[] pdw_DigitalValue, double[] pd_AnalogValue)
        {
            // Each Int64 raw value is cut to UInt32. pdw_DigitalValue must hold at least
            // b_NbrOfChannels entries.
            UInt32[] tmppdw_DigitalValue = new UInt32[b_NbrOfChannels];
            for (int c = 0; c < b_NbrOfChannels; c++)
            {
                tmppdw_DigitalValue[c] = (UInt32)pdw_DigitalValue[c];
            }
             return i_PCI3009_AnalogInputConvertMoreDigitalToRealAnalogValues(dw_BoardHandle,
                b_NbrOfChannels, pb_ChannelList, tmppdw_DigitalValue, pd_AnalogValue);
        }

        /// <summary>
        /// Both arrays are passed as they are. Being blittable, they are pinned, so the driver
        /// reads and writes the caller's own arrays.
        /// </summary>
        public int i_AnalogInputConvertDMADigitalToRealAnalogValues(UInt32[] pdw_DigitalValue, double[] pd_AnalogValue)
        {
            return i_PCI3009_AnalogInputConvertDMADigitalToRealAnalogValues(
                this.dw_BoardHandle, pdw_DigitalValue, pd_AnalogValue);
        }

        /// <summary>
        /// The caller's arrays and dw_Size are passed through, and results land directly in
        /// pd_AnalogValue.
        /// </summary>
        public int i_AnalogInputConvertDMADigitalToRealAnalogValuesNew(UInt32 dw_Size, ushort[] pw_DigitalValue, double[] pd_AnalogValue)
        {
           return i_PCI3009_AnalogInputConvertDMADigitalToRealAnalogValuesNew(
               this.dw_BoardHandle, dw_Size, pw_DigitalValue, pd_AnalogValue
               );
        }

        public int i_AnalogInputRead1Channel(byte b_Channel, byte b_ConvertTimeUnit, int w_ConvertTime,
            byte b_Interrupt, ref Int64 pdw_DigitalValue)
        {
            // The convert time is cut to ushort: 70000 becomes 4464.
            ushort tmpw_ConvertTime = (ushort)w_ConvertTime;
            UInt32 tmppdw_DigitalValue = 0;
            int status = 0;
            // pdw_DigitalValue changes only when the driver returns 0. On failure the caller keeps
            // its old value.
            if ((status = i_PCI3009_AnalogInputRead1Channel(this.dw_BoardHandle, b_Channel,
                b_ConvertTimeUnit, tmpw_ConvertTime, b_Interrupt, out tmppdw_DigitalValue)) == 0)
            {
                pdw_DigitalValue = tmppdw_DigitalValue;
            }
            return status;
        }

        public int i_AnalogInputReadMoreChannels(byte b_NbrOfChannels, byte[] pb_ChannelList,
            byte b_ConvertTimeUnit, int w_ConvertTime, byte b_Interrupt, Int64[] pdw_DigitalValue)
        {
            ushort tmpw_ConvertTime = (ushort)w_ConvertTime;
            // Temporary sized to the channel count. It is copied out only on success, into a
            // caller array that must hold b_NbrOfChannels entries.
            UInt32[] tmppdw_DigitalValue = new UInt32[b_NbrOfChannels];
            int status = 0;
            if ((status = i_PCI3009_AnalogInputReadMoreChannels(this.dw_BoardHandle, b_NbrOfChannels,
                pb_ChannelList, b_ConvertTimeUnit, tmpw_ConvertTime, b_Interrupt, tmppdw_DigitalValue)) == 0)
            {
                for (int c = 0; c < b_NbrOfChannels; c++)
                {
                    pdw_DigitalValue[c] = tmppdw_DigitalValue[c];
                }
            }
            return status;
        }

        /// <summary>
        /// Both times are cut to ushort and both counts to UInt32, for example a delay time of
        /// 65536 becomes 0. pb_ChannelList is passed as it is.
        /// </summary>
        public int i_AnalogInputInitSequence(byte b_NbrOfChannels, byte[] pb_ChannelList, byte b_ConvertTimeUnit,
            int w_ConvertTime, byte b_DelayMode, byte b_DelayTimeUnit, int w_DelayTime,
            Int64 dw_NumberOfSequence, byte b_UseDMA, Int64 dw_NumberOfSequenceForEachInterrupt)
        {
            ushort tmpw_ConvertTime = (ushort)w_ConvertTime;
            ushort tmpw_DelayTime = (ushort)w_DelayTime;
            UInt32 tmpv_NumberOfSequence = (UInt32)dw_NumberOfSequence;
            UInt32 tmpv_NumberOfSequenceForEachInterrupt = (UInt32)dw_NumberOfSequenceForEachInterrupt;
            return i_PCI3009_AnalogInputInitSequence(this.dw_BoardHandle, b_NbrOfChannels, pb_ChannelList,
                b_ConvertTimeUnit, tmpw_ConvertTime, b_DelayMode, b_DelayTimeUnit, tmpw_DelayTime,
                tmpv_NumberOfSequence, b_UseDMA, tmpv_NumberOfSequenceForEachInterrupt);
        }

        /// <summary>
        /// Takes only the handle.
        /// </summary>
        public int i_AnalogInputReleaseSequence()
        {
            return i_PCI3009_AnalogInputReleaseSequence(this.dw_BoardHandle);
        }

        /// <summary>
        /// Takes only the handle.
        /// </summary>
        public int i_AnalogInputStartSequence()
        {
            return i_PCI3009_AnalogInputStartSequence(this.dw_BoardHandle);
        }

        /// <summary>
        /// Takes only the handle.
        /// </summary>
        public int i_AnalogInputStopSequence()
        {
            return i_PCI3009_AnalogInputStopSequence(this.dw_BoardHandle);
        }

        public int i_AnalogInputReadAutoRefreshValueAndCounter(Int64[] pdw_ReadValue,
            ref Int64 pdw_CycleIndex)
        {
            // Fixed at 16 entries, one for each value the driver returns.
            UInt32[] tmppdw_ReadValue = new UInt32[16];
            int status = 0;
            UInt32 tmppdw_CycleIndex = 0;
            if ((status = i_PCI3009_AnalogInputReadAutoRefreshValueAndCounter(
                this.dw_BoardHandle, tmppdw_ReadValue, out tmppdw_CycleIndex)) == 0)
            {
                pdw_CycleIndex = tmppdw_CycleIndex;
                // Runs only on success. pdw_ReadValue must then hold at least 16 entries.
                for (int c = 0; c < 16; c++)
                {
                    pdw_ReadValue[c] = tmppdw_ReadValue[c];
                }
            }
            return status;
        }

        /// <summary>
        /// Both ints are cut to ushort. A channel mask of 0x1FFFF becomes 0xFFFF, so bits above bit
        /// 15 are lost.
        /// </summary>
        public int i_AnalogInputStartAutoRefresh(int w_ChannelMask, byte b_ConvertTimeUnit, int w_ConvertTime)
        {
            ushort tmpw_ChannelMask = (ushort)w_ChannelMask;
            // The ushort is then widened back to the UInt32 the import declares, so a time above
            // 65535 has already wrapped.
            ushort tmpw_ConvertTime = (ushort)w_ConvertTime;
            return i_PCI3009_AnalogInputStartAutoRefresh(this.dw_BoardHandle,
                tmpw_ChannelMask, b_ConvertTimeUnit, tmpw_ConvertTime);
        }

        public int i_AnalogInputStopAutoRefresh()
        {
            return i_PCI3009_AnalogInputStopAutoRefresh(this.dw_BoardHandle);
        }

        /// <summary>
        /// The flag byte reaches the driver unchanged.
        /// </summary>
        public int i_AnalogInputEnableDisableCompareLogic(byte b_CompareLogicFlag)
        {
        return i_PCI3009_AnalogInputEnableDisableCompareLogic(this.dw_BoardHandle, b_CompareLogicFlag);
        }

        /// <summary>
        /// The Int64 is written only when the status is 0.
        /// </summary>
        public int i_AnalogInputGetAllCompareLogicStates(ref Int64 pdw_CompareLogicStates)
        {
            UInt32 tmppdw_CompareLogicStates = 0;
            int status = 0;
            if((status = i_PCI3009_AnalogInputGetAllCompareLogicStates(
                this.dw_BoardHandle, out tmppdw_CompareLogicStates)) == 0)
            {
                pdw_CompareLogicStates = tmppdw_CompareLogicStates;
            }
            return status;
        }

        /// <summary>
        /// The ref parameter is never reassigned: the method writes into the object it refers to. A
        /// null object therefore throws NullReferenceException after the driver call on either
        /// path.
        /// </summary>
        public int i_AnalogInputGetAutoRefreshCompareLogicStates(byte b_Channel,
            ref cl_AutoRefreshDataPackage pcl_AutoRefreshDataPackage)
        {
           int status = 0;

            // A fresh struct, so every field, reserved words included, starts at 0 before the
            // driver writes to it.
            str_AutoRefreshDataPackage str_AutoRefreshDataPackage = new str_AutoRefreshDataPackage();
            // Marshal.SizeOf yields 24 for this layout, and that value is passed as dw_StructSize.
            uint size = (UInt32)Marshal.SizeOf(str_AutoRefreshDataPackage);

            if ((status =i_PCI3009_AnalogInputGetAutoRefreshCompareLogicStates(this.dw_BoardHandle, b_Channel, ref str_AutoRefreshDataPackage, size))
                == 0)
            {
                // On success the four flag bytes, the double and the counter are copied. The
                // reserved words are dropped, and the UInt32 counter is widened into a long.
                pcl_AutoRefreshDataPackage.b_IsInFirstRange = str_AutoRefreshDataPackage.s_DigitalizedValue.b_IsInFirstRange;
                pcl_AutoRefreshDataPackage.b_IsInSecondRange = str_AutoRefreshDataPackage.s_DigitalizedValue.b_IsInSecondRange;
                pcl_AutoRefreshDataPackage.b_IsInThirdRange = str_AutoRefreshDataPackage.s_DigitalizedValue.b_IsInThirdRange;
                pcl_AutoRefreshDataPackage.b_Open = str_AutoRefreshDataPackage.s_DigitalizedValue.b_Open;
                pcl_AutoRefreshDataPackage.d_ChannelValue = str_AutoRefreshDataPackage.d_ChannelValue;
                pcl_AutoRefreshDataPackage.dw_ChannelIncrementValue = str_AutoRefreshDataPackage.dw_ChannelIncrementValue;
            }
            else
            {
                // On failure all six fields are set to 0 instead of being left as they were,
                // unlike the wrappers that copy only on success.
                pcl_AutoRefreshDataPackage.b_IsInFirstRange = 0;
                pcl_AutoRefreshDataPackage.b_IsInSecondRange = 0;
                pcl_AutoRefreshDataPackage.b_IsInThirdRange = 0;
                pcl_AutoRefreshDataPackage.b_Open = 0; 
                pcl_AutoRefreshDataPackage.d_ChannelValue = 0;
                pcl_AutoRefreshDataPackage.dw_ChannelIncrementValue = 0;
            }
            
            return status;
        }

        public int i_AnalogInputGetSingleCompareLogicStates(byte b_Channel, ref byte pb_CompareLogicStates)
        {
            return i_PCI3009_AnalogInputGetSingleCompareLogicStates(this.dw_BoardHandle, b_Channel,
                out pb_CompareLogicStates);
        }

        public int i_AnalogInputInitCompareLogic(byte b_Channel, byte b_CompareLevelAMode,
            double d_CompareLevelAValue, byte b_CompareLevelBMode, double d_CompareLevelBValue)
        {
            return i_PCI3009_AnalogInputInitCompareLogic(this.dw_BoardHandle, b_Channel, 
            b_CompareLevelAMode, d_CompareLevelAValue, b_CompareLevelBMode, d_CompareLevelBValue);
        }

        public int i_PLFimrwareConfigure(string pc_rbfPath)
        {
            // A null path throws NullReferenceException before the driver is called. A NUL is
            // appended so the driver gets a terminated string; the characters are marshalled as
            // ANSI because of CharSet.Ansi on the import.
            return i_PCI3009_PLFimrwareConfigure(this.dw_BoardHandle, pc_rbfPath.PadRight(pc_rbfPath.Length + 1, '\0').ToCharArray());
        }

        /// <summary>
        /// The revision is widened and copied whatever the status.
        /// </summary>
        public int i_PLFimrwareRevision(ref Int64 pdw_Revision)
        {
            UInt32 tmppdw_Revision = 0;
            int status = 0;
            status = i_PCI3009_PLFimrwareRevision(this.dw_BoardHandle, out tmppdw_Revision);
            pdw_Revision = tmppdw_Revision;
            return status;
        }

        /// <summary>
        /// The functionality word is widened and copied whatever the status.
        /// </summary>
        public int i_PLFimrwareFunctionality(ref Int64 pdw_Functionality)
        {
            UInt32 tmppdw_Functionality = 0;
            int status = 0;
            status = i_PCI3009_PLFimrwareFunctionality(this.dw_BoardHandle, out tmppdw_Functionality);
            pdw_Functionality = tmppdw_Functionality;
            return status;
        }

        /// <summary>
        /// The ref byte is forwarded as an out argument, and so are the ReadAll variants below.
        /// </summary>
        public int i_DigitalInputRead1(byte b_Channel, ref byte pb_Status)
        {
            return i_PCI3009_DigitalInputRead1(this.dw_BoardHandle, b_Channel, out pb_Status);
        }

        public int i_DigitalInputReadAll(ref byte pb_Status)
        {
            return i_PCI3009_DigitalInputReadAll(this.dw_BoardHandle, out pb_Status);
        }

        public int i_DigitalOutputReadAll(ref byte pb_Status)
        {
            return i_PCI3009_DigitalOutputReadAll(this.dw_BoardHandle, out pb_Status);
        }

        /// <summary>
        /// The byte is written as one value for all digital outputs.
        /// </summary>
        public int i_DigitalOutputWriteAll(byte b_WriteValue)
        {
            return i_PCI3009_DigitalOutputWriteAll(this.dw_BoardHandle, b_WriteValue);
        }

        /// <summary>
        /// The filter time is cut to UInt32, so -1 arrives as 4294967295. The note on the import
        /// limits the meaningful range to FFFFh.
        /// </summary>
        public int i_DigitalInputEnableDisableFilter(byte b_Filter, Int64 dw_FilterTime)
        {
            UInt32 tmpv_FilterTime = (UInt32)dw_FilterTime;
            return i_PCI3009_DigitalInputEnableDisableFilter(this.dw_BoardHandle, b_Filter, tmpv_FilterTime);
        }

        /// <summary>
        /// Both mode bytes go to the driver unchanged.
        /// </summary>
        public int i_InitDigitalIO(byte b_ChannelAMode, byte b_ChannelBMode)
        {
            return i_PCI3009_InitDigitalIO(this.dw_BoardHandle, b_ChannelAMode, b_ChannelBMode);
        }

        public int i_ReadDigitalIOChlValue(byte b_InputChannel, ref byte pb_ChannelStatus)
        {
            return i_PCI3009_ReadDigitalIOChlValue(this.dw_BoardHandle, b_InputChannel, out pb_ChannelStatus);
        }

        public int i_ReadDigitalIOPortValue(ref byte pb_PortValue)
        {
            return i_PCI3009_ReadDigitalIOPortValue(this.dw_BoardHandle, out pb_PortValue);
        }

        /// <summary>
        /// Takes only the handle, and so does the Off variant.
        /// </summary>
        public int i_SetDigitalIOMemoryOn()
        {
            return i_PCI3009_SetDigitalIOMemoryOn(this.dw_BoardHandle);
        }

        public int i_SetDigitalIOMemoryOff()
        {
             return i_PCI3009_SetDigitalIOMemoryOff(this.dw_BoardHandle);
        }

        /// <summary>
        /// The channel byte goes to the driver unchanged, and so does the port byte of the port
        /// variants below.
        /// </summary>
        public int i_SetDigitalIOChlOn(byte b_OutputChannel)
        {
            return i_PCI3009_SetDigitalIOChlOn(this.dw_BoardHandle, b_OutputChannel);
        }

        public int i_SetDigitalIOChlOff(byte b_OutputChannel)
        {
           return i_PCI3009_SetDigitalIOChlOff(this.dw_BoardHandle, b_OutputChannel);
        }

        public int i_SetDigitalIOPortOn(byte b_PortValue)
        {
            return i_PCI3009_SetDigitalIOPortOn(this.dw_BoardHandle, b_PortValue);
        }

        public int i_SetDigitalIOPortOff(byte b_PortValue)
        {
            return i_PCI3009_SetDigitalIOPortOff(this.dw_BoardHandle, b_PortValue);
        }


        /// <summary>
        /// All five bytes go to the driver unchanged, for example PCI3009_32BIT_COUNTER (0) as the
        /// range.
        /// </summary>
        public int i_InitCounter(byte b_CounterRange, byte b_FirstCounterModus, byte b_FirstCounterOption,
     byte b_SecondCounterModus, byte b_SecondCounterOption)
        {
            return i_PCI3009_InitCounter(this.dw_BoardHandle, b_CounterRange, b_FirstCounterModus,
                b_FirstCounterOption, b_SecondCounterModus, b_SecondCounterOption);
        }

        /// <summary>
        /// The status byte goes straight through as the driver's out argument.
        /// </summary>
        public int i_CounterAutoTest(ref  byte pb_TestStatus)
        {
            return i_PCI3009_CounterAutoTest(this.dw_BoardHandle, out pb_TestStatus);
        }

        /// <summary>
        /// The filter byte goes to the driver unchanged.
        /// </summary>
        public int i_SetInputFilter(byte b_Filter)
        {
            return i_PCI3009_SetInputFilter(dw_BoardHandle, b_Filter);
        }

        /// <summary>
        /// Takes only the handle.
        /// </summary>
        public int i_ClearCounterValue()
        {
            return i_PCI3009_ClearCounterValue(this.dw_BoardHandle);
        }

        /// <summary>
        /// The four bytes go to the driver unchanged, for example a reference action code from 0 to
        /// 5.
        /// </summary>
        public int i_InitIndex(byte b_ReferenceAction, byte b_IndexOperation, byte b_AutoMode,
            byte b_InterruptEnable)
        {
            return i_PCI3009_InitIndex(dw_BoardHandle, b_ReferenceAction, b_IndexOperation, b_AutoMode,
                b_InterruptEnable);
        }

        public int i_EnableIndex()
        {
            return i_PCI3009_EnableIndex(dw_BoardHandle);
        }

        public int i_DisableIndex()
        {
            return i_PCI3009_DisableIndex(this.dw_BoardHandle);
        }

        /// <summary>
        /// Status bytes are forwarded as out arguments here and in the reference and status queries
        /// below.
        /// </summary>
        public int i_GetIndexStatus(ref byte pb_IndexStatus)
        {
            return i_PCI3009_GetIndexStatus(this.dw_BoardHandle, out pb_IndexStatus);
        }

        /// <summary>
        /// Takes PCI3009_SOURCE_0 or PCI3009_SOURCE_1.
        /// </summary>
        public int i_SetIndexAndReferenceSource(byte b_SourceSelection)
        {
            return i_PCI3009_SetIndexAndReferenceSource(dw_BoardHandle, b_SourceSelection);

        }

        public int i_InitReference(byte b_ReferenceLevel)
        {
            return i_PCI3009_InitReference(dw_BoardHandle, b_ReferenceLevel);
        }

        public int i_GetReferenceStatus(ref byte pb_ReferenceStatus)
        {
            return i_PCI3009_GetReferenceStatus(dw_BoardHandle, out pb_ReferenceStatus);
        }

        public int i_GetUASStatus(ref byte pb_UASStatus)
        {
            return i_PCI3009_GetUASStatus(dw_BoardHandle, out pb_UASStatus);
        }

        public int i_GetCBStatus(ref byte pb_CBStatus)
        {
            return i_PCI3009_GetCBStatus(dw_BoardHandle, out pb_CBStatus);
        }

        /// <summary>
        /// Both bytes are forwarded as out arguments.
        /// </summary>
        public int i_Get16BitCBStatus(ref byte pb_CBStatusCounter0, ref byte pb_CBStatusCounter1)
        {
            return i_PCI3009_Get16BitCBStatus(dw_BoardHandle, out pb_CBStatusCounter0, out pb_CBStatusCounter1);
        }

        public int i_GetUDStatus(ref byte pb_UDStatus)
        {
            return i_PCI3009_GetUDStatus(dw_BoardHandle, out pb_UDStatus);
        }

        public int i_GetInterruptUDLatchedStatus(ref byte pb_UDStatus)
        {
            return i_PCI3009_GetInterruptUDLatchedStatus(dw_BoardHandle, out pb_UDStatus);
        }

        /// <summary>
        /// The interval is cut to UInt32. Unlike i_InitChrono, the real interval is copied back
        /// whatever the status.
        /// </summary>
        public int i_InitFrequencyMeasurement(byte b_TimingUnity, Int64 dw_TimingInterval,
        ref Int64 pdw_RealTimingInterval)
        {
            int status = 0;

            UInt32 tmpv_TimingInterval = (UInt32)dw_TimingInterval;
            UInt32 tmppdw_RealTimingInterval;
            
            status = i_PCI3009_InitFrequencyMeasurement(dw_BoardHandle, b_TimingUnity, tmpv_TimingInterval,
                out tmppdw_RealTimingInterval);
            
            // Widened from UInt32 to Int64 after any status, success or not.
            pdw_RealTimingInterval = tmppdw_RealTimingInterval;

            return status;
        }

        public int i_EnableFrequencyMeasurement(byte b_InterruptEnable)
        {
            return i_PCI3009_EnableFrequencyMeasurement(dw_BoardHandle, b_InterruptEnable);
        }

        public int i_DisableFrequencyMeasurement()
        {
            return i_PCI3009_DisableFrequencyMeasurement(this.dw_BoardHandle);
        }

        public int i_ReadFrequencyMeasurement(ref byte pb_Status, ref byte pb_UDStatus,
            ref Int64 pdw_ReadValue)
        {
            // The result is copied back whatever the status.
            UInt32 tmppdw_ReadValue;
            int status = 0;
            status = i_PCI3009_ReadFrequencyMeasurement(dw_BoardHandle, out pb_Status, out pb_UDStatus,
                out tmppdw_ReadValue);
            pdw_ReadValue = tmppdw_ReadValue;
            return status;
        }

        public int i_SetDigitalChlOn(byte b_InterruptEnable)
        {
        return i_PCI3009_SetDigitalChlOn(this.dw_BoardHandle);
        }

        public int i_SetDigitalChlOff(byte b_InterruptEnable)
        {
            return i_PCI3009_SetDigitalChlOff(this.dw_BoardHandle);
        }

        /// <summary>
        /// b_LatchReg reaches the driver unchanged. The read calls below use the same selector.
        /// </summary>
        public int i_LatchCounter(byte b_LatchReg)
        {
            return i_PCI3009_LatchCounter(this.dw_BoardHandle, b_LatchReg);
        }

        public int i_ReadLatchRegisterStatus(byte b_LatchReg, ref byte pb_LatchStatus)
        {
            return i_PCI3009_ReadLatchRegisterStatus(this.dw_BoardHandle, b_LatchReg, out pb_LatchStatus);
        }

        /// <summary>
        /// The latched value is widened and copied whatever the status.
        /// </summary>
        public int i_ReadLatchRegisterValue(byte b_LatchReg, ref Int64 pdw_LatchValue)
        {
            int status = 0;
            UInt32 tmppdw_LatchValue = 0;
            status = i_PCI3009_ReadLatchRegisterValue(this.dw_BoardHandle, b_LatchReg,
                out tmppdw_LatchValue);
            pdw_LatchValue = tmppdw_LatchValue;
            return status;
        }

        public int i_EnableLatchInterrupt()
        {
            return i_PCI3009_EnableLatchInterrupt(this.dw_BoardHandle);
        }

        public int i_DisableLatchInterrupt()
        {
            return i_PCI3009_DisableLatchInterrupt(this.dw_BoardHandle);
        }

        /// <summary>
        /// Counter value widened and copied whatever the status.
        /// </summary>
        public int i_Read16BitCounterValue(byte b_SelectedCounter, ref Int64 pw_CounterValue)
        {
            int status = 0;
            UInt32 tmppw_CounterValue = 0;
            status = i_PCI3009_Read16BitCounterValue(this.dw_BoardHandle, b_SelectedCounter,
                out tmppw_CounterValue);
            pw_CounterValue = tmppw_CounterValue;
            return status;
        }

        /// <summary>
        /// 32-bit counter value widened and copied whatever the status, so 0xFFFFFFFF reaches the
        /// caller as 4294967295.
        /// </summary>
        public int i_Read32BitCounterValue(ref Int64 pdw_CounterValue)
        {
            int status = 0;
            UInt32 tmppdw_CounterValue = 0;
            status = i_PCI3009_Read32BitCounterValue(this.dw_BoardHandle, out tmppdw_CounterValue);
            pdw_CounterValue = tmppdw_CounterValue;
            return status;
        }

        /// <summary>
        /// The int is cut to ushort, so 65536 writes 0.
        /// </summary>
        public int i_Write16BitCounterValue(byte b_SelectedCounter, int w_WriteValue)
        {
            ushort tmpw_WriteValue = (ushort)w_WriteValue;
            return i_PCI3009_Write16BitCounterValue(this.dw_BoardHandle, b_SelectedCounter, tmpw_WriteValue);
        }

        /// <summary>
        /// The Int64 is cut to its low 32 bits, so -1 writes 4294967295.
        /// </summary>
        public int i_Write32BitCounterValue(Int64 pdw_WriteValue)
        {
            UInt32 tmpw_WriteValue = (UInt32)pdw_WriteValue;
            return i_PCI3009_Write32BitCounterValue(this.dw_BoardHandle, tmpw_WriteValue);
        }

        public int i_InitExternalStrobe(byte b_ExternalStrobe, byte b_ExternalStrobeLevel)
        {
            return i_PCI3009_InitExternalStrobe(dw_BoardHandle, b_ExternalStrobe, b_ExternalStrobeLevel);
        }

        /// <summary>
        /// The compare value is cut to UInt32 the same way.
        /// </summary>
        public int i_InitCompareLogic(Int64 dw_CompareValue)
        {
            UInt32 tmpw_CompareValue = (UInt32)dw_CompareValue;
            return i_PCI3009_InitCompareLogic(dw_BoardHandle, tmpw_CompareValue);
        }

        /// <summary>
        /// Enable and disable each take only the handle.
        /// </summary>
        public int i_EnableCompareLogic()
        {
            return i_PCI3009_EnableCompareLogic(dw_BoardHandle);

        }

        public int i_DisableCompareLogic()
        {
            return i_PCI3009_DisableCompareLogic(this.dw_BoardHandle);
        }

        /// <summary>
        /// The handle starts at 0 and the event flag starts at 0, so no board call has a real
        /// handle and no interrupt is raised until the caller opens a board and sets the flag.
        /// </summary>
        public cl_PCI3009()
        {
            dw_BoardHandle = 0;
            b_EventHandlerInitialised = 0;
            // _controlfp changes only the bits of the floating-point control word selected by its
            // second argument, and it acts on the thread that runs this constructor.
            _controlfp(0x0008001F, 0x00000010);
            
        }

        /// <summary>
        /// The finalizer does nothing, so the board is released only through an explicit
        /// i_CloseBoard call.
        /// </summary>
        ~cl_PCI3009()
        {
        }
    }
}
