namespace Utils
{
    /// <summary>
    /// Codes used by Utils and SetMoreAnalogOutputs. ERROR_CODES are the driver's return codes of
    /// i_AnalogOutputWriteMoreChannels: channel list index k has -(3+2k) for its channel and
    /// -(4+2k) for its value.
    /// </summary>
    public class ENUMS
    {
        public enum ERROR_CODES : int
        {
            ERROR_CODE_NO_ERROR = 0,
            ERROR_CODE_BOARD_HANDLE = -1,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_NBR_CHANNELS = -2,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN0_NBR = -3,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN0_VALUE = -4,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN1_NBR = -5,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN1_VALUE = -6,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN2_NBR = -7,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN2_VALUE = -8,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN3_NBR = -9,
            ERROR_CODE_AO_WRITE_MORE_CHANNELS_CHAN3_VALUE = -10
        }

        public enum EXIT_PROGRAM : byte
        {
            EXIT_PROGRAM_YES = 1
        }

        public enum ANALOG_INPUT_MODE : byte
        {
            ANALOG_INPUT_MODE_SINGLE_ENDED = 0,
            ANALOG_INPUT_MODE_DIFFERENTIAL = 1
        }

        public enum ANALOG_INPUT_GAIN : byte
        {
            ANALOG_INPUT_GAIN_1 = 0,
            ANALOG_INPUT_GAIN_2 = 1,
            ANALOG_INPUT_GAIN_5 = 2,
            ANALOG_INPUT_GAIN_10 = 3
        }

        public enum BOARD_IDENTIFICATION_METHOD : byte
        {
            BOARD_IDENTIFICATION_METHOD_INDEX = 0
        }
    }
}
