/*
 * One-bit flag constants that combine by OR into one byte; for example, 4-20 with Profi gives
 * 0x09.
 */
using MvvmFoundation.Wpf;

namespace VA_Common.Data
{
    /// <summary>
    /// handles options available on VA card
    /// </summary>
    public class VA5xxOption : ObservableObject
    {
        /// <summary>
        /// bit0 = 4_20mA board
        /// bit1 = ETH board
        /// bit2 = MBus board
        /// bit3 = Profi board
        /// </summary>
        public const byte Opt_4_20 = 0x01;
        public const byte Opt_ETH = 0x02;
        public const byte Opt_MBus = 0x04;
        public const byte Opt_Profi = 0x08;

        public VA5xxOption()
        {
        }
    }
}
