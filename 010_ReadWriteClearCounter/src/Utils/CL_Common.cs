namespace Utils
{
    /// <summary>
    /// Codes shown in the prompts of Utils; the values are those of the cl_PCI3009 constants and of
    /// the ranges the prompts accept.
    /// </summary>
    public class CL_Common
    {
        public enum ED_PCI3009_IRQ_MODE : byte
        {
            PCI3009_IRQ_DISABLE = 0,
            PCI3009_IRQ_ENABLE = 1
        }

        public enum ED_PCI3009_TIMER_UNIT : byte
        {
            PCI3009_TUNIT_US = 1,
            PCI3009_TUNIT_MS = 2
        }

        public enum ED_PCI3009_AI_MODE : byte
        {
            PCI3009_AI_SINGLE_ENDED = 0,
            PCI3009_AI_DIFFERENTIAL = 1
        }

        public enum ED_PCI3009_AI_GAIN : byte
        {
            PCI3009_AI_GAIN_1 = 0,
            PCI3009_AI_GAIN_2 = 1,
            PCI3009_AI_GAIN_5 = 2,
            PCI3009_AI_GAIN_10 = 3
        }

        public enum ED_PCI3009_AI_POLARITY : byte
        {
            PCI3009_AI_POLARITY_BIPOLAR = 0,
            PCI3009_AI_POLARITY_UNIPOLAR = 1
        }

        public enum ED_PCI3009_OPEN_TYPE : byte
        {
            PCI3009_OPEN_BOARD_INDEX = 0,
            PCI3009_OPEN_BOARD_ID = 1
        }
    }
}
