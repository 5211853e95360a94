using System;
using System.Linq;
using System.Text;
using PCI3009_NET;
using Utils;
using System.IO;

namespace CompareLogic
{
    /// <summary>
    /// Console sample that reads channels 0 to 3 with compare logic and logs each reading to
    /// sample03.txt until a key is pressed or a driver call fails.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Every step after opening the board runs only while err is 0, so the first failing
            // call skips all later setup, acquisition, stop and disable steps.
            int err = 0;
            // Kept apart from err so that the board is still closed after a later failure.
            byte boardOpen = 0;//To manage if board is opened
            // Must stay at or below 4, because the auto refresh mask below selects only channels 0
            // to 3.
            byte channelCount = 4;
            byte channel = 0;
            int autoRefreshMask = 0;//Channel Mask for auto refresh
            byte stopFlag = 0;//To stop the acquisition loop
            string strValue = "";//To manage strings
            // Keeps 100 until the user enters a value.
            int convertTime = 100;//Convert time in us
            cl_PCI3009.cl_AutoRefreshDataPackage dataPackage = new cl_PCI3009.cl_AutoRefreshDataPackage();
            cl_PCI3009 PCI3009 = new cl_PCI3009();//Create driver class 

            //Display program information
            Console.Write("\nCompare logic sample");

            //Open the board
            if (!Utils.Utils.openBoard(PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                Console.ReadKey();
                return;
            }
            boardOpen = 1;

            //Initialise analog input mode for all channels as single ended
            if (err == 0)
            {
                // The same negative value means different things for different driver calls, so
                // each call gets its own switch.
                err = PCI3009.i_AnalogInputInitMode(cl_PCI3009.PCI3009_SINGLE); //Analog input mode Single-ended
                switch (err)
                {
                    case 0: { Console.Write("\ni_AnalogInputInitMode OK"); break; }
                    case -3: { Console.Write("\ni_AnalogInputInitMode: A conversion is already started"); break; }
                    case -1: { Console.Write("\ni_AnalogInputInitMode: The handle parameter of the board is wrong"); break; }
                    case -2: { Console.Write("\ni_AnalogInputInitMode: Wrong single/diff mode"); break; }
                    default: { Console.Write("\ni_AnalogInputInitMode: Error = {0}", err); break; }
                }
            }

            //Initialise each channel
            if (err == 0)
            {
                // Stops at the first channel that fails, so its error is the one kept.
                for (channel = 0; (channel < channelCount) && (err == 0); channel++)
                {
                    // Every channel must be set up here before compare logic can be set on it,
                    // since compare logic setup reports -3 for a channel that is not set up.
                    err = PCI3009.i_AnalogInputInitChannel(channel, cl_PCI3009.PCI3009_1_GAIN, cl_PCI3009.PCI3009_UNIPOLAR);//Use gain 1, unipolar range
                    switch (err)
                    {
                        case 0: { Console.Write("\ni_AnalogInputInitChannel OK"); break; }
                        case -5: { Console.Write("\ni_AnalogInputInitChannel: A conversion is already started"); break; }
                        case -1: { Console.Write("\ni_AnalogInputInitChannel: The handle parameter of the board is wrong"); break; }
                        case -2: { Console.Write("\ni_AnalogInputInitChannel: Wrong channel number"); break; }
                        case -3: { Console.Write("\ni_AnalogInputInitChannel: Wrong gain"); break; }
                        case -4: { Console.Write("\ni_AnalogInputInitChannel: Wrong polarity"); break; }
                        default: { Console.Write("\ni_AnalogInputInitChannel: Error = {0}", err); break; }
                    }
                }
            }

            //Initialise compare logic parameters for all channels
            if (err == 0)
            {
                // Stops at the first channel that fails, so a later channel cannot hide its error.
                for (channel = 0; (channel < channelCount) && (err == 0); channel++)
                {
                    // The same levels and values are used for all four channels.
                    err = PCI3009.i_AnalogInputInitCompareLogic(channel, 3, 10, 3, 12);//Set compare level A to 3 with value 10 and compare level B to 3 with value 12
                    switch (err)
                    {
                        case 0: { Console.Write("\ni_AnalogInputInitCompareLogic OK"); break; }
                        case -9: { Console.Write("\ni_AnalogInputInitCompareLogic: A conversion is already started"); break; }
                        case -1: { Console.Write("\ni_AnalogInputInitCompareLogic: The handle parameter of the board is wrong"); break; }
                        case -2: { Console.Write("\ni_AnalogInputInitCompareLogic: Wrong channel number"); break; }
                        case -3: { Console.Write("\ni_AnalogInputInitCompareLogic: Channel not initialised"); break; }
                        case -4: { Console.Write("\ni_AnalogInputInitCompareLogic: Functionality not available"); break; }
                        case -5: { Console.Write("\ni_AnalogInputInitCompareLogic: Wrong compare level A"); break; }
                        case -6: { Console.Write("\ni_AnalogInputInitCompareLogic: Wrong compare value A"); break; }
                        case -7: { Console.Write("\ni_AnalogInputInitCompareLogic: Wrong compare level B"); break; }
                        case -8: { Console.Write("\ni_AnalogInputInitCompareLogic: Wrong compare value B"); break; }
                        default: { Console.Write("\ni_AnalogInputInitCompareLogic: Error = {0}", err); break; }
                    }
                }
            }

            //Enable compare logic
            if (err == 0)
            {
                // Must come after the channels are set up and before auto refresh, since reading
                // compare states reports -5 when compare logic is not enabled.
                err = PCI3009.i_AnalogInputEnableDisableCompareLogic(cl_PCI3009.PCI3009_ENABLE);//Enable compare logic for all channel
                switch (err)
                {
                    case 0: { Console.Write("\ni_AnalogInputEnableDisableCompareLogic OK"); break; }
                    case -1: { Console.Write("\ni_AnalogInputEnableDisableCompareLogic: The handle parameter of the board is wrong"); break; }
                    case -2: { Console.Write("\ni_AnalogInputEnableDisableCompareLogic: Wrong compare logic flag"); break; }
                    default: { Console.Write("\ni_AnalogInputEnableDisableCompareLogic: Error = {0}", err); break; }
                }
            }

            //Create file to store converted value
            FileStream fileStream = new FileStream("sample03.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

            //Set value of convert time
            Console.Write("\nEnter the conversion time 10 to 65535 us: ");
            do
            {
                strValue = Console.ReadLine();
                try
                {
                    // Input that does not fit in 0 to 65535 or is not a number throws, and
                    // convertTime keeps its previous value.
                    convertTime = Convert.ToUInt16(strValue);
                }
                catch (Exception) { }
            }
            while ((convertTime < 10) || (convertTime > 65535));//convert time must between 10us and 65535us

            //Start auto refresh for the channel 0 to 3 with a convert time of convertTime
            if (err == 0)
            {
                // Bit n selects channel n, so 15 (binary 1111) selects channels 0, 1, 2 and 3.
                autoRefreshMask = 15;//Select channel mask from 0 to 3
                // Compare logic must already be enabled and the channels set up, or this call
                // fails.
                err = PCI3009.i_AnalogInputStartAutoRefresh(autoRefreshMask, cl_PCI3009.PCI3009_MICRO_SECOND, convertTime);//Convert time in us
                switch (err)
                {
                    case 0: { Console.Write("\ni_AnalogInputStartAutoRefresh OK"); break; }
                    case -1: { Console.Write("\ni_AnalogInputStartAutoRefresh: The handle parameter of the board is wrong"); break; }
                    case -2: { Console.Write("\ni_AnalogInputStartAutoRefresh: Wrong channels mask selection"); break; }
                    case -3: { Console.Write("\ni_AnalogInputStartAutoRefresh: Wrong channel 0 mask"); break; }
                    case -4: { Console.Write("\ni_AnalogInputStartAutoRefresh: Channel 0 not initialised"); break; }
                    default: { Console.Write("\ni_AnalogInputStartAutoRefresh: Error = {0}", err); break; }
                }
            }

            //While no error and no keyboard interrupt
            if (err == 0)
            {
                //Create the title line in UTF8
                byte[] fileLine = new UTF8Encoding(true).GetBytes("Counter;Channel;Value;Open line;First range;Second range;Third range\n");

                //Write the csv file title
                fileStream.Write(fileLine, 0, fileLine.Length);

                //Store current location in Console window
                int cursorLeft = Console.CursorLeft;
                // Each pass redraws the four channel blocks at this same position instead of
                // scrolling.
                int cursorTop = Console.CursorTop;

                //While no error and no keyboard interrupt
                do
                {
                    //Set console curso to cursorLeft,cursorTop
                    Console.SetCursorPosition(cursorLeft, cursorTop);

                    //Read data converted
                    for (channel=0;channel< channelCount; channel++)
                    {
                        // After the first read error the remaining channels in this pass are
                        // skipped, and the loop ends below.
                        if (err == 0)
                        {
                            // dataPackage is reused for every channel and overwritten by each
                            // read.
                            err = PCI3009.i_AnalogInputGetAutoRefreshCompareLogicStates(channel, ref dataPackage);
                            switch (err)
                            {
                                case 0:
                                    {
                                        // The console shows the flags as yes or no, while the file
                                        // below stores their raw byte values.
                                        Console.Write("\nCounter = {0} channel {1} = {2}\nopen line: {3}\nFirst range: {4}\nSecond range: {5}\nThird range: {6}",
                                                        dataPackage.dw_ChannelIncrementValue, 
                                                        channel, 
                                                        dataPackage.d_ChannelValue.ToString("0.0000"), 
                                                        (dataPackage.b_Open == 0 ? "no" : "yes"), 
                                                        (dataPackage.b_IsInFirstRange == 0 ? "no" : "yes"), 
                                                        (dataPackage.b_IsInSecondRange == 0 ? "no" : "yes"), 
                                                        (dataPackage.b_IsInThirdRange == 0 ? "no" : "yes"));
                                        // The true argument only affects GetPreamble, so GetBytes
                                        // writes no byte order mark in front of the line.
                                        UTF8Encoding utf8 = new UTF8Encoding(true);
                                        // Fields are separated by semicolons in the order of the
                                        // title line, so the two must be changed together.
                                        byte[] bufferLine = utf8.GetBytes(String.Format("{0};{1};{2};{3};{4};{5};{6}\n", dataPackage.dw_ChannelIncrementValue, channel, dataPackage.d_ChannelValue.ToString("0.0000"), dataPackage.b_Open, dataPackage.b_IsInFirstRange, dataPackage.b_IsInSecondRange, dataPackage.b_IsInThirdRange));
                                        fileStream.Write(bufferLine, 0, bufferLine.Length);
                                        break;
                                    }
                                case -1: { Console.Write("\ni_AnalogInputGetAutoRefreshCompareLogicStates: The handle parameter of the board is wrong"); break; }
                                case -2: { Console.Write("\ni_AnalogInputGetAutoRefreshCompareLogicStates: Wrong channel number"); break; }
                                case -3: { Console.Write("\ni_AnalogInputGetAutoRefreshCompareLogicStates: Channel not initialised"); break; }
                                case -4: { Console.Write("\ni_AnalogInputGetAutoRefreshCompareLogicStates: Wrong ps_AutoRefreshDataPackage struct size"); break; }
                                case -5: { Console.Write("\ni_AnalogInputGetAutoRefreshCompareLogicStates: Compare logic not enabled"); break; }
                                case -6: { Console.Write("\ni_AnalogInputGetAutoRefreshCompareLogicStates: No conversion started"); break; }
                                default: { Console.Write("\ni_AnalogInputGetAutoRefreshCompareLogicStates: Error = {0}", err); break; }
                            }
                        }
                    }
                    // A pressed key is detected here, so it ends the loop after the whole pass of
                    // four channels.
                    if ((err != 0) || (Console.KeyAvailable))
                        stopFlag = 1;
                }
                while (stopFlag == 0);
                // The key that stopped the loop is read, so the final key wait waits for a new one.
                if (Console.KeyAvailable)
                    Console.ReadKey(true);
            }
            //close the file
            fileStream.Close();

            //Stop auto refresh
            if (err == 0)
            {
                // Runs only if no error happened so far, so after a read error auto refresh is not
                // stopped here.
                err = PCI3009.i_AnalogInputStopAutoRefresh();
                switch (err)
                {
                    case 0: { Console.Write("\ni_AnalogInputStopAutoRefresh OK"); break; }
                    case -1: { Console.Write("\ni_AnalogInputStopAutoRefresh: The handle parameter of the board is wrong"); break; }
                    case -2: { Console.Write("\ni_AnalogInputStopAutoRefresh: No conversion started"); break; }
                    default: { Console.Write("\ni_AnalogInputStopAutoRefresh: Error = {0}", err); break; }
                }
            }

            //Disable compare logic
            if (err == 0)
            {
                // Disabled only after auto refresh has stopped.
                err = PCI3009.i_AnalogInputEnableDisableCompareLogic(cl_PCI3009.PCI3009_DISABLE);//Disable compare logic for all channel
                switch (err)
                {
                    case 0: { Console.Write("\ni_AnalogInputEnableDisableCompareLogic OK"); break; }
                    case -1: { Console.Write("\ni_AnalogInputEnableDisableCompareLogic: The handle parameter of the board is wrong"); break; }
                    case -2: { Console.Write("\ni_AnalogInputEnableDisableCompareLogic: Wrong compare logic flag"); break; }
                    default: { Console.Write("\ni_AnalogInputEnableDisableCompareLogic: Error = {0}", err); break; }
                }
            }

            //Close board
            if (boardOpen == 1)
            {
                //Close opened board
                err = PCI3009.i_CloseBoard();
                switch (err)
                {
                    case 0: { Console.Write("\ni_CloseBoard OK"); break; }
                    case -1: { Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong"); break; }
                    default: { Console.Write("\ni_CloseBoard: Error = {0}", err); break; }
                }

            }

            // The final key press also keeps the console open so the messages can be read.
            Console.WriteLine("\nPress any key");
            Console.ReadKey();
        }
    }
}
